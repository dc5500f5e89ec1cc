/*
 * One chat menu button. Init stores the message's global index and text, and Click sends that
 * index through Chatbox.
 */
using TMPro;
using UnityEngine;

public class MessageBtn : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI messageText;
    int index;

    public void Init(int index, string text)
    {
        this.index = index;
        messageText.text = text;
    }

    public void Click()
    {
        Chatbox.SendMessage(index);
    }
}
