/*
 * Shows a line of dialogue text as a bubble at a given position. Show records the sender and
 * position, moves the object there and activates it, so the parameterless Show can replay them
 * later. Hide deactivates it. On Start, the configured sorting layer is pushed to all child sprite
 * and mesh renderers, then the text is loaded from the conversation and entry IDs. The "Content"
 * child transforms are looked up lazily and cached.
 */
using UnityEngine;
using TMPro;
using MoreMountains.CorgiEngine;
using DG.Tweening;
using PixelCrushers.DialogueSystem;
using UnityEngine.UI;

public class LFThought : MonoBehaviour
{
    [SerializeField]
    [SortingLayer]
    private string sortingLayer = "Default";

    [SerializeField]
    protected float borderWidth = 0.2f;

    [LFConversationPopup]
    public int conversationID;
    [LFDialogueEntryPopup]
    public int entryID;

    protected TextMeshPro m_lbContent;
    protected Transform m_transBorder;
    protected Transform m_transContent;

    /// <summary>
    /// Setting this reapplies the layer to the child renderers at once, instead of waiting for
    /// Start.
    /// </summary>
    protected string SortingLayer
    {
        get { return sortingLayer; }
        set
        {
            sortingLayer = value;
            ApplySortingLayer();
        }
    }
    public LFCharacter Sender { get; protected set; }
    protected virtual TextMeshPro lbContent
    {
        get
        {
            // If "Content/Text" is not found, Find returns null and the GetComponent call fails.
            if (m_lbContent == null)
                m_lbContent = transform.Find("Content/Text").GetComponent<TextMeshPro>();
            return m_lbContent;
        }
    }
    protected Transform transBorder
    {
        get
        {
            if (m_transBorder == null)
                m_transBorder = transform.Find("Content/Border");
            return m_transBorder;
        }
    }
    protected Transform transContent
    {
        get
        {
            if (m_transContent == null)
                m_transContent = transform.Find("Content");
            return m_transContent;
        }
    }

    protected Vector3 originPos;

    /// <summary>
    /// Reuses the last sender and position. Before any Show call, these are null and the zero
    /// vector.
    /// </summary>
    public virtual void Show()
    {
        Show(Sender, originPos);
    }
    public virtual void Show(LFCharacter character, Vector3 showPos)
    {
        this.Sender = character;
        this.originPos = showPos;
        this.transform.position = showPos;
        gameObject.SetActive(true); 
    }

    protected virtual void Start()
    {
        ApplySortingLayer();
        LoadText();
    }

    protected virtual void ApplySortingLayer(bool OnValidate = false)
    {
        // Starting at 0 means mesh text is placed at order 1 or higher even if every sprite order
        // is negative.
        int sortingOrder = 0;
        foreach (var item in GetComponentsInChildren<SpriteRenderer>(true))
        {
            item.sortingLayerName = sortingLayer;
            if (item.sortingOrder > sortingOrder)
                sortingOrder = item.sortingOrder;
        }
        foreach (var item in GetComponentsInChildren<MeshRenderer>(true))
        {
            item.sortingLayerName = sortingLayer;
            // Text meshes go one order above the highest sprite order, so sprites at orders 0 and
            // 3 put text at 4.
            item.sortingOrder = sortingOrder + 1;
        }
    }

    protected virtual void LoadText(bool onValidate = false)
    {
        // A zero in either ID counts as unset and clears the text.
        if (conversationID == 0 || entryID == 0)
        {
            lbContent.text = string.Empty;
            return;
        }
        if (onValidate)
        {
            // On the editor path, any lookup error is swallowed and the previous text is kept.
            try
            {
                var dialogueDatabase = LFDialogueTools.GetCurrentSceneDialogueDatabase();
                lbContent.text = LFDialogueTools.GetConversationEntryText(dialogueDatabase, this.conversationID, this.entryID);
            }
            catch { }
        }
        else
        {
            // At runtime there is no catch, so a lookup error propagates out of Start.
            var dialogueDatabase = LFDialogueManager.MasterDatabase;
            lbContent.text = LFDialogueTools.GetConversationEntryText(dialogueDatabase, this.conversationID, this.entryID);
        }
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
