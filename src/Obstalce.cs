/*
 * When something enters its trigger, the obstacle casts a ray from that object toward its own
 * position. Only if the ray hits this obstacle does it play the optional AudioSource and spawn the
 * effect prefab at the hit point, facing away from the surface; the prefab is destroyed after 2
 * seconds. The last bounce direction is kept in vec and drawn each frame as a debug ray.
 */
using UnityEngine;

public class Obstalce : MonoBehaviour
{
    [SerializeField]
    protected GameObject effect;
    protected AudioSource audioSource;

    Vector3 vec = Vector3.zero;

    private void Start()
    {
        // audioSource stays null without an AudioSource, and OnTriggerEnter checks for that.
        TryGetComponent<AudioSource>(out audioSource);
    }

    private void Update()
    {
        Debug.DrawRay(transform.position, vec, Color.blue);
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        Vector3 Direction = transform.position - other.transform.position;
        RaycastHit hit;
        if (Physics.Raycast(other.transform.position, Direction, out hit))
        {
            if (hit.collider.gameObject.Equals(gameObject))
            {
                Vector3 bounceDirection = (other.transform.position - hit.point).normalized;
                vec = bounceDirection;
                if (audioSource != null)
                {
                    audioSource.Play();
                }
                Destroy(Instantiate(effect, hit.point, Quaternion.LookRotation(bounceDirection)), 2);
            }
        }
    }
}
