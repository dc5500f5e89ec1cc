/*
 * A menu panel or popup. SetActive shows or hides the object the panel sits on.
 */
using UnityEngine;

public class PanelScript : MonoBehaviour
{
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
