/*
 * Handles one board piece's visuals. Init records the player and piece indices, applies the ring
 * and middle skins and sets the player colour. ActivePiece and DeActivrPiece toggle the shadow to
 * show whose turn it is. Selectable and DeSelectable start and stop a looping glow pulse. Board
 * reads and writes position and location while placing and moving the piece.
 */
using DG.Tweening;
using UnityEngine;

public class Piece : MonoBehaviour
{
    [SerializeField] SpriteRenderer ringImage;
    [SerializeField] SpriteRenderer middleImage;
    [SerializeField] SpriteRenderer Glow;
    [SerializeField] SpriteRenderer Shadow;
    [SerializeField] private float GlowTransformDuration;
    [SerializeField] Colors Colors;

    Vector2 GlowOriginalSize;
    public SpriteRenderer playerColor;

    /// <summary>
    /// Setting position from a Vector2 sets the transform's z to 0.
    /// </summary>
    public Vector2 position
    {
        set
        {
            transform.position = value;
        }
        get
        {
            return transform.position;
        }
    }

    [HideInInspector] public int playerIndex;
    [HideInInspector] public int pieceIndex;
    [HideInInspector] public Transform location { get; set; }

    void Start()
    {
        // Selectable pulses relative to the glow scale captured here.
        GlowOriginalSize = Glow.transform.localScale;
    }

    public void Init(int playerIndex, int pieceIndex, int ring_id, int middle_id)
    {
        this.playerIndex = playerIndex;
        this.pieceIndex = pieceIndex;
        ringImage.sprite = GameManager.Instance.skins.GetRing(ring_id);
        middleImage.sprite = GameManager.Instance.skins.GetMiddle(middle_id);
        playerColor.color = Colors.GetNormalColor(playerIndex);
    }

    public void ActivePiece()
    {
        Shadow.enabled = false;
    }

    public void DeActivrPiece()
    {
        Shadow.enabled = true;
    }

    bool isGlowActive;
    Sequence glow;
    public void Selectable()
    {
        isGlowActive = true;
        Glow.enabled = true;
        // The previous pulse is killed first, so repeated calls do not stack loops.
        glow?.Kill();
        glow = DOTween.Sequence();

        glow.Append(Glow.transform.DOScale(GlowOriginalSize * 1.1f, GlowTransformDuration));
        glow.Append(Glow.transform.DOScale(GlowOriginalSize, GlowTransformDuration));
        // The endless loop ends only here. After DeSelectable clears the flag, the current cycle
        // finishes, then the sequence is killed and the scale is reset.
        glow.AppendCallback(() =>
        {
            if (!isGlowActive)
            {
                glow.Kill();
                Glow.transform.localScale = GlowOriginalSize;
            }
        });
        glow.SetLoops(-1);
    }

    public void DeSelectable()
    {
        isGlowActive = false;
        // Hides the glow at once, but the scale tween runs until the end of its current cycle.
        Glow.enabled = false;
    }

    public void SelectRing(int id)
    {
        ringImage.sprite = GameManager.Instance.skins.GetRing(id);
    }

    public void SelectMiddle(int id)
    {
        middleImage.sprite = GameManager.Instance.skins.GetMiddle(id);
    }
}
