/*
 * Plays game sound effects. Each public method picks a clip and a pitch range and plays it as a
 * one-shot, mostly on the shared PlayerSound source; the tree and mushroom sounds use the source
 * passed in.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [SerializeField] private AudioSource PlayerSound;
    [SerializeField] private AudioClip SpringBoing;
    [SerializeField] private AudioClip HarderSpringBoing;
    [SerializeField] private AudioClip WindingSpring;
    [SerializeField] private AudioClip BouncyBoing;
    [SerializeField] private AudioClip TreeBoing;

    [SerializeField] private AudioClip Poping;

    private bool isPause;

    public void PlayerJump()
    {
        RandomSound(SpringBoing, PlayerSound, 0.9f, 1.2f);
    }

    public void PlayerFurtherJump(float pitch)
    {
        // Minimum and maximum are both the given value, so the pitch is exactly that value, e.g.
        // 1.5 from a long hop.
        RandomSound(SpringBoing, PlayerSound, pitch, pitch);
    }

    public void PlayerHighJump()
    {
        RandomSound(HarderSpringBoing, PlayerSound, 1, 1.5f);
    }

    public void PlayerTurn()
    {
        RandomSound(WindingSpring, PlayerSound, 1f, 1.5f);
    }

    public void PlayerPick()
    {
        // No pitch is set here, so this plays at whatever pitch the last jump sound left on
        // PlayerSound.
        PlayerSound.PlayOneShot(Poping);
    }

    public void BoingTree(AudioSource source)
    {
        source.PlayOneShot(TreeBoing);
    }

    public void BouncyMushroom(AudioSource source)
    {
        RandomSound(BouncyBoing, source, 1f, 1.5f);
    }

    public void PauseInGameSounds(bool enable)
    {
        isPause = enable;

        if (isPause)
        {
            PlayerSound.enabled = false;
            // Besides toggling PlayerSound, this pauses or plays the AudioSource on this same
            // object.
            GetComponent<AudioSource>().Pause();
        }
        else
        {
            PlayerSound.enabled = true;
            GetComponent<AudioSource>().Play();
        }
    }

    private AudioClip RandomSound(AudioClip[] sounds, AudioSource source = null)
    {
        // The int overload of Range excludes its maximum, so every picked index is valid; the
        // array needs at least one clip.
        int num = Random.Range(0, sounds.Length);
        if (source != null)
        {
            source.pitch = Random.Range(1f, 1.5f);
            source.PlayOneShot(sounds[num]);
        }

        return sounds[num];
    }

        private void RandomSound(AudioClip sound, AudioSource source = null, float minPitch = 1, float maxPitch = 1.5f)
    {
        source.pitch = Random.Range(minPitch, maxPitch);
        source.PlayOneShot(sound);
    }
}
