/*
 * Cross-fades background tracks. Start records each AudioSource's configured volume and sets the
 * static instance. Play fades the current track to silence and fades the requested one up to its
 * recorded volume over playingDuration. Start must run before Play is used.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundMusic : MonoBehaviour
{
    public static BackgroundMusic instance;


    [SerializeField] private List<AudioSource> audios = new List<AudioSource>();
    [SerializeField] private float playingDuration = 2f;
    private List<float> audioVolume = new List<float>();
    /// <summary>
    /// -1 means no track has been started yet.
    /// </summary>
    int currentAudioIndex = -1;

    void Start()
    {
        instance = this;
        for (int i = 0; i < audios.Count; i++)
        {
            audioVolume.Add(audios[i].volume);
        }
    }

    public void Play(int index)
    {
        print("audio index" + index);
        // Asking for the current index again does nothing, so a playing track is not restarted. An
        // out-of-range index fades out the current track and is still stored as current.
        if (index != currentAudioIndex)
        {
            if (currentAudioIndex >= 0 && currentAudioIndex < audios.Count)
            {
                audios[currentAudioIndex].DOFade(0, playingDuration);
            }
            if (index >= 0 && index < audios.Count)
            {
                audios[index].DOFade(audioVolume[index], playingDuration);
                audios[index].Play();
            }
            currentAudioIndex = index;
        }
    }
}
