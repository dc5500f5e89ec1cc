/*
 * Turns a preset's MatchData into JSON, overwrites the server's state with it, and then feeds the
 * same JSON to the client as a normal update.
 */
using UnityEngine;

public class CustomServerApplyer : MonoBehaviour
{
    [SerializeField]
    CustomDataSO data;


    public void Apply()
    {
        Apply(data);
    }

    public static void Apply(CustomDataSO data)
    {
        // The client and its server only exist while the game runs, so this does nothing in edit
        // mode.
        if (!Application.isPlaying)
            return;

        var json = JsonUtility.ToJson(data.data);

        LudoClient.instance.server.ApplyCustomData(json);
        // false means a full apply: the snapshot is queued and animated like any other update.
        LudoClient.instance.ReciveData(json, false);
    }
}
