/*
 * Sets the heading text of a chat menu category.
 */
using TMPro;
using UnityEngine;

public class MenuTitle : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI title;

    public void Init(string title)
    {
        this.title.text = title;
    }
}
