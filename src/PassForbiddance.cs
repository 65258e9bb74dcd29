/*
 * A trigger barrier for LFCharacters. Anyone not in allowedPassers who enters while not Acting is
 * stopped once grounded and shown tipThought for tipTime seconds. The character is then tweened to
 * goBackOffset units from the barrier on the forceBackDir side, and stays Acting until that walk
 * ends. An allowed passer that leaves the trigger on the side opposite forceBackDir raises
 * onPassed.
 */
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PassForbiddance : MonoBehaviour
{
    enum Direction
    {
        Left,Right
    }
    [SerializeField]
    Direction forceBackDir;
    [SerializeField]
    float goBackOffset = 5f;
    [SerializeField]
    float tipTime = 2f;
    [SerializeField]
    float walkBackTime = 2f;
    [SerializeField]
    LFThought tipThought;
    [SerializeField]
    LFCharacter[] allowedPassers;

    public UnityEvent onPassed;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        LFCharacter lFCharacter = collision.GetComponent<LFCharacter>();
        // Characters already Acting, for example ones being walked back, are ignored, so no second
        // push-back starts while the tween carries them through.
        if (lFCharacter != null && !lFCharacter.Acting)
        {
            bool allow = false;
            for (int i = 0; i < allowedPassers.Length; i++)
            {
                if (allowedPassers[i] == lFCharacter)
                {
                    allow = true;
                    break;
                }
            }
            if (!allow)
                StartCoroutine("CheckWalkBack",lFCharacter);
        }
        
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        LFCharacter lFCharacter = collision.GetComponent<LFCharacter>();
        if (lFCharacter != null)
        {
            bool allow = false;
            for (int i = 0; i < allowedPassers.Length; i++)
            {
                if (allowedPassers[i] == lFCharacter)
                {
                    allow = true;
                    break;
                }
            }
            if (allow)
            {
                // With Left, the far side is the right: an allowed passer whose x exceeds the
                // barrier's on exit has gone through.
                if (forceBackDir == Direction.Left && lFCharacter.transform.position.x > transform.position.x
                    || forceBackDir == Direction.Right && lFCharacter.transform.position.x < transform.position.x)
                { 
                    onPassed?.Invoke();
                }
            }
        }
    }

    IEnumerator CheckWalkBack(LFCharacter character)
    {
        // Waits one frame, then waits until the controller reports grounded.
        yield return null;
        var ctrller = character.GetComponent<LFController>();
        while (!ctrller.State.IsGrounded)
            yield return null;
        // Acting stays true until the walk-back tween completes.
        character.Acting = true;

        // Crossfades layer 1 and the base layer to Idle over 0.2 and removes horizontal force.
        character._animator.CrossFade("Idle", 0.2f, 1);
        character._animator.CrossFade("Idle", 0.2f);
        ctrller.SetHorizontalForce(0);

        float time = 0;
        tipThought.Show(character, character.GetComponent<LFCharacterThink>().GetThoughtHolderPos());
        // The tip stays up for tipTime seconds of scaled time.
        while (time<tipTime)
        {
            yield return null;
            time += Time.deltaTime;
        }
        tipThought.Hide();
        character._animator.CrossFade("Walk", 0.2f);

        float pos = transform.position.x + goBackOffset * (forceBackDir == Direction.Left ? -1 : 1);
        // Scaled so a full goBackOffset takes walkBackTime: with the barrier at x 10, offset 5 and
        // Left, the target is 5; from x 9 this takes |5 − 9| / 5 × 2 = 1.6 s.
        character.transform.DOMoveX(pos, Mathf.Abs(pos - character.transform.position.x) / goBackOffset * walkBackTime)
            .SetEase(Ease.Linear).onComplete += () => { 
                character.Acting = false; 
            };
    }

    /// <summary>
    /// Draws both possible go-back targets, whichever direction is set.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(transform.position, transform.position + 
            goBackOffset * Vector3.left);
        Gizmos.DrawLine(transform.position, transform.position +
            goBackOffset * Vector3.right);
    }
}
