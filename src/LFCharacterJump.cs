/*
 * Lets other code block jumping through JumpForbidden, on top of the base jump conditions.
 */
using MoreMountains.CorgiEngine;

public class LFCharacterJump:CharacterJump
{
    public bool JumpForbidden = false;
    protected override bool EvaluateJumpConditions()
    {
        return base.EvaluateJumpConditions() && !JumpForbidden;
    }
}
