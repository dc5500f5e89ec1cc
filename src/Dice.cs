/*
 * Manages the dice models and the roll animation. InitDice creates one hidden model per skin id
 * and keeps a null slot for -1. UpdateDice shows one model, and DoRoll turns the active model to
 * the rolled face and, unless forced, shakes it before calling back. Show and DoRoll use
 * ActiveDiceIndex, so UpdateDice must have activated a die first. WaitForRollState and
 * SelectingState scale the active die, and the roll button forwards to LudoClient.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Dice : MonoBehaviour
{
    public static Dice _instance;
    /// <summary>
    /// The first access with _instance unset searches the scene for a Dice and caches it.
    /// </summary>
    public static Dice instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindAnyObjectByType<Dice>();
            return _instance;

        }
    }

    /// <summary>
    /// Holds an Euler rotation for each face; a roll of n uses diceResults[n-1].
    /// </summary>
    [SerializeField] private Vector3[] diceResults;
    [SerializeField] private float rollingDuraion = 0.5f;
    [SerializeField] private Button roll;

    private int ActiveDiceIndex = -1;
    public List<GameObject> dices;


    public void InitDice(List<int> diceId)
    {
        foreach (var id in diceId)
        {
            if (id != -1)
            {
                var dice = Instantiate(GameManager.Instance.skins.dices.Find(p => p.id == id).content, gameObject.transform);
                dice.SetActive(false);
                dices.Add(dice);
            }
            else
            {
                dices.Add(null);
            }
        }
    }

    public void UpdateDice(int index)
    {
        // Does nothing for the die already active or for a null slot.
        if (index == ActiveDiceIndex || dices[index] == null)
        {
                return;
        }
        if (ActiveDiceIndex != -1)
        {
            dices[ActiveDiceIndex].SetActive(false);
        }
        dices[index].SetActive(true);
        ActiveDiceIndex = index;
    }

    public void RequestRoll()
    {
        LudoClient.instance.RequestRoll();
    }

    public void DoRoll(int dice, Action onComplated, bool forced)
    {
        // A value of 0 or below does nothing, and onComplated is never called.
        if (dice > 0)
        {
            Show(dice);
            // forced skips the sound and the shake and calls back immediately.
            if (!forced)
            {
                BoardSoundEffectManager.PlayeEffect("dice");
                dices[ActiveDiceIndex].transform.DOShakeRotation(rollingDuraion, 200f, 10, 20f, true, ShakeRandomnessMode.Full).OnComplete(() =>
                {
                    onComplated();
                });
                return;
            }
            onComplated();
        }
    }

    public void DisableButton()
    {
        roll.interactable = false;
    }

    public void EnableButton()
    {
        roll.interactable = true;
    }

    public void WaitForRollState()
    {
        if (ActiveDiceIndex >= 0)
        {
            // The active die scales to 40 while waiting for a roll and to 30 while selecting, each
            // over 0.2 s.
            dices[ActiveDiceIndex].transform.DOScale(new Vector3(40, 40, 40), 0.2f);
        }
    }

    public void SelectingState()
    {
        if (ActiveDiceIndex >= 0)
        {
            dices[ActiveDiceIndex].transform.DOScale(new Vector3(30, 30, 30), 0.2f);
        }
    }

    public void Show(int dice)
    {
        if (dice > 0)
        {
            dices[ActiveDiceIndex].transform.rotation = Quaternion.Euler(diceResults[dice - 1]);
        }
    }
}
