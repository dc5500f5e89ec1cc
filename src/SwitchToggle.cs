/*
 * Animates an on/off switch attached to a Toggle. Value changes slide the handle with DOTween and
 * cross-fade both the handle sprite and the status label. The handle's anchored position is read
 * one frame after Start and used as the off position. The on position is that point mirrored
 * through the origin. init sets the visuals instantly and then sets the toggle, and that can also
 * fire the listener.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RTLTMPro;
using Unity.VisualScripting;
using System.Collections;
using System.Collections.Generic;
using System;

public class SwitchToggle : MonoBehaviour
{
    [SerializeField] RectTransform handlerRectTransform;
    [Header("Handler")]
    [SerializeField] Sprite handleOff;
    [Header("Handler")]
    [SerializeField] Sprite handleOn;
    [SerializeField] Image handleImage;
    [Header("Status")]
    [SerializeField] RTLTextMeshPro status;
    [SerializeField] String statusOneText;
    [SerializeField] String statusTwoText;
    Toggle toggle;
    Vector2 handlePos;

    void Awake()
    {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(onSwitch);
    }

    /// <summary>
    /// handlePos stays at its default zero until this frame has passed, so init and onSwitch depend
    /// on it having run.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForNextFrameUnit();
        handlePos = handlerRectTransform.anchoredPosition;
    }

    public void init(bool isOn)
    {
        // The on position is the off position negated, so a handle at (-40, 0) sits at (40, 0)
        // when on.
        handlerRectTransform.anchoredPosition = isOn ? handlePos * -1 : handlePos;
        handleImage.sprite = isOn ? handleOn : handleOff;
        status.text = isOn ? statusOneText : statusTwoText;
        // Assigning a different value raises onValueChanged, so onSwitch also runs and animates
        // toward the state already set above.
        toggle.isOn = isOn;
    }

    void onSwitch(bool isOn)
    {
        if (isOn)
        {
            Switch(handleOn, statusOneText);
            handlerRectTransform.DOAnchorPos(handlePos * -1, 0.5f);
        }
        else
        {
            Switch(handleOff, statusTwoText);
            handlerRectTransform.DOAnchorPos(handlePos, 0.5f);
        }

    }

    /// <summary>
    /// Each sequence fades its target to 0.1 alpha over 0.25s and swaps the sprite or text at the
    /// dimmest point. It then fades back to full over 0.25s. The two sequences run side by side and
    /// match the 0.5s handle slide.
    /// </summary>
    void Switch(Sprite handleSprite, string ststusText)
    {

        Sequence sequence = DOTween.Sequence();
        sequence.Append(
            handleImage.DOFade(0.1f, 0.25f).OnComplete(() =>
            {
                handleImage.sprite = handleSprite;
            })
        );
        sequence.Append(handleImage.DOFade(1f, 0.25f));

        Sequence sequence1 = DOTween.Sequence();
        sequence1.Append(
            status.DOFade(0.1f, 0.25f).OnComplete(() =>
            {
                status.text = ststusText;
            })
        );
        sequence1.Append(status.DOFade(1f, 0.25f));

        sequence.Play();
        sequence1.Play();
    }
}
