/*
 * Runs an in-game pause menu with the same one-button scheme: tap to advance, hold to fill and
 * choose. AnyInput.MorsePause opens the window, sets timeScale to 0 and pauses in-game sounds
 * through SoundManager. MenuNavigation runs only while isPause is set. Every menu timer uses
 * unscaled time or realtime waits so it still advances at timeScale 0. Start copies mixer volumes
 * into the sliders and fades FadeImage out from full opacity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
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
    private AnyInput AnyInput;
    private SoundManager SoundManager;

    [SerializeField]
    private GameObject PauseWindow;
    /// <summary>
    /// In ButtonChoose order. Each entry needs an Image and an Animator with "Choose", and the
    /// ShowMorse entry also needs a child Toggle.
    /// </summary>
    [SerializeField]
    private GameObject[] Elements;
    [SerializeField]
    private Image FadeImage;

    [SerializeField]
    private float AnimationMaxScale = 1.5f;
    [SerializeField]
    private float AnimationMinScale = 0.5f;

    [SerializeField]
    private float FillSpeed = 1.5f;

    private GameManager GameManager;
    private ChangeLanguageManager ChangeLanguageManager;
    private enum ButtonChoose
    {
        Resume,
        ShowMorse,
        MusicVolume,
        EffectVolume,
        Eng,
        Rus,
        Exit
    }
    private AudioSource audioSource;
    private int SelectedID;
    private float AnimationTimer;
    /// <summary>
    /// Blocks MenuNavigation while a choice is pending or a slider owns the button.
    /// </summary>
    private bool SelectLoading;
    /// <summary>
    /// Set by PauseGame and cleared by UnPauseGame.
    /// </summary>
    private bool isPause;

    // Start is called before the first frame update
    void Start()
    {
        AnyInput = FindAnyObjectByType<AnyInput>();
        GameManager = GetComponent<GameManager>();
        ChangeLanguageManager = GetComponent<ChangeLanguageManager>();
        audioSource = GetComponent<AudioSource>();
        SoundManager = FindAnyObjectByType<SoundManager>();

        float currVal;
        AudioMixer.GetFloat("MusicVolume", out currVal);
        MusicSlider.value = currVal;
        AudioMixer.GetFloat("EffectsVolume", out currVal);
        EffectsSlider.value = currVal ;

        StartCoroutine(StartUnFade());
    }

    // Update is called once per frame
    void Update()
    {
        // PauseGame runs on every frame MorsePause is true, even when already paused, which only
        // reapplies the same state.
        if (AnyInput.MorsePause)
        {
            PauseGame();
        }
        if (isPause)
        {
            MenuNavigation();
        }
    }
    /// <summary>
    /// Unscaled time is needed because timeScale is 0 whenever this runs.
    /// </summary>
    private void MenuNavigation()
    {
        if (!SelectLoading)
        {
            if (AnyInput.ButtonUp)
            {
                if(AnyInput.WasHolding)
                {
                    StartCoroutine(ReturnFill(SelectedID));
                }
                else
                {
                    ChangeSelect();
                }
            }    
            
            if(AnyInput.Holding)
            {
                Image Fillable = Elements[SelectedID].GetComponent<Image>();
                Fillable.fillAmount += Time.unscaledDeltaTime * FillSpeed;

                // fillAmount clamps to 1, so the equality is reached once the hold is long enough.
                if (Fillable.fillAmount == 1)
                {
                    Elements[SelectedID].GetComponent<Animator>().SetTrigger("Choose");
                    Fillable.fillAmount = 0;
                    audioSource.PlayOneShot(ChooseSFX);
                    StartCoroutine(ChooseAfterAnimation((ButtonChoose)SelectedID));
                }
            }
            else
            {
                PulsingAnimation();
            }
        }
    }

    /// <summary>
    /// Freezing timeScale stops scaled motion but leaves unscaled menu timers running.
    /// </summary>
    private void PauseGame()
    {
        PauseWindow.SetActive(true);
        Time.timeScale = 0;
        SoundManager.PauseInGameSounds(true);
        isPause = true;
    }

    /// <summary>
    /// ResetParameters puts the selection back on Resume and clears SelectLoading for the next
    /// pause.
    /// </summary>
    private void UnPauseGame()
    {
        PauseWindow.SetActive(false);
        Time.timeScale = 1;
        SoundManager.PauseInGameSounds(false);
        ResetParameters();
        isPause = false;
    }

    private void ResetParameters()
    {
        SelectedID = 0;
        SelectLoading = false;
    }

    /// <summary>
    /// Waits in real time, because WaitForSeconds would never finish at timeScale 0. Resume,
    /// ShowMorse and the language choices end with SelectLoading cleared; Exit never clears it.
    /// </summary>
    private IEnumerator ChooseAfterAnimation(ButtonChoose button)
    {
        SelectLoading = true;
        yield return new WaitForSecondsRealtime(0.5f);
        switch (button)
        {
            case ButtonChoose.Resume:
                UnPauseGame();
                break;
            case ButtonChoose.ShowMorse:
                // Flips the child Toggle and forwards its new state; an off toggle becomes on and
                // EnableShowMorse(true) is called.
                bool value = !Elements[SelectedID].GetComponentInChildren<Toggle>().isOn;
                Elements[SelectedID].GetComponentInChildren<Toggle>().isOn = value;
                GameManager.EnableShowMorse(value);
                SelectLoading = false;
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
    /// A tap lowers the slider by 1, wrapping from minValue to maxValue, and applies it to the
    /// mixer. A full hold waits 0.5 s real time and clears SelectLoading, and only then is the
    /// value saved to PlayerPrefs.
    /// </summary>
    private IEnumerator MusicSliderControl()
    {
        while(SelectLoading)
        {
            if (AnyInput.ButtonUp)
            {
                if(AnyInput.WasHolding)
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
                    // This ends the loop and returns input to MenuNavigation.
                    SelectLoading = false;
                }
            }
            yield return null;
        }
        PlayerPrefs.SetFloat("MusicVolume", MusicSlider.value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The same cycle as MusicSliderControl, for EffectsSlider and "EffectsVolume".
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
    /// The timer advances with unscaled time so the pulse keeps running while paused.
    /// </summary>
    private void PulsingAnimation()
    {
        float animationParameter = Mathf.Sin(AnimationTimer * Mathf.PI) * AnimationMaxScale + AnimationMinScale;
        Elements[SelectedID].transform.localScale = Vector3.one * animationParameter;
        AnimationTimer += Time.unscaledDeltaTime;
        if (AnimationTimer >= 1)
            AnimationTimer -= 1;
    }
    /// <summary>
    /// Returns the old entry to scale 1, then advances with wraparound; with 7 elements, index 6
    /// goes to 0.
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
    /// Drains four times faster than filling. fillAmount clamps at 0, ending the loop.
    /// </summary>
    private IEnumerator ReturnFill(int id)
    {
        Image fillable = Elements[id].GetComponent<Image>();
        while (fillable.fillAmount > 0)
        {
            fillable.fillAmount -= Time.unscaledDeltaTime * FillSpeed * 4;
            yield return null;
        }
    }

    /// <summary>
    /// Moves toward scale 1 at 4 units per real second, then snaps to exactly 1.
    /// </summary>
    private IEnumerator ReturnScale(int id)
    {
        float speed = 4;

        while (Elements[id].transform.localScale.x < 1)
        {
            Elements[id].transform.localScale += Vector3.one * Time.unscaledDeltaTime * speed;
            yield return null;
        }
        while (Elements[id].transform.localScale.x > 1)
        {
            Elements[id].transform.localScale -= Vector3.one * Time.unscaledDeltaTime * speed;
            yield return null;
        }
        Elements[id].transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Grows the chosen slider entry to the pulse peak, 2.0 with the defaults.
    /// </summary>
    private IEnumerator MaximizeScale()
    {
        float speed = 4;

        while (Elements[SelectedID].transform.localScale.x < AnimationMaxScale + AnimationMinScale)
        {
            Elements[SelectedID].transform.localScale += Vector3.one * Time.unscaledDeltaTime * speed;
            yield return null;
        }
    }

    /// <summary>
    /// timeScale is restored before loading build index 0 because it is global and would otherwise
    /// stay 0 in the loaded scene.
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
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Holds full opacity for one real second, then lowers alpha by unscaled delta / 10, so
    /// clearing takes about ten seconds.
    /// </summary>
    private IEnumerator StartUnFade()
    {
        FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, 1);

        yield return new WaitForSecondsRealtime(1);
        float currentAlpha = FadeImage.color.a;
        while (currentAlpha > 0)
        {
            currentAlpha -= Time.unscaledDeltaTime / 10;
            FadeImage.color = new Color(FadeImage.color.r, FadeImage.color.g, FadeImage.color.b, currentAlpha);
            yield return null;
        }
    }
}
