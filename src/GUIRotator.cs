/*
 * Spins its object about its local Z axis at speed degrees per second.
 */
using UnityEngine;

public class GUIRotator : MonoBehaviour
{
    public float speed = 10;

    public void Update()
    {
        transform.Rotate(new Vector3(0, 0, speed * Time.deltaTime), Space.Self);
    }
}
