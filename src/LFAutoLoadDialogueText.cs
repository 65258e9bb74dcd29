/*
 * Fills a child TextMeshPro with the text of one dialogue entry, picked by conversation and entry
 * IDs, at Start and again whenever its inspector values change.
 */
using UnityEngine;
using TMPro;
using PixelCrushers.DialogueSystem;

public class LFAutoLoadDialogueText: MonoBehaviour
{
    [SerializeField, LFConversationPopup] protected int conversationID;
    [SerializeField, LFDialogueEntryPopup] protected int entryID;

    protected TextMeshPro lbContent;
    /// <summary>
    /// Finds the first TextMeshPro among the children, inactive ones included, and caches it.
    /// </summary>
    protected TextMeshPro LbContent
    {
        get
        {
            if (lbContent == null)
                lbContent = GetComponentInChildren<TextMeshPro>(true);
            return lbContent;
        }
    }

    protected virtual void Start()
    {
        LoadText();
    }

    protected virtual void LoadText()
    {
        if(conversationID != 0 && entryID != 0)
        {
            // Play mode reads LFDialogueManager.MasterDatabase; in the editor the scene's own
            // database is used, so OnValidate can preview text.
            DialogueDatabase dialogueDatabase = Application.isPlaying? LFDialogueManager.MasterDatabase : LFDialogueTools.GetCurrentSceneDialogueDatabase();
            LbContent.text = LFDialogueTools.GetConversationEntryText(dialogueDatabase, conversationID, entryID);
        }
    }

    void OnValidate()
    {
        LoadText();
    }
}
