/*
 * Sends gameplay events through MMEventManager, reusing one static struct whose type and
 * parameters are overwritten on every Trigger call.
 */
using UnityEngine;
using MoreMountains.Tools;

public struct LFGameplayEvent
{
    public LFGameplayEventTypes eventType;
    public object[] Params;

    private static LFGameplayEvent e;
    public static void Trigger(LFGameplayEventTypes type, params object[] objs)
    {
        e.eventType = type;
        e.Params = objs;
        MMEventManager.TriggerEvent(e);
    }
}
