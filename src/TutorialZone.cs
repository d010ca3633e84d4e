/*
 * When a Player-tagged collider enters this trigger, passes Leg to that player's PlayerCtrl.
 */
using UnityEngine;

public class TutorialZone : MonoBehaviour
{
    [SerializeField] private int Leg;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            other.GetComponent<PlayerCtrl>().TutorialNextLeg(Leg);
        }
    }
}
