/*
 * Keeps a pickup at its start height plus the shared static floatOffSet, and turns it about world
 * Y at rotationSpeedPerSec degrees per second. Both statics affect every instance at once.
 */
using UnityEngine;

public class FloatingPickUpScript : MonoBehaviour 
{
    public static float floatOffSet = 0;

    float pStartFloatY;

    void Start()
    {
        pStartFloatY = transform.position.y;

        transform.rotation = Quaternion.Euler(270, Random.Range(0, 359), 0);  
    }

    public static float rotationSpeedPerSec = 120; 

    void Update()
    {
        transform.position += new Vector3(0, -transform.position.y + pStartFloatY + floatOffSet, 0);
        transform.rotation = Quaternion.Euler(0, rotationSpeedPerSec * Time.deltaTime, 0) * transform.rotation;
    }
}
