/*
 * A thought bubble that the player drags onto a character to hand the thought over. On mobile,
 * Update polls touches; on desktop, Unity's mouse callbacks are used; both paths lead into
 * OnClick, OnDrag and OnTouchEnd. State drives the border colour and pulse tween, and the trigger
 * and collision callbacks keep contactObjects up to date, which switches between DragOverNothing
 * and DragOverTarget. A release over a target passes the thought to the first contacted
 * character's LFCharacterThink, and any other release snaps it back to originPos. Awake must run
 * before State changes, because the setter uses renderBorder, tweenBorder and staticProperty.
 */
using UnityEngine;
using DG.Tweening;
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;

[RequireComponent(typeof(LFDraggableThoughtStaticProperty))]
public abstract class LFDraggableThought : LFThought
{
    /// <summary>
    /// Set in Awake; its enabled flag serves as the drag switch, and its size and offset define
    /// both the touch hit box and the shape of the drag BoxCasts.
    /// </summary>
    public BoxCollider2D Collider { get; protected set; }
    public bool CanDrag
    {
        get { return Collider.enabled; }
        set
        {
            Collider.enabled = value;
            // Turning dragging off also forces ReadOnly so the border drops back to its default
            // colour; turning it on again leaves ReadOnly for WaitToDrag.
            if (!value) State = TState.ReadOnly;
            else if (State == TState.ReadOnly) State = TState.WaitToDrag;
        }
    }

    /// <summary>
    /// ReadOnly has the default border; WaitToDrag pulses the highlight colour; DragOverNothing
    /// shows the selected colour; DragOverTarget pulses the highlight; Blocked pulses the forbidden
    /// colour and refuses drags.
    /// </summary>
    public enum TState { ReadOnly, WaitToDrag, DragOverNothing, DragOverTarget, Blocked }
    protected LFDraggableThoughtStaticProperty staticProperty;
    [HideInInspector] public UnityEngine.Events.UnityEvent<LFDraggableThought> OnDragStart;
    [HideInInspector] public UnityEngine.Events.UnityEvent<LFDraggableThought> OnSendOut;
    [HideInInspector] public UnityEngine.Events.UnityEvent<LFDraggableThought> OnDragCancel;

    /// <summary>
    /// Characters currently overlapping the thought, in the order they entered; the entry at index
    /// 0 receives the thought on release.
    /// </summary>
    protected List<LFCharacter> contactObjects = new List<LFCharacter>();

    protected SpriteRenderer renderBorder;
    protected SpriteRenderer renderBubble;
    protected DOTweenAnimation tweenShow;
    protected DOTweenAnimation tweenBorder;

    /// <summary>
    /// Holds, per axis, the sign of the direction in which the last drag step hit a blocker, or 0
    /// when that axis moved freely; it is reset on entering WaitToDrag.
    /// </summary>
    protected Vector2 reachDir;
    protected TState _state;
    public TState State
    {
        get { return _state; }
        protected set
        {
            // The setter reacts only to real changes, and it stops the border tween before picking
            // the new colour so that pulses never stack.
            if (_state != value)
            {
                _state = value;
                tweenBorder.DOKill();
                switch (value)
                {
                    case TState.ReadOnly:
                        renderBorder.color = defaultColor;
                        break;

                    case TState.WaitToDrag:
                        reachDir = Vector2.zero;
                        renderBorder.color = staticProperty.colHighlight;
                        // Dividing a Color by 2 halves all four channels, so the default green
                        // (0,1,0,1) pulses toward (0,0.5,0,0.5), alpha included.
                        tweenBorder.endValueColor = staticProperty.colHighlight / 2;
                        tweenBorder.CreateTween();
                        tweenBorder.DOPlay();
                        break;

                    case TState.DragOverNothing:
                        renderBorder.color = staticProperty.colSelected;
                        break;

                    case TState.DragOverTarget:
                        renderBorder.color = staticProperty.colHighlight;
                        // endValueColor is not set here, so the pulse reuses the value left by the
                        // last WaitToDrag or Blocked state.
                        tweenBorder.CreateTween();
                        tweenBorder.DOPlay();
                        break;

                    case TState.Blocked:
                        renderBorder.color = staticProperty.colForbidden;
                        tweenBorder.endValueColor = staticProperty.colForbidden / 2;
                        tweenBorder.CreateTween();
                        tweenBorder.DOPlay();
                        break;

                    default:
                        break;
                }
            }
        }
    }


    protected Vector3 lastTouchPos;

    /// <summary>
    /// A fingerId of -1 means no touch is being tracked.
    /// </summary>
    protected Touch m_touch = new Touch() { fingerId = -1 };


    protected Vector3 originBubbleScale;
    protected Color defaultColor;
    protected Tween tweenFadeBubble;
    protected Tween tweenScaleBubble;

