/*
 * Logs in with the typed text as a custom device id through NakamaManager, and can wipe every
 * saved PlayerPrefs key.
 */
using UnityEngine;
using Nakama.Helpers;
using TMPro;

public class CustomConnect : MonoBehaviour
{
    [SerializeField]
    TMP_InputField field;
    public void Connect()
    {
        NakamaManager.Instance.LoginWithCoustomUdId(field.text);
    }

    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }
}
