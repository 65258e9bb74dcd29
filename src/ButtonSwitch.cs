/*
 * A floor button that player-layer characters press by crouching or crawling on it while grounded.
 * Trigger enter and exit fill and empty two parallel lists with each player collider's Character
 * and CorgiController. The first arrival starts a per-frame coroutine that checks those lists and
 * sets isPressed; the last to leave stops it and releases the button. The isPressed setter tweens
 * targetTransform's Y scale between its starting value and pressedScaleY, and raises OnPressDown,
 * OnPressRelease and, once the press tween finishes, onPressConfirm.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ButtonSwitch : MonoBehaviour
{
    [SerializeField]
    private float pressedScaleY = 0.33f;
    [SerializeField]
    private float pressAnimTime = .618f;

    /// <summary>
    /// Y scale read in Start; the released height that release tweens return to.
    /// </summary>
    private float originScaleY;
    [SerializeField]
    private Transform targetTransform;

    /// <summary>
    /// Both lists are added to and removed from together, so index i in each refers to the same
    /// collider; the coroutine depends on that pairing.
    /// </summary>
    List<Character> standingPersons = new List<Character>();
    List<CorgiController> standingCtrllers = new List<CorgiController>();
    public Character PressingPeople { get; protected set; }

    private Tween animTween;
    [SerializeField]
    bool _isPressed;
    /// <summary>
    /// DOTween动画控制 Scale Y
    /// </summary>
    public bool isPressed
    {
        get { return _isPressed; }
        protected set
        {
            if (_isPressed != value)
            {
                _isPressed = value;
                if (value)
                {
                    animTween?.Kill();
                    // Duration scales with the distance still to travel, so a press that
                    // interrupts a release takes only its share of pressAnimTime. With origin 1,
                    // pressed 0.33 and current 0.665: (0.665 − 0.33) / 0.67 = 0.5, giving 0.309 s
                    // at the default 0.618.
                    animTween = targetTransform.DOScaleY(pressedScaleY, (targetTransform.localScale.y - pressedScaleY) / (originScaleY - pressedScaleY) * pressAnimTime)
                        .SetEase(Ease.Linear);
                    // onPressConfirm fires only if the press tween completes; a release first
                    // kills this tween.
                    animTween.onComplete += () => { onPressConfirm?.Invoke(); };
                    OnPressDown?.Invoke();
                }
                else
                {
                    animTween?.Kill();
                    animTween = targetTransform.DOScaleY(originScaleY, (originScaleY - targetTransform.localScale.y) / (originScaleY - pressedScaleY) * pressAnimTime)
                        .SetEase(Ease.Linear);
                    OnPressRelease?.Invoke();
                }
            }
        }
    }

    public event UnityAction OnPressDown;
    public event UnityAction OnPressRelease;
    public event UnityAction onPressConfirm;

    private void Start()
    {
        originScaleY = targetTransform.localScale.y;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            standingPersons.Add(collision.GetComponent<Character>());
            standingCtrllers.Add(collision.GetComponent<CorgiController>());
            // Only the first arrival starts the loop; later arrivals are picked up by the loop
            // already running.
            if (standingPersons.Count == 1)
            {
                // Stopping by name before starting keeps a single copy of the loop running.
                StopCoroutine(nameof(CheckIfSomebodyPressing));
                StartCoroutine(nameof(CheckIfSomebodyPressing));
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            standingPersons.Remove(collision.GetComponent<Character>());
            standingCtrllers.Remove(collision.GetComponent<CorgiController>());
            if (standingPersons.Count == 0)
            {
                // With nobody left on the trigger the loop stops and the button is released.
                StopCoroutine(nameof(CheckIfSomebodyPressing));
                isPressed = false;
                PressingPeople = null;
            }
        }
    }

    /// <summary>
    /// Each frame, the first grounded person who is crouching or crawling becomes PressingPeople
    /// and the button is pressed; if none qualifies, it is released and PressingPeople is cleared.
    /// Writing the same isPressed value again does nothing, because the setter acts only on change.
    /// </summary>
    IEnumerator CheckIfSomebodyPressing()
    {
        while (true)
        {
            bool somebodyPressing = false;

            for (int i = 0; i < standingPersons.Count; i++)
            {
                if (standingCtrllers[i].State.IsGrounded &&
                    (standingPersons[i].MovementState.CurrentState == CharacterStates.MovementStates.Crouching
                    || standingPersons[i].MovementState.CurrentState == CharacterStates.MovementStates.Crawling))
                {
                    PressingPeople = standingPersons[i];
                    somebodyPressing = true;
                    break;
                }
            }

            isPressed = somebodyPressing;
            if (!isPressed)
                PressingPeople = null;

            yield return null;
        }
    }

    private void OnDestroy()
    {
        // Kills any tween still running on the target transform.
        targetTransform.DOKill();
    }
}
