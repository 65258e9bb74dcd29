/*
 * Shared tuning for a draggable thought: the blocker mask for drag casts, the border colours for
 * each state, and the timings of the automatic send animation.
 */
using DG.Tweening;
using UnityEngine;

public class LFDraggableThoughtStaticProperty : MonoBehaviour
{
    public LayerMask dragBlockedMask;
    public Color colForbidden = Color.red;
    public Color colSelected = Color.yellow;
    public Color colHighlight = Color.green;
    public float scaleUpOffset = 1;
    public float timeResponseStay = 3f;
    public float timeSendBackDuration = 1f;
}
