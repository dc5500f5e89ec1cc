/*
 * Shows a chat message near a player for one second. Each bubble registers with Chatbox under its
 * seat index, and Show sets the text, opens the panel and restarts the hide coroutine.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ChatBubble : MonoBehaviour
{
    [SerializeField] int index;
    [SerializeField] PanelScript panel;

    [SerializeField] TextMeshProUGUI text;

    void Start()
    {
        Chatbox.AddChatBubble(index, this);
    }

    public void Show(Chatbox.Message message)
    {
        text.text = message.text;
        panel.SetActive(true);
        // Stopping the older coroutine means a new message gets a full second instead of being
        // hidden early.
        StopAllCoroutines();
        StartCoroutine(disable());
    }

    IEnumerator disable()
    {
        yield return new WaitForSeconds(1f);
        panel.SetActive(false);
    }
}
