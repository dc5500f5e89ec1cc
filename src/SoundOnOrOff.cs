/*
 * Mutes or unmutes all audio by flipping the global listener volume between 0 and 1 and swapping
 * the button sprite.
 */
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;
public class SoundOnOrOff : MonoBehaviour
{
    [SerializeField]
    Sprite enable;
    [SerializeField]
    Sprite disable;
    [SerializeField]
    Image soundBtn;
      
    public void onClick()
    {
        // Only exactly 0 counts as muted, so a volume of 0.5 is treated as on and goes to 0.
        if (AudioListener.volume == 0)
        {
            AudioListener.volume = 1;
            soundBtn.sprite = enable;
        }
        else{
            AudioListener.volume = 0;
            soundBtn.sprite = disable;
        }
    }
}
