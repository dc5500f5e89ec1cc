/*
 * Popup shown when coins are short. close hides it through PanelScript and destroys it one second
 * later.
 */
using UnityEngine;

public class NotEnoughCoin : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }
    public void close()
    {
        Destroy(gameObject, 1f);
        GetComponent<PanelScript>().SetActive(false);
    }
}
