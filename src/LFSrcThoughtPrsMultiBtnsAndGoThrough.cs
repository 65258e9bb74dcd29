/*
 * Defines a thought that is achievable for a non-owner standing on the same side of the trick
 * point as at least one button. It is met once every owner has crossed that point in the target
 * direction, or once the required buttons are held by non-owners. Activation is latched the first
 * time an owner passes the activation point.
 */
using System;
using UnityEngine;


public class LFSrcThoughtPrsMultiBtnsAndGoThrough : LFSourceThought{
    protected enum ForwardDir
    {
        Left=0,Right=1
    }

    [SerializeField] private ButtonSwitch[] buttons;
    [SerializeField] private ButtonSwitch keyButton;
    [SerializeField] protected ForwardDir targetDir = ForwardDir.Right;
    [SerializeField] protected Transform trick;
    [SerializeField] protected Transform activatedPoint;

    public override bool Activated
    {
        get
        {
            //处于未激活的状态
            if (!activated)
            {
                // Either axis is enough: an owner at or beyond activatedPoint in x or in y sets
                // activated to true.
                foreach (var p in owners)
                {
                    //如果位置大于了触发点说明死了可以激活
                    if (p.position.x >= activatedPoint.position.x || p.position.y >= activatedPoint.position.y)
                    {
                        activated = true;
                        break;
                    }
                }
            }

            return activated;
        }
    }


    public override bool CheckAchievable(LFCharacter character)
    {
        bool achievable = false;
        if (owners.Contains(character.transform))
            return false;
        foreach (var b in buttons)
        {
            //先检查角色和按钮是否能存到一起
            if (b.transform.position.x < trick.position.x &&
                character.transform.position.x < trick.position.x)
            {
                achievable = true;
                break;
            }
            else if (b.transform.position.x > trick.position.x &&
                     character.transform.position.x > trick.position.x)
            {
                achievable = true;
                break;
            }
        }

        return achievable;
    }
        

    public override bool CheckGoalCompleted()
    {
        bool pre = true, key = true;
        // Left requires every owner to be at or left of the trick, and Right requires every owner
        // to be at or right of it. With no owners, pre stays true.
        if (targetDir == ForwardDir.Left)
        {
            foreach (var t in owners)
            {
                if (t.position.x > trick.position.x)
                {
                    pre = false;
                    break;
                }
            }
        }
        else
        {
            foreach (var t in owners)
            {
                if (t.position.x < trick.position.x)
                {
                    pre = false;
                    break;
                }
            }
        }


        if (pre)
            return true;


        //如果有关键按键就比较关键按键
        if (keyButton != null)
        {
            // With a key button, the goal is met only when someone who is not an owner is pressing
            // it.
            if (keyButton.isPressed)
            {
                foreach (var t in owners)
                {
                    if (t == keyButton.PressingPeople.transform)
                    {
                        key = false;
                        break;
                    }
                }
            }
            else
            {
                key = false;
            }

            return key;
        }

        //如果没有关键按键就验证v2，用于解决把一个人困在坑里
        foreach (var b in buttons)
        {
            // Every button must be pressed by a non-owner, and one unpressed button or one owner
            // pressing ends the loop with false. For example, a first button pressed by a
            // non-owner followed by an unpressed second button gives false. An empty button list
            // leaves key true.
            if (b.isPressed)
            {
                foreach (var t in owners)
                {
                    if (t == b.PressingPeople.transform)
                    {
                        key = false;

                        break;
                    }
                }

                if (key)
                {
                    continue;
                }

                break;
            }
            else
            {
                key = false;
                break;
            }
        }

        return key;
    }
}