    protected virtual void Awake()
    {
        Collider = GetComponent<BoxCollider2D>();
        renderBorder = transform.Find("Content/Border").GetComponent<SpriteRenderer>();

        tweenShow = GetComponent<DOTweenAnimation>();
        tweenBorder = renderBorder.GetComponent<DOTweenAnimation>();

        defaultColor = renderBorder.color;
        staticProperty = GetComponent<LFDraggableThoughtStaticProperty>();
    }

    protected virtual void Update()
    {
        // With no tracked touch, each touch that began this frame is tested against the collider's
        // box in world space.
        if(m_touch.fingerId == -1)
        {
            if(Input.touchCount > 0)
            {
                // Corners are built in local space from offset and size, then transformed; for
                // example, offset (0,1) and size (2,2) give local corners (-1,0) and (1,2).
                float _top = Collider.offset.y + Collider.size.y / 2;
                float _bottom = Collider.offset.y - Collider.size.y / 2;
                float _left = Collider.offset.x - Collider.size.x / 2;
                float _right = Collider.offset.x + Collider.size.x / 2;

                Vector2 rt = new Vector2(_right, _top);
                Vector2 lb = new Vector2(_left, _bottom);
                rt = transform.TransformPoint(rt);
                lb = transform.TransformPoint(lb);

                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        lastTouchPos = Camera.main.ScreenToWorldPoint(touch.position);
                        lastTouchPos.z = originPos.z;

                        if (lastTouchPos.x >= lb.x && lastTouchPos.x <= rt.x && lastTouchPos.y >= lb.y && lastTouchPos.y <= rt.y)
                        {
                            // The first touch that begins inside the box is adopted, and break
                            // ignores any other touches from the same frame.
                            m_touch = touch;
                            OnClick();
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // The tracked copy is refreshed by fingerId; if that finger is missing this frame, the
            // previous copy and its phase stay in place.
            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == m_touch.fingerId)
                {
                    m_touch = touch;
                    break;
                }
            }

            if (m_touch.phase == TouchPhase.Moved)
            {
                OnDrag();
            }
            else if (m_touch.phase == TouchPhase.Ended || m_touch.phase == TouchPhase.Canceled)
            {
                // The tracked touch is cleared before OnTouchEnd so that the next frame searches
                // again, even if OnTouchEnd returns early.
                m_touch = new Touch() { fingerId = -1 };
                OnTouchEnd();
            }
        }
    }

    protected virtual void OnClick()
    {
        if (State == TState.Blocked || State == TState.ReadOnly) return;

        // Desktop drags start from the mouse position, because only the touch path in Update sets
        // lastTouchPos.
        if (!Application.isMobilePlatform)
        {
            lastTouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            lastTouchPos.z = originPos.z;
            Cursor.visible = false;
        }

        // A thought that already overlaps a character starts the drag directly in DragOverTarget.
        if (contactObjects.Count == 0)
            State = TState.DragOverNothing;
        else
            State = TState.DragOverTarget;

        LFGameplayEvent.Trigger(LFGameplayEventTypes.ThoughtDragStart);
        OnDragStart?.Invoke(this);
    }

    /// <summary>
    /// The thought moves one axis at a time, each with a BoxCast against dragBlockedMask over that
    /// axis's distance; x goes first, so the y cast starts from the updated x position.
    /// </summary>
    protected virtual void OnDrag()
    {
        if (State == TState.DragOverNothing || State == TState.DragOverTarget)
        {
            Vector3 curPos;
            if (Application.isMobilePlatform)
                curPos = Camera.main.ScreenToWorldPoint(m_touch.position);
            else
                curPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            curPos.z = 0;
            if (lastTouchPos == curPos) return;


            Vector3 dragOffset = curPos - lastTouchPos;
            // A zero offset counts as positive here, but that axis is then skipped by the != 0
            // checks.
            int xDir = dragOffset.x >= 0 ? 1 : -1;
            int yDir = dragOffset.y >= 0 ? 1 : -1;

            Vector3 pos = transform.position;
            RaycastHit2D raycast;
            if (dragOffset.x != 0)
            {
                raycast = Physics2D.BoxCast((Vector2)transform.position + (Vector2)transContent.localPosition, Collider.size, 0, xDir * Vector2.right, xDir * dragOffset.x, staticProperty.dragBlockedMask);
                if (raycast)
                {
                    reachDir.x = xDir;
                    // The box edge is placed 0.01 short of the hit point; for example, xDir 1, a
                    // hit at x 10, size.x 2 and offset.x 0 give pos.x = 10 - 1 - 0 - 0.01 = 8.99.
                    pos.x = raycast.point.x - xDir * Collider.size.x / 2 - Collider.offset.x - xDir * 0.01f;
                }
                else
                {
                    reachDir.x = 0;
                    pos.x = transform.position.x + dragOffset.x;
                }
                // The position is written before the y cast so that the second cast starts where
                // the first one left the thought.
                transform.position = pos;
            }
            if (dragOffset.y != 0)
            {
                raycast = Physics2D.BoxCast((Vector2)transform.position + (Vector2)transContent.localPosition, Collider.size, 0, yDir * Vector2.up, yDir * dragOffset.y, staticProperty.dragBlockedMask);
                if (raycast)
                {
                    reachDir.y = yDir;
                    pos.y = raycast.point.y - yDir * Collider.size.y / 2 - Collider.offset.y - yDir * 0.01f;
                }
                else
                {
                    reachDir.y = 0;
                    pos.y = transform.position.y + dragOffset.y;
                }
                transform.position = pos;
            }

            // The next offset is measured from the pointer, not from the clipped position, so a
            // blocked thought stays put until the pointer moves the other way.
            lastTouchPos = curPos;
        }
    }

