/*
 * A single tab that forwards pointer enter, exit and click to its TabGroup, which owns all sprite
 * and page decisions. The group calls Select and DeSelect back on the tab to fire its UnityEvents.
 * ScaleUp and ScaleDown tween this object's own size from a base recorded in Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{

    public TabGroup TabGroup;
    public Image backGround;
    public RectTransform BaseBackGroundRectTransform;
    [SerializeField] private float maxSize;
    public UnityEvent OnTabSelect;
    public UnityEvent OnTabDeselect;
    private Vector2 BaseBackGroundSize;

    private void Awake()
    {
        BaseBackGroundSize = BaseBackGroundRectTransform.sizeDelta;
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        TabGroup.OnTabSelect(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        TabGroup.OnTabEnter(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TabGroup.OnTabExit(this);
    }

    /// <summary>
    /// Lets code select this tab through the group exactly as a click would.
    /// </summary>
    public void Open()
    {
        TabGroup.OnTabSelect(this);
    }

    public void Select()
    {
        OnTabSelect.Invoke();
    }

    public void DeSelect()
    {
        OnTabDeselect.Invoke();
    }

    public void ScaleUp()
    {
        // Only the height grows: a base of 200x50 with maxSize 20 tweens to 200x70 over half a
        // second.
        GetComponent<RectTransform>().DOSizeDelta(BaseBackGroundSize + new Vector2(0, maxSize), 0.5f);
    }
    public void ScaleDown()
    {
        GetComponent<RectTransform>().DOSizeDelta(BaseBackGroundSize, 0.5f);
    }

}
