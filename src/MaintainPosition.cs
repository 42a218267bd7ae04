/*
 * Records the world position in Start and writes it back each LateUpdate, cancelling any movement
 * made during Update.
 */
using UnityEngine;

public class MaintainPosition : MonoBehaviour
{
    private Vector3 initialPosition;

    void Start()
    {
        this.initialPosition = transform.position;
    }

    void LateUpdate()
    {
        this.transform.position = this.initialPosition;
    }
}
