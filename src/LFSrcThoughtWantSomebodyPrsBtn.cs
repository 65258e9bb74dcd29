/*
 * Defines a thought that is met when someone other than its owners presses the button. It is
 * achievable for any non-owner who is not on the opposite side of the trick point from the button.
 */
using UnityEngine;

public class LFSrcThoughtWantSomebodyPrsBtn:LFSourceThought
{
    [SerializeField] private ButtonSwitch button;
    [SerializeField]protected Transform trick;
    public override bool CheckAchievable(LFCharacter character)
    {
        bool achievable = true;

        if (owners.Contains(character.transform))
        {
            achievable = false;
        }
        else if(button.transform.position.x > trick.position.x && 
                character.transform.position.x < trick.position.x)
        {
            achievable = false;
        }
        else if (button.transform.position.x < trick.position.x && 
                 character.transform.position.x > trick.position.x)
        {
            achievable = false;
        }

        return achievable;
    }

    public override bool CheckGoalCompleted()
    {
        // An unpressed button always leaves the goal unmet.
        if (button.isPressed)
        {
            foreach (var p in owners)
            {
                if (p == button.PressingPeople.transform)
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }
}
