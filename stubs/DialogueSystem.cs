// Stand-in for the Dialogue System (PixelCrushers.DialogueSystem): a database of conversations and
// their entries, looked up by id. No dialogue runs.
using System.Collections.Generic;

namespace PixelCrushers.DialogueSystem
{
    public class DialogueDatabase : UnityEngine.Object
    {
        public List<Conversation> conversations = new List<Conversation>();
        public Conversation GetConversation(int conversationID) => conversations.Find(c => c.id == conversationID);
    }

    public class Conversation
    {
        public int id;
        public List<DialogueEntry> dialogueEntries = new List<DialogueEntry>();
        public DialogueEntry GetDialogueEntry(int dialogueEntryID) => dialogueEntries.Find(e => e.id == dialogueEntryID);
    }

    public class DialogueEntry
    {
        public int id;
        public string DialogueText;
    }
}
