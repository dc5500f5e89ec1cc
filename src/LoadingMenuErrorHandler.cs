/*
 * Registers itself on Start as the ErrorHandler target. It shows server error messages in a panel
 * and retries the device-id login when asked.
 */
using Nakama.Helpers;
using UnityEngine;
using TMPro;

public class LoadingMenuErrorHandler : MonoBehaviour, ErrorHandler.IVirtualErrorHandler
{

    [SerializeField]
    private PanelScript errorPanel;

    [SerializeField]
    private TextMeshProUGUI errorText;

    
    // Start is called before the first frame update
    void Start()
    {
        ErrorHandler.Instance.SetVirtualErrorHandler(this);
    }

    public void OnError(ServerException e)
    {
        errorText.text = e.Message;
        errorPanel.SetActive(true);
    }

    public void RetryConnecting()
    {
        // The panel is hidden before retrying, so an error from the new attempt can show it again.
        errorPanel.SetActive(false);
        NakamaManager.Instance.LoginWithUdid();
    }
}
