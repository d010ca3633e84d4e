/*
 * Fills each label from the same index of the English or Russian list, any value but 1 meaning
 * English. The choice is saved in PlayerPrefs, so Start reapplies it in the next scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeLanguageManager : MonoBehaviour
{
    [SerializeField] private Text[] Labels;
    [SerializeField] private string[] English;
    [SerializeField] private string[] Russian;

    private void Start()
    {
        SwitchLanguage(PlayerPrefs.GetInt("Language"));
    }

    // 0 English, 1 Russian
    public void SwitchLanguage(int language)
    {
        string[] strings = language == 1 ? Russian : English;
        for (int i = 0; i < Labels.Length; i++)
        {
            Labels[i].text = strings[i];
        }
        PlayerPrefs.SetInt("Language", language);
        PlayerPrefs.Save();
    }
}
