using UnityEngine;

public class LFSrcThoughtPrsBtnAndGoThrough : LFSrcThoughtWantSomebodyPrsBtn
{
    protected enum ForwardDir { Left, Right }
    [SerializeField] protected ForwardDir targetDir = ForwardDir.Right;

    /// <summary>
    /// The goal is met when every owner is on the targetDir side of trick's x position, with ties
    /// counting as through, or when the base check passes. An empty owners list passes.
    /// </summary>
    public override bool CheckGoalCompleted()
    {
        bool allThroughed = true;
        if (targetDir == ForwardDir.Left)
        {
            foreach (Transform owner in owners)
            {
                if (owner.position.x > trick.position.x)
                {
                    allThroughed = false;
                    break;
                }
            }
        }
        else
        {
            foreach (Transform owner in owners)
            {
                if (owner.position.x < trick.position.x)
                {
                    allThroughed = false;
                    break;
                }
            }
        }


        return allThroughed || base.CheckGoalCompleted();
    }

}
