/*
 * Runs a one-button main menu driven by AnyInput: a tap moves the highlight to the next entry, and
 * holding fills the highlighted entry's Image until, at full, the matching ButtonChoose action
 * runs after a 0.5 s delay. SelectedID is cast straight to ButtonChoose, so the order of Elements
 * must match the enum. The SelectLoading flag stops Update from reading input while an action is
 * pending or while a volume slider coroutine owns the button. Saved volumes go from PlayerPrefs
 * into the AudioMixer at Start, and the sliders are then read back from the mixer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
    [SerializeField]
    private AudioClip SelectSFX;
    [SerializeField]
    private AudioClip ChooseSFX;
    [SerializeField]
    private AudioClip CancelSFX;

    [SerializeField]
    private Slider MusicSlider;
    [SerializeField]
    private Slider EffectsSlider;
    [SerializeField]
    private AudioMixer AudioMixer;

    /// <summary>
    /// Menu entries in ButtonChoose order. Each needs an Image, whose fillAmount shows hold
    /// progress, and an Animator with a "Choose" trigger.
    /// </summary>
    [SerializeField]
    private GameObject[] Elements;

    [SerializeField]
    private Image FadeImage;

    /// <summary>
    /// The pulse scale runs from AnimationMinScale to AnimationMaxScale + AnimationMinScale, which
    /// is 0.5 to 2.0 with the defaults. MaximizeScale grows a chosen slider entry to that same 2.0
    /// peak.
    /// </summary>
    [SerializeField]
    private float AnimationMaxScale = 1.5f;
    [SerializeField]
    private float AnimationMinScale = 0.5f;

    /// <summary>
    /// Fill units per second while holding. At 1.5 a full hold takes about 0.67 s.
    /// </summary>
    [SerializeField]
    private float FillSpeed = 1.5f;

    private enum ButtonChoose
    {
        Play,
        MusicVolume,
        EffectVolume,
        Eng,
        Rus,
        Exit
    }

    private AnyInput AnyInput;
    private ChangeLanguageManager ChangeLanguageManager;

    private AudioSource audioSource;
    private int SelectedID;
    private float AnimationTimer;
    /// <summary>
    /// True while a choice is pending or a slider is being edited. Update ignores input while it is
    /// set, and the slider coroutines keep running until they clear it.
    /// </summary>
    private bool SelectLoading;

    // Start is called before the first frame update
    void Start()
    {
        AnyInput = FindAnyObjectByType<AnyInput>();
        ChangeLanguageManager = GetComponent<ChangeLanguageManager>();
        audioSource = GetComponent<AudioSource>();

        // On first run only defaults of 0 are stored and the mixer keeps its own values. Later
        // runs push the saved values into the mixer, and EffectsVolume is read whenever
        // MusicVolume exists.
        if (PlayerPrefs.HasKey("MusicVolume"))
        {
            float value = PlayerPrefs.GetFloat("MusicVolume");
            AudioMixer.SetFloat("MusicVolume", value);
            value = PlayerPrefs.GetFloat("EffectsVolume");
            AudioMixer.SetFloat("EffectsVolume", value);
        }
        else
        {
            PlayerPrefs.SetFloat("MusicVolume", 0);
            PlayerPrefs.SetFloat("EffectsVolume", 0);
            PlayerPrefs.Save();
        }

        // Sliders copy the mixer, not PlayerPrefs, so both branches above end with the sliders
        // matching what the mixer holds.
        float currVal;
        AudioMixer.GetFloat("MusicVolume", out currVal);
        MusicSlider.value = currVal;
        AudioMixer.GetFloat("EffectsVolume", out currVal);
        EffectsSlider.value = currVal;
        // This may shrink Elements, which ChangeSelect uses for wrapping, so it has to run before
        // any input is handled.
        CheckIfInWeb();
    }

    // Update is called once per frame
    void Update()
    {
        if (!SelectLoading)
        {
            if (AnyInput.ButtonUp)
            {
                // Releasing after an unfinished hold drains the fill instead of moving the
                // selection; only a plain tap advances.
                if (AnyInput.WasHolding)
                {
                    StartCoroutine(ReturnFill(SelectedID));
                }
                else
                {
                    ChangeSelect();
                }
            }

            if (AnyInput.Holding)
            {
                Image Fillable = Elements[SelectedID].GetComponent<Image>();
                Fillable.fillAmount += Time.deltaTime * FillSpeed;

                // Image.fillAmount is clamped to 0..1, so the sum settles on exactly 1 after a
                // long enough hold, which makes this equality reachable.
                if (Fillable.fillAmount == 1)
                {
                    Elements[SelectedID].GetComponent<Animator>().SetTrigger("Choose");
                    // Reset so the entry is not already full next time; ChooseAfterAnimation then
                    // sets SelectLoading, which blocks this block.
                    Fillable.fillAmount = 0;
                    audioSource.PlayOneShot(ChooseSFX);
                    StartCoroutine(ChooseAfterAnimation((ButtonChoose)SelectedID));
                }
            }
            else
            {
                // The pulse only runs while not holding, so a filling entry keeps its current
                // scale.
                PulsingAnimation();                
            }
        }
    }

    /// <summary>
    /// Sets SelectLoading before the 0.5 s wait so no input is read while Choose plays. Language
    /// choices clear it at once. Play and Exit never clear it, which keeps the menu locked during
    /// their fade. Volume choices leave it set for the slider coroutine to clear.
    /// </summary>
    private IEnumerator ChooseAfterAnimation(ButtonChoose button)
    {
        SelectLoading = true;
        yield return new WaitForSeconds(0.5f);
        switch (button)
        {
            case ButtonChoose.Play:
                StartCoroutine(StartGame());
                break;
            case ButtonChoose.MusicVolume:
                StartCoroutine(MaximizeScale());
                StartCoroutine(MusicSliderControl());
                break;
            case ButtonChoose.EffectVolume:
                StartCoroutine(MaximizeScale());
                StartCoroutine(EffectsSliderControl());
                break;
            case ButtonChoose.Eng:
                ChangeLanguageManager.SwitchLanguage(0);
                SelectLoading = false;
                break;
            case ButtonChoose.Rus:
                ChangeLanguageManager.SwitchLanguage(1);
                SelectLoading = false;
                break;
            case ButtonChoose.Exit:
                StartCoroutine(ExitGame());
                break;
        }
    }

    /// <summary>
    /// Loops once per frame while SelectLoading holds. A tap lowers the slider by 1, wrapping from
    /// minValue to maxValue, and applies it to the mixer at once; for example, a tap at minValue
    /// jumps to maxValue. A full hold plays the cancel sound, waits 0.5 s and clears the flag, and
    /// only then is the value saved.
    /// </summary>
    private IEnumerator MusicSliderControl()
    {
        while (SelectLoading)
        {
            if (AnyInput.ButtonUp)
            {
                if (AnyInput.WasHolding)
                {
                    StartCoroutine(ReturnFill(SelectedID));
                }
                else
                {
                    if (MusicSlider.value > MusicSlider.minValue)
                    {
                        MusicSlider.value -= 1;
                    }
                    else
                    {
                        MusicSlider.value = MusicSlider.maxValue;
                    }

                    AudioMixer.SetFloat("MusicVolume", MusicSlider.value);
                    audioSource.PlayOneShot(SelectSFX);
                }
            }

            if (AnyInput.Holding)
            {
                Image Fillable = Elements[SelectedID].GetComponent<Image>();
                Fillable.fillAmount += Time.unscaledDeltaTime * FillSpeed;

                if (Fillable.fillAmount == 1)
                {
                    Fillable.fillAmount = 0;
                    audioSource.PlayOneShot(CancelSFX);
                    Elements[SelectedID].GetComponent<Animator>().SetTrigger("Choose");
                    yield return new WaitForSecondsRealtime(0.5f);
                    // Clearing the flag ends the loop on its next check and hands input back to
                    // Update.
                    SelectLoading = false;
                }
            }
            yield return null;
        }
        PlayerPrefs.SetFloat("MusicVolume", MusicSlider.value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The same tap-to-step, hold-to-leave cycle as MusicSliderControl, acting on EffectsSlider and
    /// the "EffectsVolume" parameter and key.
    /// </summary>
    private IEnumerator EffectsSliderControl()
    {
        while (SelectLoading)
        {
            if (AnyInput.ButtonUp)
            {
                if (AnyInput.WasHolding)
                {
                    StartCoroutine(ReturnFill(SelectedID));
                }
                else
                {
                    if (EffectsSlider.value > EffectsSlider.minValue)
                    {
                        EffectsSlider.value -= 1;
                    }
                    else
                    {
                        EffectsSlider.value = EffectsSlider.maxValue;
                    }

                    AudioMixer.SetFloat("EffectsVolume", EffectsSlider.value);
                    audioSource.PlayOneShot(SelectSFX);
                }
            }

            if (AnyInput.Holding)
            {
                Image Fillable = Elements[SelectedID].GetComponent<Image>();
                Fillable.fillAmount += Time.unscaledDeltaTime * FillSpeed;

                if (Fillable.fillAmount == 1)
                {
                    Fillable.fillAmount = 0;
                    audioSource.PlayOneShot(CancelSFX);
                    Elements[SelectedID].GetComponent<Animator>().SetTrigger("Choose");
                    yield return new WaitForSecondsRealtime(0.5f);
                    SelectLoading = false;
                }
            }
            yield return null;
        }

        PlayerPrefs.SetFloat("EffectsVolume", EffectsSlider.value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// AnimationTimer cycles through [0,1), so sin(t·π) rises 0→1→0. With the defaults, t = 0.5
    /// gives 1.5 + 0.5 = 2.0, and t = 0 gives 0.5.
    /// </summary>
    private void PulsingAnimation()
    {
        float animationParameter = Mathf.Sin(AnimationTimer * Mathf.PI) * AnimationMaxScale + AnimationMinScale;
        Elements[SelectedID].transform.localScale = Vector3.one * animationParameter;
        AnimationTimer += Time.deltaTime;
        // Subtracting instead of zeroing keeps the leftover time, so the pulse period stays one
        // second at any frame rate.
        if (AnimationTimer >= 1)
            AnimationTimer -= 1;
    }
    /// <summary>
    /// Starts returning the old entry's scale to 1, then advances with wraparound; with 6 elements,
    /// index 5 goes to 0.
    /// </summary>
    private void ChangeSelect()
    {
        StartCoroutine(ReturnScale(SelectedID));
        if (SelectedID < Elements.Length - 1)
        {
            SelectedID++;
        }
        else
        {
            SelectedID = 0;
        }
        audioSource.PlayOneShot(SelectSFX);
    }

    /// <summary>
    /// Drains four times faster than it fills. fillAmount clamps at 0, so the loop ends.
    /// </summary>
    private IEnumerator ReturnFill(int id)
    {
        Image fillable = Elements[id].GetComponent<Image>();
        while (fillable.fillAmount > 0)
        {
            fillable.fillAmount -= Time.deltaTime * FillSpeed * 4;
            yield return null;
        }
    }

    /// <summary>
    /// Moves the scale toward 1 at 4 units per second, growing if below and shrinking if above,
    /// then snaps to exactly 1 because the last step overshoots.
    /// </summary>
    private IEnumerator ReturnScale(int id)
    {
        float speed = 4;

        while (Elements[id].transform.localScale.x < 1)
        {
            Elements[id].transform.localScale += Vector3.one * Time.deltaTime * speed;
            yield return null;
        }
        while (Elements[id].transform.localScale.x > 1)
        {
            Elements[id].transform.localScale -= Vector3.one * Time.deltaTime * speed;
            yield return null;
        }
        Elements[id].transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Grows the chosen entry to the pulse peak and stops once x reaches it; it never shrinks it
    /// back.
    /// </summary>
    private IEnumerator MaximizeScale()
    {
        float speed = 4;

        while (Elements[SelectedID].transform.localScale.x < AnimationMaxScale + AnimationMinScale)
        {
            Elements[SelectedID].transform.localScale += Vector3.one * Time.deltaTime * speed;
            yield return null;
        }
    }

    /// <summary>
    /// Raises alpha by 1 per second of scaled time, about one second from transparent, then loads
    /// build index 1.
    /// </summary>
    private IEnumerator StartGame()
    {
        float currentAlpha = FadeImage.color.a;

        while (currentAlpha < 1)
        {
            currentAlpha += Time.deltaTime;
            FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, currentAlpha);
            yield return null;
        }

        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// The same fade on unscaled time; timeScale is set back to 1 before quitting.
    /// </summary>
    private IEnumerator ExitGame()
    {
        float currentAlpha = FadeImage.color.a;

        while (currentAlpha < 1)
        {
            currentAlpha += Time.unscaledDeltaTime;
            FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, currentAlpha);
            yield return null;
        }
        Time.timeScale = 1;
        Application.Quit();
    }

    /// <summary>
    /// On WebGL, hides the Exit entry and cuts Elements to length (int)Exit = 5, so selection wraps
    /// before it. This only works while Exit is both the last enum value and the last element.
    /// </summary>
    private void CheckIfInWeb()
    {
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Elements[(int)ButtonChoose.Exit].SetActive(false);
            System.Array.Resize(ref Elements, (int)ButtonChoose.Exit);
        }
    }
}
