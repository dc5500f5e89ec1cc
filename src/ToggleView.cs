/*
 * Shows one of two sprites on an image depending on a boolean state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleView : MonoBehaviour
{


    [SerializeField] Image Image;
    [SerializeField] Sprite Active;
    [SerializeField] Sprite NotActive;



    public void Set(bool isOn)
    {
        Image.sprite = isOn ? Active : NotActive;
    }

}
