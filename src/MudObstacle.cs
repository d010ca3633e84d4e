/*
 * Besides the base hit effect, a "Player"-tagged collider has its velocity cut to 10% and is sent
 * back through PlayerFailCheck.ReturnToCheckpoint.
 */
using UnityEngine;

public class MudObstacle : Obstalce
{
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        if (other.tag == "Player")
        {
            other.attachedRigidbody.linearVelocity *= 0.1f;
            other.GetComponent<PlayerFailCheck>().ReturnToCheckpoint();
        }
    }
}
