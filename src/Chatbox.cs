/*
 * Runs the quick-chat menu and routes chat messages. Init builds the menu from the inspector
 * categories and gives each message button a global index equal to its position in the flat
 * messages list, so one integer names a message both locally and over the network. SendMessage
 * shows the message on the local player's bubble, sends its index through MultiplayerManager and
 * closes the panel. ShowMessage shows a sender's message on the bubble registered for that seat.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Chatbox : MonoBehaviour
{
    public static Chatbox Instance;

    [System.Serializable]
    public class Message
    {
        public string text;
        public AudioClip clip;
    }

    [System.Serializable]
    public class Category 
    {
        public string name;
        public Message[] messages;
    }

    [SerializeField] List<Category> categories = new List<Category>();
    [SerializeField] private PanelScript panel;
    [SerializeField] private Transform contetnParent;
    [SerializeField] MenuTitle menuTitle;
    [SerializeField] private Transform messageListParent;
    [SerializeField] private MessageBtn messageBtn;

    List<Message> messages = new List<Message>(); // خود پیام هایی که توسط کلاینت ارسال میشن
    /// <summary>
    /// Maps seat index to bubble and is filled by ChatBubble.Start. Dictionary.Add throws if two
    /// bubbles register the same index.
    /// </summary>
    Dictionary<int, ChatBubble> chatBubbles = new Dictionary<int, ChatBubble>();
    void Awake()
    {
        // Instance is set in Awake so that ChatBubble.Start, which runs after Awake for objects
        // loaded with the scene, can find it.
        Instance = this;
        Init();
    }

    void Init()
    {
        foreach (var item in categories)
        {
            Instantiate(menuTitle, contetnParent).Init(item.name);
            Transform messagesParent = Instantiate(messageListParent, contetnParent);
            foreach (var msg in item.messages)
            {
                // messages.Count before the Add is the index this message is about to get. For
                // example, with a first category of 4 messages, the second category's first
                // message gets index 4.
                Instantiate(messageBtn, messagesParent).Init(messages.Count, msg.text);
                messages.Add(msg);
            }
        }
    }

    public static void AddChatBubble(int index,ChatBubble chatBubble)
    {
        Instance.chatBubbles.Add(index, chatBubble);
    }

    public static void ShowChatBoxPanel()
    {
        Instance.panel.SetActive(true);
    }

    public static void SendMessage(int msgIndex)
    {
        // The local bubble is shown right away, before the network send.
        ShowMessage(LudoClient.instance.server.myIndex,msgIndex);
        // توی این قسمت باید متن ارسالی برای اکشن چت وارد سرور شه
        // و همچنین ایندکس ازین پیام 
        MultiplayerManager.MessageData data = new MultiplayerManager.MessageData
        {
            message = msgIndex,
            playerIndex = LudoClient.instance.server.myIndex
        };
        // The payload is the JSON of the message index and sender index, sent with OpCode.Message.
        MultiplayerManager.Instance.SendMatchMessage(JsonUtility.ToJson(data), MultiplayerManager.OpCode.Message);
        Instance.panel.SetActive(false);
    }

    public static void ShowMessage(int senderIndex,int messageIndex)
    {
        // Throws if no bubble is registered for senderIndex or if messageIndex is out of range.
        Instance.chatBubbles[senderIndex].Show(Instance.messages[messageIndex]);
    }
}
