/*
 * A draggable thought whose owners list names the characters who say it. By default it cannot be
 * given to its own owners and its goal never completes; subclasses override both checks. It reads
 * its text from the master database using the inherited entry IDs.
 */
using System.Collections.Generic;
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class LFSourceThought : LFDraggableThought
{
    public List<Transform> owners = new List<Transform>(); // 说该句话的角色（可能多个也可能没有角色）

    protected bool activated;
    public virtual bool Activated { get { activated = true; return activated; } }

    public virtual bool CheckGoalCompleted() { return false; }
    public virtual bool CheckAchievable(LFCharacter character) { return !owners.Contains(character.transform); }
    public virtual string GetContentText() { return LFDialogueTools.GetConversationEntryText(LFDialogueManager.MasterDatabase, conversationID, entryID); }

    /// <summary>
    /// A thought with owners appears, draggable, over its first owner, who becomes its sender.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (owners.Count > 0)
            Show(owners[0].GetComponent<LFCharacter>(), owners[0].GetComponent<LFCharacterThink>().GetThoughtHolderPos(), true);
    }
}
