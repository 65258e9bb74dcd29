/*
 * Matches a bound object's box collider to this object's own. Change tweens the target's size and
 * center over timeTransition seconds with DOTween. SyncCollider runs from the Inspector context
 * menu: it moves and scales this object onto the target, then copies the target's box into its own
 * collider. Both methods read the BoxCollider that RequireComponent keeps on this object.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BoxColliderChanger : MonoBehaviour
{
    [SerializeField]
    float timeTransition = 2f;
    [SerializeField]
    GameObject bindingTarget;

    public void Change()
    {
        BoxCollider remote = GetComponent<BoxCollider>();
        BoxCollider targetCollider = bindingTarget.GetComponent<BoxCollider>();

        // This collider's center goes from local to world space and then into the target's local
        // space, so the target's box ends up centered where this one sits; size is copied without
        // conversion.
        Vector3 center = targetCollider.transform.InverseTransformPoint(transform.TransformPoint(remote.center));

        DOTween.To(
            () => targetCollider.size,
            (value) => targetCollider.size = value,
            remote.size, timeTransition);

        DOTween.To(
            () => targetCollider.center,
            (value) => targetCollider.center = value,
            center, timeTransition);
    }

    [ContextMenu("SyncBindingData")]
    public void SyncCollider()
    {
        if (bindingTarget!=null)
        {
            transform.position = bindingTarget.transform.position;

            transform.localScale = bindingTarget.transform.lossyScale;

            BoxCollider remote = GetComponent<BoxCollider>();
            BoxCollider targetCollider = bindingTarget.GetComponent<BoxCollider>();

            remote.size = targetCollider.size;

            // The world offset between the two positions is added to the target's local center to
            // give this collider's center.
            Vector3 center = targetCollider.transform.position - transform.position;
            remote.center = center + targetCollider.center;
        }
    }
}
