/*
 * Applies the saved sound setting on start: 1, the default, gives full volume, and 0 mutes all
 * audio.
 */
using UnityEngine;

public class GameSetting : MonoBehaviour
{
    void Start()
    {
        AudioListener.volume = PlayerPrefs.GetInt(Setting.sound_Key, 1);
    }
}
