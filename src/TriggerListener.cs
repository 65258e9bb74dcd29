/*
 * Forwards each 2D trigger enter to the OnTriggerEnter UnityEvent with the entering collider;
 * subclasses can override the handler.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerListener : MonoBehaviour
{
    public delegate void TriggerDelegate(Collider2D collider);

    public UnityEvent<Collider2D> OnTriggerEnter;
    protected virtual void OnTriggerEnter2D(Collider2D collider)
    {
        OnTriggerEnter?.Invoke(collider);
    }
}
