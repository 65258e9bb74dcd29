using UnityEngine;

public class LFSrcThoughtLevelGoal : LFSourceThought
{
    /// <summary>
    /// Any character may take this thought, and its goal never completes.
    /// </summary>
    public override bool CheckAchievable(LFCharacter character) { return true; }
    public override bool CheckGoalCompleted() { return false; }
}
