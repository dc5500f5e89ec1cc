/*
 * Registers itself with ErrorHandler on Start; each reported ServerException then has its message
 * written to the text field and the error panel opened.
 */
using TMPro;
using UnityEngine;


    public class MainMenuErrorHandler : MonoBehaviour, ErrorHandler.IVirtualErrorHandler
    {
        [SerializeField] PanelScript errorPanel;
        [SerializeField] TextMeshProUGUI errorText;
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
    }
