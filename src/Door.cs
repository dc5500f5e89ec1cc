/*
 * Shows the loading panel, waits transationTime seconds, and then runs the given callback.
 * LudoClient uses it as the transition before it loads a scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Door : MonoBehaviour
{
    public static Door mainLoading;

    [SerializeField]
    private float transationTime = 1.5f;

    [SerializeField]
    PanelScript loading;
    // Start is called before the first frame update
    void Start()
    {
        // The static reference is set in Start, so callers need this component to have started
        // first.
        mainLoading = this;
        loading.SetActive(false);
    }

    public void CloseDoor(System.Action next)
    {
        loading.SetActive(true);
        StartCoroutine(Close(next));
    }

    IEnumerator Close(System.Action next)
    {
        yield return new WaitForSeconds(transationTime);
        // next must not be null, because Invoke on a null delegate throws.
        next.Invoke();
    }
}
