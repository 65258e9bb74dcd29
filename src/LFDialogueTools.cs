using PixelCrushers.DialogueSystem;
using UnityEngine;

public static class LFDialogueTools
{
    public static string GetConversationEntryText(DialogueDatabase database, int conversationID, int entryID)
    {
        return database.GetConversation(conversationID).GetDialogueEntry(entryID).DialogueText;
    }

    /// <summary>
    /// The editor's path: the database of the scene's dialogue manager, read without running.
    /// </summary>
    public static DialogueDatabase GetCurrentSceneDialogueDatabase()
    {
        return Object.FindObjectOfType<LFDialogueManager>().Database;
    }
}
