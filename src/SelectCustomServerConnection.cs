/*
 * Switches NakamaManager to one of the serialized connection settings by index and shows that
 * connection's name. An index outside the list throws before anything changes.
 */
using System.Collections.Generic;
using Nakama.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class SelectCustomServerConnection : MonoBehaviour
{
    [SerializeField]
    List<NakamaConnectionData> connections = new List<NakamaConnectionData>();

    [SerializeField]
    private Text nameText;


    public void ApplyNewConnection(int connectionIndex)
    {
        NakamaManager.Instance.connectionData = connections[connectionIndex];

        nameText.text = connections[connectionIndex].name;
    }
}
