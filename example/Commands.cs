// A player's commands to the host: click, type, tap, scroll, key, wait, show, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    public const string Help = "commands: click NAME[#N] | type NAME TEXT | tap X Y | scroll NAME DY | key escape | wait SECONDS | show | quit";

    /// <summary>Runs one command line; gives the seconds to wait before the next one, or -1 to quit.</summary>
    public static float Run(string line, TextWriter output)
    {
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return 0;
        switch (words[0])
        {
            case "click" when words.Length >= 2:
                Click(string.Join(' ', words.Skip(1)), output);
                return 0;
            case "type" when words.Length >= 2:
                var field = Find(words[1])?.GetComponent<TMP_InputField>();
                if (field == null || !field.interactable)
                    output.WriteLine($"no input field to type in: {words[1]}");
                else
                    field.text = words.Length > 2 ? words[2] : "";
                return 0;
            case "tap" when words.Length == 3:
                var point = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                Engine.SetMousePosition(Camera.main.WorldToScreenPoint(point));
                Board.instance.selectPiece();
                return 0;
            case "scroll" when words.Length == 3:
                var scroll = Find(words[1])?.GetComponent<ScrollRect>();
                if (scroll == null)
                    output.WriteLine($"no scroll view: {words[1]}");
                else
                {
                    scroll.content.anchoredPosition += new Vector2(0, float.Parse(words[2], CultureInfo.InvariantCulture));
                    scroll.onValueChanged.Invoke(scroll.content.anchoredPosition);
                }
                return 0;
            case "key" when words.Length == 2 && words[1] == "escape":
                Engine.PressKey(KeyCode.Escape);
                return 0;
            case "wait" when words.Length == 2:
                return float.Parse(words[1], CultureInfo.InvariantCulture);
            case "show":
                Show(output);
                return 0;
            case "quit":
                return -1;
            default:
                output.WriteLine(Help);
                return 0;
        }
    }

    static void Click(string name, TextWriter output)
    {
        var go = Find(name);
        if (go == null)
        {
            output.WriteLine($"no active object: {name}");
            return;
        }
        foreach (var handler in go.GetComponents<IPointerEnterHandler>())
            handler.OnPointerEnter(new PointerEventData());
        var button = go.GetComponent<Button>();
        var toggle = go.GetComponent<Toggle>();
        if (button != null)
        {
            if (button.interactable)
                button.onClick.Invoke();
        }
        else if (toggle != null)
        {
            if (toggle.interactable && !(toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff))
                toggle.isOn = !toggle.isOn;
        }
        foreach (var handler in go.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData());
        foreach (var handler in go.GetComponents<IPointerExitHandler>())
            handler.OnPointerExit(new PointerEventData());
    }

    /// <summary>Active objects in hierarchy order, each named NAME or, for the N-th of a name, NAME#N.</summary>
    public static List<(string name, GameObject go)> Named()
    {
        var result = new List<(string, GameObject)>();
        var seen = new Dictionary<string, int>();
        void Walk(Transform t)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            seen[t.name] = seen.TryGetValue(t.name, out var n) ? n + 1 : 1;
            result.Add((seen[t.name] == 1 ? t.name : $"{t.name}#{seen[t.name]}", t.gameObject));
            foreach (Transform child in t)
                Walk(child);
        }
        foreach (var root in Engine.Roots())
            Walk(root.transform);
        return result;
    }

    public static GameObject Find(string name) => Named().FirstOrDefault(n => n.name == name).go;

    static void Show(TextWriter output)
    {
        foreach (var (name, go) in Named())
        {
            string text = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_InputField>()?.text;
            var toggle = go.GetComponent<Toggle>();
            var button = go.GetComponent<Button>();
            var piece = go.GetComponent<Piece>();
            if (piece != null)
                output.WriteLine($"{name}: player {piece.playerIndex} piece {piece.pieceIndex} at {piece.position}");
            else if (toggle != null)
                output.WriteLine($"{name}: [{(toggle.isOn ? "x" : " ")}]");
            else if (button != null)
                output.WriteLine($"{name}: button{(button.interactable ? "" : " (disabled)")}");
            else if (text != null)
                output.WriteLine($"{name}: {text}");
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null)
                output.WriteLine($"{name}: image {image.sprite.name}");
        }
    }
}
