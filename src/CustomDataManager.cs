/*
 * Clones a template button once for each preset asset and places each clone next to the template.
 * A hidden panel opens only when the typed text equals the serialized password.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CustomDataManager : MonoBehaviour
{
    public static CustomDataManager instance;
    [SerializeField]
    private List<CustomDataSO> customDatas;
    [SerializeField]
    private CustomDataButton customDataButton;

    [SerializeField]
    string password = "pass";

    [SerializeField]
    TMP_InputField passwordInput;

    [SerializeField]
    GameObject panel;

    List<CustomDataButton> buttonList;

    // Start is called before the first frame update
    void Start()
    {
        // The static instance is assigned in Start, so it is null until this component has
        // started.
        instance = this;
        foreach (var data in customDatas)
        {
            // Each clone gets the template's parent and is activated, so it sits beside the
            // template whether or not the template itself is active.
            CustomDataButton bt = Instantiate<CustomDataButton>(customDataButton , customDataButton.transform.parent);
            bt.gameObject.SetActive(true);
            bt.Init(data , data.name);
        }
    }

    public void Click()
    {
        if (password != passwordInput.text)
            return;

        panel.SetActive(true);
    }
}
