/*
 * Keeps a road square's occupancy flag and highlight. StepInside marks the square occupied and
 * shows the player's colour. StepOutSide clears the flag and fades the highlight out over 1 s.
 * Board.Move reads AnyOneInside to skip occupied squares.
 */
using DG.Tweening;
using UnityEngine;

public class Steps : MonoBehaviour
{
    [SerializeField] bool HasStep;
    [SerializeField] SpriteRenderer Effect;
    [SerializeField] Colors Colors;

    public void StepOutSide()
    {
        HasStep = false;
        Effect.DOFade(0, 1f).OnComplete(() =>
        {
            Effect.enabled = false;
        });
    }

    public void StepInside(int PlayerIndex)
    {
        HasStep = true;
        // Stops any pending fade, so its OnComplete cannot hide the highlight after a piece
        // re-enters.
        Effect.DOKill();
        Effect.enabled = true;
        Effect.color = Colors.GetNormalColor(PlayerIndex);
    }

    public bool AnyOneInside()
    {
        return HasStep;
    }
}