    /// <summary>
    /// The mouse callbacks are limited to non-mobile platforms, so on mobile only the touch path in
    /// Update drives dragging.
    /// </summary>
    protected virtual void OnMouseDown()
    {
        if (!Application.isMobilePlatform)
            OnClick();
    }

    protected virtual void OnMouseDrag()
    {
        if (!Application.isMobilePlatform)
            OnDrag();
    }

    protected virtual void OnMouseUp()
    {
        if (!Application.isMobilePlatform)
            OnTouchEnd();
    }

    /// <summary>
    /// After OnMouseUp this call finds no drag state and returns at once, so a release is handled
    /// only once.
    /// </summary>
    protected virtual void OnMouseUpAsButton()
    {
        if (!Application.isMobilePlatform)
            OnTouchEnd();
    }

    protected virtual void OnTouchEnd()
    {
        if (State != TState.DragOverNothing && State != TState.DragOverTarget) return;

        if (State == TState.DragOverTarget)
        {
            // Read-only until it is shown again, so a second release finds no drag to end.
            State = TState.ReadOnly;
            // The receiver is the first contact; OnObjectHit added it only if it had an enabled
            // LFCharacterThink when it entered.
            contactObjects[0].GetComponent<LFCharacterThink>().HandleMessage(this);
            OnSendOut?.Invoke(this);
        }
        else
        {
            State = TState.WaitToDrag;
            // A cancelled drag snaps back to originPos without animation.
            transform.position = originPos;
            OnDragCancel?.Invoke(this);
        }

        if (!Application.isMobilePlatform)
            Cursor.visible = true;

        // ThoughtDragEnd is raised for both a send and a cancel.
        LFGameplayEvent.Trigger(LFGameplayEventTypes.ThoughtDragEnd);
    }


    protected virtual void OnCollisionEnter2D(Collision2D collision) { OnObjectHit(collision.gameObject); }
    protected virtual void OnTriggerEnter2D(Collider2D collision) { OnObjectHit(collision.gameObject); }
    protected virtual void OnCollisionExit2D(Collision2D collision) { OnObjectExit(collision.gameObject); }
    protected virtual void OnTriggerExit2D(Collider2D collision) { OnObjectExit(collision.gameObject); }

    /// <summary>
    /// Only objects on the "Enemies" layer that are not the sender and that carry LFCharacter plus
    /// an enabled LFCharacterThink count as contacts; the state is promoted only when the first
    /// contact arrives during a drag.
    /// </summary>
    protected virtual void OnObjectHit(GameObject go)
    {
        if (go != Sender.gameObject && go.layer == LayerMask.NameToLayer("Enemies"))
        {
            LFCharacter character = go.GetComponent<LFCharacter>();
            LFCharacterThink characterThink = go.GetComponent<LFCharacterThink>();

            if (character != null && characterThink != null && characterThink.enabled)
            {
                contactObjects.Add(character);
                if (State == TState.DragOverNothing && contactObjects.Count == 1) State = TState.DragOverTarget;
            }
        }
    }

    /// <summary>
    /// The exit path does not check LFCharacterThink; it removes one entry and drops back to
    /// DragOverNothing once no contacts remain.
    /// </summary>
    protected virtual void OnObjectExit(GameObject go)
    {
        if (go != Sender.gameObject && go.layer == LayerMask.NameToLayer("Enemies"))
        {
            LFCharacter character = go.GetComponent<LFCharacter>();
            if (character != null)
            {
                if (contactObjects.Contains(character)) contactObjects.Remove(character);
                if (State == TState.DragOverTarget && contactObjects.Count == 0) State = TState.DragOverNothing;
            }
        }
    }

