/*
 * An asset holding one colour per player index; GetNormalColor returns normalColor[index].
 */
using UnityEngine;

[CreateAssetMenu(menuName = "SO/Colors")]
public class Colors : ScriptableObject
{
    public Color[] normalColor;

    public Color GetNormalColor(int index)
    {
        return normalColor[index];
    }
}
