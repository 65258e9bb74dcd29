/*
 * Reports level progress to GameAnalytics under the active scene's name. A start event is sent
 * when the component starts, and a complete or fail event with the elapsed seconds is sent when
 * the matching gameplay event arrives.
 */
using GameAnalyticsSDK;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameAnalyticsLevelEvent : MonoBehaviour,MMEventListener<LFGameplayEvent>
{
    /// <summary>
    /// Holds Time.time from Start, and elapsed level time is measured from it.
    /// </summary>
    private float _timeStartLevel;
    
    private void OnEnable()
    {
        this.MMEventStartListening<LFGameplayEvent>();
    }
    
    private void OnDisable()
    {
        this.MMEventStopListening<LFGameplayEvent>();
    }

    private void Start()
    {
        _timeStartLevel = Time.time;
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start,"Level",SceneManager.GetActiveScene().name);
    }

    public void OnMMEvent(LFGameplayEvent e)
    {
        switch (e.eventType)
        {
            case LFGameplayEventTypes.LevelComplete:
                // Elapsed time is cut down to whole seconds and sent as text. For example,
                // starting at 12.3 and finishing at 57.9 gives 45.6, which is sent as "45".
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete,"Level",SceneManager.GetActiveScene().name,((int)(Time.time-_timeStartLevel)).ToString());
                break;
            case LFGameplayEventTypes.LevelFailed:
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail,"Level",SceneManager.GetActiveScene().name,((int)(Time.time-_timeStartLevel)).ToString());
                break;
        }
    }
}
