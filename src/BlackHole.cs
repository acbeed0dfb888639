/*
 * Spins the object about its local up axis at 13 degrees per second, scaled and signed by dir.
 */
using UnityEngine;
using TMPro;

public class BlackHole : MonoBehaviour
{
    public int dir;

    private void Update()
    {
        transform.Rotate(Vector3.up, Time.deltaTime * 13 * dir);
    }
}
