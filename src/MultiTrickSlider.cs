/*
 * Slides the child "Brick" along local X to activePosX while at least one of several switches is
 * pressed, and back to its start when none is. pressCount tracks how many switches are pressed,
 * and a tween starts only on the 0→1 and 1→0 transitions.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class MultiTrickSlider : MonoBehaviour
{
    [SerializeField]
    private ButtonSwitch[] switchTrigger;

    Transform targetTrans;

    [SerializeField]
    float activePosX;
    float originPosX;

    [SerializeField]
    private float duration = .33f;

    private Tween animTween;


    private void Awake()
    {
        targetTrans = transform.Find("Brick");
        originPosX = targetTrans.localPosition.x;
    }

    private void Start()
    {
        foreach (var item in switchTrigger)
        {
            item.OnPressDown += OnButtonPress;
            item.OnPressRelease += OnButtonRelease;
        }
    }

    int pressCount = 0;
    private void OnButtonPress()
    {
        pressCount++;
        if (pressCount == 1)
        {
            float posX = targetTrans.localPosition.x;
            animTween?.Kill();
            // Duration scales with the remaining distance: with origin 0, active 4 and the brick
            // at 1, |3 / 4| × 0.33 = 0.2475 s.
            animTween = targetTrans.DOLocalMoveX(activePosX, Mathf.Abs((activePosX - posX) / (activePosX - originPosX)) * duration)
                .SetEase(Ease.Linear);
        }
    }

    private void OnButtonRelease()
    {
        pressCount--;
        if (pressCount == 0)
        {
            float posX = targetTrans.localPosition.x;
            animTween?.Kill();
            animTween = targetTrans.DOLocalMoveX(originPosX, Mathf.Abs((originPosX - posX) / (activePosX - originPosX)) * duration)
                .SetEase(Ease.Linear);
        }
    }
}
