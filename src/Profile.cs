/*
 * Shows the equipped ring, middle and dice, and lets the player change their display name. Each
 * OnEnable spawns a fresh dice copy, and each OnDisable destroys it and leaves edit mode, so
 * copies never pile up across openings. The edit button toggles between viewing and editing
 * through ManageEditing, which keeps the field's interactable flag, the button label and editState
 * in step.
 */
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Profile : MonoBehaviour
{
    [SerializeField] Image ring;
    [SerializeField] Image middle;

    [SerializeField] Transform dicePlaceHolder;
    GameObject dice;

    [SerializeField] TMP_InputField displayName;

    [SerializeField] RTLTextMeshPro editButtonText;

    editState editState;

    void OnEnable()
    {
        ring.sprite = GameManager.Instance.skins.GetRing(MultiplayerManager.Instance.playerData.active_RingId);
        middle.sprite = GameManager.Instance.skins.GetMiddle(MultiplayerManager.Instance.playerData.active_MiddleId);
        var dicePref = GameManager.Instance.skins.GetDice(MultiplayerManager.Instance.playerData.active_DiceId);
        dice = Instantiate(dicePref, dicePlaceHolder);
        dice.SetActive(true);
        dice.transform.localScale = new Vector3(2500, 2500, 2500);

        displayName.text = MultiplayerManager.Instance.playerData.displayName;
        editState = editState.viewPhase;
    }

    public async void OnEditNameClick()
    {
        // In edit mode the click confirms. An unchanged name just exits; a valid name is sent, and
        // edit mode ends once the request finishes; an invalid name keeps edit mode open.
        if (editState == editState.EditPhase)
        {
            if (displayName.text == MultiplayerManager.Instance.playerData.displayName)
            {
                ManageEditing(false);
                return;
            }
            if (ValidateString(displayName.text, 3, 20))
            {
                await MultiplayerManager.Instance.UpdateDisplayName(new UpdateNameRequest()
                {
                    displayName = displayName.text
                });
                ManageEditing(false);
            }
        }
        else
        {
            ManageEditing(true);
        }
    }

    bool ValidateString(string s, int minlenght, int maxlenght)
    {
        s = s.Trim();
        // Length is measured after trimming: "  ab  " counts as 2 and fails the 3-to-20 rule,
        // while "Sam" passes.
        return s.Length <= maxlenght && s.Length >= minlenght;
    }

    void ManageEditing(bool isEditing)
    {
        displayName.interactable = isEditing;
        editButtonText.text = (isEditing) ? "تایید" : "ویرایش";
        editState = isEditing ? editState.EditPhase : editState.viewPhase;
    }

    void OnDisable()
    {
        Destroy(dice);
        ManageEditing(false);
    }

}