    public virtual void Show(LFCharacter sender, Vector3 showPos, bool canDrag)
    {
        base.Show(sender, showPos);

        Collider.enabled = canDrag;
        // With canDrag false, the setter forces ReadOnly; with true, it moves ReadOnly to
        // WaitToDrag, and the overlap test below may still change that to Blocked.
        CanDrag = canDrag;

        tweenShow.DOKill();
        tweenShow.CreateTween();
        // Vector3.forward is (0,0,1), so x and y start at zero before tweenShow plays.
        transform.localScale = Vector3.forward;
        tweenShow.DOPlay();

        if (canDrag)
        {
            // A cast with a zero direction and zero distance only tests for overlap at the content
            // position; if the thought spawns inside a blocker it becomes Blocked, which OnClick
            // refuses.
            if(Physics2D.BoxCast((Vector2)transform.position + (Vector2)transContent.localPosition, Collider.size, 0, Vector2.zero, 0, staticProperty.dragBlockedMask))
                State = TState.Blocked;
            else
                State = TState.WaitToDrag;
        }
    }

    public override void Show()
    {
        // Re-shows the thought at its current sender and originPos, with dragging on.
        Show(Sender, originPos, true);
    }

    public override void Show(LFCharacter sender, Vector3 showPos)
    {
        Show(sender, showPos, true);
    }

    public override void Hide()
    {
        base.Hide();
        // Clearing the contacts stops stale characters from making a re-shown thought start in
        // DragOverTarget.
        contactObjects.Clear();
    }


    protected virtual void ClearBubbleTween()
    {
        // Kill(false) stops the tweens where they are instead of jumping to their end values.
        if (tweenFadeBubble != null) { tweenFadeBubble.Kill(false); tweenFadeBubble = null; }
        if (tweenScaleBubble != null) { tweenScaleBubble.Kill(false); tweenScaleBubble = null; }
    }

    /// <summary>
    /// Alpha and scale are reset to zero, then tweened over 0.2 seconds to full opacity and
    /// originBubbleScale.
    /// </summary>
    protected virtual void ShowBubble()
    {
        ClearBubbleTween();
        Color finalColor = renderBubble.color;
        finalColor.a = 0;
        renderBubble.color = finalColor;
        renderBubble.transform.localScale = Vector3.zero;
        tweenFadeBubble= renderBubble.DOFade(1f, 0.2f);
        tweenScaleBubble = renderBubble.transform.DOScale(originBubbleScale, 0.2f);
    }

    protected virtual void HideBubble()
    {
        ClearBubbleTween();
        tweenFadeBubble = renderBubble.DOFade(0f, 0.2f);
        tweenScaleBubble = renderBubble.transform.DOScale(0, 0.2f);
    }

    /// <summary>
    /// After a delay of timeResponseStay, the thought rises by scaleUpOffset while shrinking; then
    /// it jumps above the receiver's thought holder at full scale and drops to the receiver's body
    /// height while shrinking; only then is it handled. Each phase takes half of
    /// timeSendBackDuration, so the defaults give 3 + 0.5 + 0.5 = 4 seconds.
    /// </summary>
    public virtual void DoAutoSendAnim(LFCharacter receiver)
    {
        transform.DOKill();
        transform.DOMoveY(originPos.y + staticProperty.scaleUpOffset, staticProperty.timeSendBackDuration / 2).SetEase(Ease.OutBack).SetDelay(staticProperty.timeResponseStay);
        transform.DOScale(Vector3.one * 0.001f, staticProperty.timeSendBackDuration / 2).SetEase(Ease.OutBack).SetDelay(staticProperty.timeResponseStay).OnComplete(() =>
        {
            LFCharacterThink thinker = receiver.GetComponent<LFCharacterThink>();
            transform.position = thinker.GetThoughtHolderPos() + staticProperty.scaleUpOffset * Vector3.up;
            transform.localScale = Vector3.one;
            transform.DOMoveY(thinker.GetBodyPos().y, staticProperty.timeSendBackDuration / 2).SetEase(Ease.InBack);
            transform.DOScale(Vector3.one * 0.001f, staticProperty.timeSendBackDuration / 2).SetEase(Ease.InBack).OnComplete(()=> 
            {
                thinker.HandleMessage(this);
                OnSendOut?.Invoke(this);
            });
        });
    }

    public virtual void ClearAllListeners()
    {
        OnDragStart.RemoveAllListeners();
        OnDragCancel.RemoveAllListeners();
        OnSendOut.RemoveAllListeners();
    }

    /// <summary>
    /// Killing the transform tweens here keeps DoAutoSendAnim's completion callbacks from running
    /// after destruction.
    /// </summary>
    protected virtual void OnDestroy()
    {
        transform.DOKill();
    }
}
