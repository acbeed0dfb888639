using System.Collections;
using UnityEngine;


/// <summary>
/// Returns a pooled explosion to AssetsManager once its particle system has played through. The id
/// picks which pool it goes back to; an id outside 1 to 7 is never returned.
/// </summary>
public class AssetManagerAutoReset : MonoBehaviour
{
    public int id;
    ParticleSystem mainPrt;
    Coroutine coroutine;


    void Awake()
    {
        mainPrt = GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        // Started on every enable, so a pooled instance reactivated later gets a fresh timer.
        // OnDisable stops it, so an early deactivation skips the return.
        coroutine = StartCoroutine(RunCo());
        mainPrt.Play();
    }

    void OnDisable()
    {
        if (coroutine != null) StopCoroutine(coroutine);
    }

    IEnumerator RunCo()
    {
        // Waits one cycle of the main system only; child systems that run longer are cut off when
        // the object is pooled.
        yield return new WaitForSeconds(mainPrt.duration);

        if(id == 1)
        {
            AssetsManager.instance.ResetExplosion1(gameObject);
        }
        else if(id == 2)
        {
            AssetsManager.instance.ResetExplosion2(gameObject);
        }
        else if(id == 3)
        {
            AssetsManager.instance.ResetExplosion3(gameObject);
        }
        else if(id == 4)
        {
            AssetsManager.instance.ResetExplosion4(gameObject);
        }
        else if(id == 5)
        {
            AssetsManager.instance.ResetExplosion5(gameObject);
        }
        else if(id == 6)
        {
            AssetsManager.instance.ResetExplosion6(gameObject);
        }
        else if(id == 7)
        {
            AssetsManager.instance.ResetExplosion7(gameObject);
        }
    }
}
