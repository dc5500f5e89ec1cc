// Stand-in for Unity's UI and event packages (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems) and the few other Unity namespaces the scripts import, written for
// this project from the calls its scripts make. Nothing is drawn. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners are kept as delegates; a copy made by Instantiate points them at the copy.</summary>
    [Serializable]
    public class UnityEventBase
    {
        [SerializeField] List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) => listeners.Add(d);
        protected void Fire(params object[] args)
        {
            foreach (var d in listeners.ToArray())
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Fire();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Fire(arg0);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        [field: UnityEngine.SerializeField] public virtual string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public ToggleGroup group;
        public ToggleEvent onValueChanged => m_OnValueChanged;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                if (value && group != null)
                    group.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>At most one toggle of the group is on; a click on the one that is on leaves it on.</summary>
    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff;
        readonly List<Toggle> toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle)
        {
            toggles.Add(toggle);
            toggle.group = this;
        }

        internal void TurnOthersOff(Toggle on)
        {
            foreach (var t in toggles)
                if (t != on)
                    t.isOn = false;
        }
    }

    /// <summary>A scroll view: the host moves its content and raises onValueChanged with the content's position.</summary>
    public class ScrollRect : Behaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged => m_OnValueChanged;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        [field: SerializeField] public float spacing { get; set; }
    }
}

// The scripts import these namespaces and use nothing from them; a namespace needs a type to exist.
namespace UnityEngine.Serialization { internal class Placeholder { } }
namespace UnityEngine.SocialPlatforms { internal class Placeholder { } }

namespace Unity.VisualScripting
{
    /// <summary>Yielded by a coroutine: it goes on at the next frame.</summary>
    public class WaitForNextFrameUnit { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        [field: UnityEngine.SerializeField] public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        [field: UnityEngine.SerializeField] public string text { get; set; } = "";
    }
}

namespace RTLTMPro
{
    public class RTLTextMeshPro : TMPro.TextMeshProUGUI { }
}

namespace UPersian.Utils
{
    public static class UPersianUtils
    {
        /// <summary>Reverses the text, so that a right-to-left string reads right on a left-to-right display.</summary>
        public static string RtlFix(string text)
        {
            var chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
    }
}

namespace UPersian.Components
{
    /// <summary>A Text that keeps what was set in BaseText and shows it fixed for right-to-left.</summary>
    public class RtlText : UnityEngine.UI.Text
    {
        [field: UnityEngine.SerializeField] public string BaseText { get; private set; } = "";

        public override string text
        {
            get => Utils.UPersianUtils.RtlFix(BaseText);
            set => BaseText = value ?? "";
        }
    }
}

namespace DG.Tweening.Plugins { internal class Placeholder { } }
