/*
 * Shows or hides every Morse hint object together, as one switch.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField] private GameObject[] MorseHints;

    public void EnableShowMorse(bool enable)
    {
        foreach (GameObject hint in MorseHints)
        {
            hint.SetActive(enable);
        }
    }
}
