/*
 * Sends button click sounds through one shared instance. The first ButtonSound with audio sources
 * becomes the static instance and can optionally survive scene loads. Every ButtonSound hooks Play
 * to its own Button's onClick and passes its index to that instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
    public static ButtonSound instance;

    [Header("If the component has audio,\n the audio become main audio for buttons sound")]
    [SerializeField] List<AudioSource> audioSources = new List<AudioSource>();

    [SerializeField] private bool dontDestroyOnLoad;
    [SerializeField] private int index;

    private void Start()
    {
        // Components that start later keep the existing instance, even if they have audio sources.
        if (audioSources.Count != 0 && instance == null)
        {
            instance = this;

            if (dontDestroyOnLoad)
            {
                // The object is detached from its parent because DontDestroyOnLoad works only on
                // root objects.
                transform.parent = null;
                DontDestroyOnLoad(gameObject);
            }
        }


        if (GetComponent<UnityEngine.UI.Button>())
        {
            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(Play);
        }
    }

    public void Play()
    {
        Play(index);
    }

    public void Play(int index)
    {
        // Components other than the instance forward the index to it, so a shared instance must
        // exist first.
        if (instance == this)
        {
            audioSources[index].Play();
        }
        else
        {
            instance.Play(index);
        }
    }
}
