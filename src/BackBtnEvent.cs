/*
 * Invokes onBackClick on the frame Escape is pressed, which on Android is also the system back
 * button.
 */
using UnityEngine;
using UnityEngine.Events;

public class BackBtnEvent : MonoBehaviour
{
    public UnityEvent onBackClick;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            onBackClick.Invoke();
        }
    }
}
