using UnityEngine;
using TMPro;

public class BlackHoleRender : ShipBaseRender
{
    public Transform planet;

    void Awake()
    {
        // Random starting angle in degrees, applied once before any Update.
        planet.Rotate(Vector3.up, Random.Range(0f, 360f));

    }

    // Update is called once per frame
    void Update()
    {
        // Turns 10 degrees per second, opposite to positive rotation.
        planet.Rotate(Vector3.up, -Time.deltaTime * 10);
    }
}
