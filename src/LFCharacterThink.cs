using UnityEngine;

/// <summary>
/// Lets a character take thoughts: a source thought is answered with a response that flies back to
/// its sender, and a response that arrives shows the thought it answered again.
/// </summary>
public class LFCharacterThink : LFCharacterAbility
{
    [SerializeField, LFConversationPopup] protected int conversationID;
    [SerializeField, LFDialogueEntryPopup] protected int trustedEntryID;
    [SerializeField, LFDialogueEntryPopup] protected int canNotHelpEntryID;

    public Vector3 GetThoughtHolderPos()
    {
        return transform.Find("ThoughtHolder").position;
    }

    public Vector3 GetBodyPos()
    {
        return transform.position;
    }

    public virtual void HandleMessage(LFDraggableThought thought)
    {
        thought.Hide();
        LFThoughtPool.Push(thought);

        if (thought is LFSourceThought)
        {
            LFSourceThought source = thought as LFSourceThought;
            bool trusted = source.CheckAchievable(_lfCharacter);
            LFResponseThought rsp = LFThoughtPool.PopGoRspThought();
            rsp.Initialize(source, trusted ? LFResponseThought.Type.TrustedRsp : LFResponseThought.Type.CanNotHelpRsp,
                conversationID, trusted ? trustedEntryID : canNotHelpEntryID, source);
            rsp.Show(_lfCharacter, GetThoughtHolderPos(), false);
            rsp.DoAutoSendAnim(source.Sender);
        }
        else if (thought is LFResponseThought)
        {
            (thought as LFResponseThought).RevertThought.Show();
        }
    }
}
