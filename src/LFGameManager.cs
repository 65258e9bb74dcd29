/*
 * Extends the Corgi GameManager so that only the instance left as the singleton by base.Awake
 * spawns gaPrefab and initializes GameAnalytics.
 */
using GameAnalyticsSDK;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class LFGameManager : GameManager, MMEventListener<MMGameEvent>,
    MMEventListener<CorgiEngineEvent>, MMEventListener<CorgiEnginePointsEvent>
{
    [SerializeField]
    protected GameObject gaPrefab;
    protected GameObject ga;

    protected override void Awake()
    {
        base.Awake();
        if (this == _instance)
        {
            ga = Instantiate(gaPrefab);
            GameAnalytics.Initialize();
        }

    }
}
