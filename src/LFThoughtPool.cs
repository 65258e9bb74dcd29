/*
 * Recycles response thoughts through a queue on the instance that ran Awake last. PopGoRspThought
 * dequeues one, or instantiates the prefab under LFRspThoughts, and activates it. Push deactivates
 * any thought but queues only response thoughts, skipping one already queued so the same object is
 * not handed out twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LFThoughtPool : MonoBehaviour
{
    protected Queue<LFResponseThought> rspThoughtPool = new Queue<LFResponseThought>();
    [SerializeField] protected GameObject rspThoughtPrefab;
    protected Transform transRspPoolRoot;

    static LFThoughtPool Instance;

    protected virtual void Awake()
    {
        Instance = this;
        transRspPoolRoot = transform.Find("LFRspThoughts");
    }

    public static LFResponseThought PopGoRspThought()
    {
        LFResponseThought pop;
        if (Instance.rspThoughtPool.Count == 0)
            pop = Instantiate(Instance.rspThoughtPrefab, Instance.transRspPoolRoot).GetComponent<LFResponseThought>();
        else
            pop = Instance.rspThoughtPool.Dequeue();
        pop.gameObject.SetActive(true);
        return pop;
    }

    public static void Push(LFDraggableThought thought)
    {
        thought.gameObject.SetActive(false);
        if (thought is LFResponseThought)
        {
            LFResponseThought rsp = thought as LFResponseThought;
            if (!Instance.rspThoughtPool.Contains(rsp))
                Instance.rspThoughtPool.Enqueue(rsp);
        }
    }
}
