/*
 * Plays named sound effects from a list set in the inspector. Awake stores the instance that the
 * static PlayeEffect searches. Every entry whose effectName matches is played, each with a random
 * clip when it has clips.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardSoundEffectManager : MonoBehaviour
{
    public static BoardSoundEffectManager Instance;

    [System.Serializable]
    public class SoundEffect
    {
        public AudioSource source;
        public List<AudioClip> clips;
        public string effectName;

        public void Play()
        {
            // With no clips in the list, the source plays the clip already assigned to it.
            if (clips.Count == 0)
            {
                source.Play();
                return;
            }
            source.clip = clips[Random.Range(0, clips.Count)];
            source.Play();
        }
    }

    [SerializeField] private List<SoundEffect> effects = new List<SoundEffect>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// An unknown name plays nothing. Instance must already be set by Awake.
    /// </summary>
    public static void PlayeEffect(string name)
    {
        for (int i = 0; i < Instance.effects.Count; i++)
        {
            if (Instance.effects[i].effectName == name)
            {
                Instance.effects[i].Play();
            }
        }
    }
}
