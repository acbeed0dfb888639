/*
 * Reuses explosion objects: CreateCache makes cacheSize inactive copies of each prefab under this
 * manager, a Get method hands out the oldest copy in its list, and a Reset method switches a copy
 * off and puts it at the back. CreateCache must run before any Get or Reset, because the pool
 * array is null until then.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Seven pools of explosions, one per prefab; explosionPrefabs[i] carries AssetManagerAutoReset id
/// i + 1. A taken explosion leaves its pool until it is reset; an empty pool makes a new one.
/// </summary>
public class AssetsManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so null until the manager's object is first activated.
	/// </summary>
	public static AssetsManager instance;

	public List<GameObject> explosionPrefabs = new List<GameObject>();
	/// <summary>
	/// Copies per prefab made by CreateCache; with Scene's seven prefabs and the default 2,
	/// fourteen explosions start pooled.
	/// </summary>
	public int cacheSize = 2;

	private List<GameObject>[] explosionPools;

	void Awake() {
		instance = this;
	}

	public void CreateCache() {
		explosionPools = new List<GameObject>[explosionPrefabs.Count];
		for(var i = 0; i < explosionPrefabs.Count; i++) {
			explosionPools[i] = new List<GameObject>();
			for(var j = 0; j < cacheSize; j++) {
				ReturnToPool(i, Instantiate(explosionPrefabs[i], transform));
			}
		}
	}

	private GameObject TakeFromPool(int index) {
		var pool = explosionPools[index];
		if(pool.Count == 0) {
			// Adding one fresh copy first guarantees that pool[0] exists below.
			ReturnToPool(index, Instantiate(explosionPrefabs[index], transform));
		}
		var explosion = pool[0];
		pool.RemoveAt(0);
		return explosion;
	}

	private void ReturnToPool(int index, GameObject explosion) {
		// Every pooled object is inactive and back under the manager, so a taken explosion must be
		// activated by its caller.
		explosion.SetActive(false);
		explosion.transform.SetParent(transform);
		explosionPools[index].Add(explosion);
	}

	public GameObject GetNextExistingExplosion1() { return TakeFromPool(0); }
	public GameObject GetNextExistingExplosion2() { return TakeFromPool(1); }
	public GameObject GetNextExistingExplosion3() { return TakeFromPool(2); }
	public GameObject GetNextExistingExplosion4() { return TakeFromPool(3); }
	public GameObject GetNextExistingExplosion5() { return TakeFromPool(4); }
	public GameObject GetNextExistingExplosion6() { return TakeFromPool(5); }
	public GameObject GetNextExistingExplosion7() { return TakeFromPool(6); }

	public void ResetExplosion1(GameObject explosion) { ReturnToPool(0, explosion); }
	public void ResetExplosion2(GameObject explosion) { ReturnToPool(1, explosion); }
	public void ResetExplosion3(GameObject explosion) { ReturnToPool(2, explosion); }
	public void ResetExplosion4(GameObject explosion) { ReturnToPool(3, explosion); }
	public void ResetExplosion5(GameObject explosion) { ReturnToPool(4, explosion); }
	public void ResetExplosion6(GameObject explosion) { ReturnToPool(5, explosion); }
	public void ResetExplosion7(GameObject explosion) { ReturnToPool(6, explosion); }
}
