/*
 * Settings panel with sound and language switches stored in PlayerPrefs under sound_Key and
 * language_Key, where 1 means on and is also the default. Start fills the switches after two
 * frames, and later openings refill them in OnEnable, so unsaved changes are dropped. Apply stores
 * both values, applies the sound volume right away and returns to the first menu.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;

public class Setting : MonoBehaviour
{
    [Header("Sound")]
    [SerializeField] Toggle SoundSelector;
    public static string sound_Key = "SoundSetting";

    [Header("Language")]
    [SerializeField] Toggle LanguageSelector;
    public static string language_Key = "LanguageSetting";

    bool isFirstTime = true;

    IEnumerator Start()
    {
        yield return new WaitForNextFrameUnit();
        yield return new WaitForNextFrameUnit();

        SoundSelector.GetComponent<SwitchToggle>().init(PlayerPrefs.GetInt(sound_Key, 1) == 1 ? true : false);
        LanguageSelector.GetComponent<SwitchToggle>().init(PlayerPrefs.GetInt(language_Key, 1) == 1 ? true : false);
        isFirstTime = false;
    }

    void OnEnable()
    {
        // The first enable is skipped because Start has not yet filled the switches; isFirstTime
        // becomes false only at the end of Start.
        if (!isFirstTime)
        {
            SoundSelector.GetComponent<SwitchToggle>().init(PlayerPrefs.GetInt(sound_Key, 1) == 1 ? true : false);
            LanguageSelector.GetComponent<SwitchToggle>().init(PlayerPrefs.GetInt(language_Key, 1) == 1 ? true : false);
        }
    }

    public void Apply()
    {
        Sound();
        Language();
        Back();
    }

    void Sound()
    {
        AudioListener.volume = SoundSelector.isOn ? 1 : 0;
        PlayerPrefs.SetInt(sound_Key, SoundSelector.isOn ? 1 : 0);
    }

    void Language()
    {
        // Only the stored value changes here, and nothing in this panel applies the language.
        PlayerPrefs.SetInt(language_Key, LanguageSelector.isOn ? 1 : 0);
    }

    public void Back()
    {
        GetComponent<PanelScript>().SetActive(false);
        MainMenuManager.Instance.firstMenu.SetActive(true);
    }
}
