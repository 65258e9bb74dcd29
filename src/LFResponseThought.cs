/*
 * A draggable reply built from a dialogue entry that answers a source thought. Initialize stores
 * the source, the reply type, an optional revert thought and the entry IDs, picks a sorting layer
 * from the readOnly flag, then calls UpdateContentText to size the bubble. Read-only replies are
 * sized from their text length; the others copy the source thought's collider size and let the
 * text auto-size.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class LFResponseThought : LFDraggableThought
{
    public enum Type { NotYetTrustRsp, TrustedRsp, ConvincingRsp,  ConfusedRsp, CanNotHelpRsp}
    public LFSourceThought SourceThought { get; protected set; }
    public LFDraggableThought RevertThought { get; protected set; }
    /// <summary>
    /// True when the current sender is one of the source thought's owners.
    /// </summary>
    public virtual bool SendBySrcThoughtOwner { get { return SourceThought.owners.Contains(Sender.transform); } }
    public Type RspType { get; protected set; }

    protected float fontPerUnit = 2f;
    protected float originSizeX;
    protected bool readOnly;

    protected override void Awake()
    {
        base.Awake();

        // The border's width at Awake becomes the wrap width used to count lines of read-only
        // text.
        originSizeX = transBorder.GetComponent<SpriteRenderer>().size.x;
    }

    public virtual void Initialize(LFSourceThought sourceThought, Type rspType, int conversationID, int entryID, LFDraggableThought revertThought, bool readOnly)
    {
        RevertThought = revertThought;
        RspType = rspType;

        // This flag is separate from TState.ReadOnly; it only chooses the sorting layer and the
        // sizing mode.
        this.readOnly = readOnly;
        if (readOnly)
        {
            SortingLayer = "Foreground";
        }
        else
        {
            SortingLayer = "Default";
        }
        SourceThought = sourceThought;
        this.conversationID = conversationID;
        this.entryID = entryID;
        UpdateContentText();
    }
    /// <summary>
    /// This shorter overload always passes readOnly as true.
    /// </summary>
    public virtual void Initialize(LFSourceThought sourceThought, Type rspType, int conversationID, int entryID, LFDraggableThought revertThought) { Initialize(sourceThought, rspType, conversationID, entryID, revertThought, true); }

    protected virtual void UpdateContentText()
    {
        SpriteRenderer renderer = transBorder.GetComponent<SpriteRenderer>();
        BoxCollider2D collider = GetComponent<BoxCollider2D>();

        string content = LFDialogueTools.GetConversationEntryText(LFDialogueManager.MasterDatabase, conversationID, entryID);
        lbContent.enableAutoSizing = false;
        lbContent.text = content;

        Vector2 size;
        if (readOnly)
        {
            // The division is a float one and the ceiling rounds it up. Example: 30 characters
            // with originSizeX 4 gives 30/8 = 3.75, so 4 lines.
            float lines = Mathf.CeilToInt(content.Length / (originSizeX * fontPerUnit));
            // A single line is sized to its text, so 6 characters give width 3; longer text keeps
            // originSizeX. Height is lines / 2 clamped to [1,100], so 4 lines give 2 and 1 line is
            // raised to 1.
            size = new Vector2(lines == 1? content.Length / fontPerUnit: originSizeX, Mathf.Clamp(lines / fontPerUnit, 1, 100f));
            lbContent.enableAutoSizing = false;
        }
        else
        {
            size = SourceThought.Collider.size;
            lbContent.enableAutoSizing = true;
        }

        Vector3 targetScale = new Vector3(size.x, size.y, 1);
        transContent.Find("Bg").localScale = targetScale;
        lbContent.transform.localPosition = Vector3.zero;
        // The text rect is inset by borderWidth on each axis.
        lbContent.rectTransform.sizeDelta = size - borderWidth * Vector2.one;
        renderer.size = size;
        // The content is raised by half its height so its bottom sits at the object's origin, and
        // the collider offset follows it.
        transContent.localPosition = Vector3.up * targetScale.y / 2;
        collider.size = size;
        collider.offset = transContent.localPosition;
    }
}
