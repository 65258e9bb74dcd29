/*
 * Moves the child "Brick" along local X to ActivePosX when the bound switch is pressed, and back
 * to its start when it is released. BindingSwitch moves the event subscriptions from one switch to
 * another. Awake subscribes to a switch set in the Inspector, and OnDestroy unsubscribes through
 * the property.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class TrickSlider : MonoBehaviour
{
    [SerializeField]
    private ButtonSwitch switchTrigger;

    Transform targetTrans;

    public float ActivePosX;
    float originPosX;

    [SerializeField]
    private float duration = .33f;

    private Tween animTween;

    public ButtonSwitch BindingSwitch
    {
        get => switchTrigger;
        set
        {
            // Assigning the switch already bound does nothing, so the setter never adds handlers
            // twice.
            if (switchTrigger != value)
            {
                if (switchTrigger != null)
                {
                    switchTrigger.OnPressDown -= OnActivated;
                    switchTrigger.OnPressRelease -= OnInactivated;
                }
                switchTrigger = value;
                if (switchTrigger != null)
                {
                    switchTrigger.OnPressDown += OnActivated;
                    switchTrigger.OnPressRelease += OnInactivated;
                }
            }
        }
    }

    private void Awake()
    {
        targetTrans = transform.Find("Brick");
        // Rest position, saved before any movement.
        originPosX = targetTrans.localPosition.x;

        if (switchTrigger!=null)
        {
            switchTrigger.OnPressDown += OnActivated;
            switchTrigger.OnPressRelease += OnInactivated;
        }
    }

    public void OnActivated()
    {
        float posX = targetTrans.localPosition.x;
        animTween?.Kill();
        // Duration is the remaining fraction of the path: with origin 0, active 2 and the brick at
        // 0.5, 1.5 / 2 × 0.33 = 0.2475 s.
        animTween = targetTrans.DOLocalMoveX(ActivePosX, Mathf.Abs((ActivePosX - posX) / (ActivePosX - originPosX)) * duration)
            .SetEase(Ease.Linear);
    }

    public void OnInactivated()
    {
        float posX = targetTrans.localPosition.x;
        animTween?.Kill();
        animTween = targetTrans.DOLocalMoveX(originPosX, Mathf.Abs((originPosX - posX) / (ActivePosX - originPosX)) * duration)
            .SetEase(Ease.Linear);
    }

    private void OnDestroy()
    {
        targetTrans.DOKill();
        // Setting null through the property removes this object's handlers from the switch's
        // events.
        BindingSwitch = null;
    }
}
