/*
 * Scene-spanning singleton that tracks the current level and total play time in PlayerPrefs and
 * moves between scenes. Every scene change pauses the GameManager without a menu, runs the
 * UIManager fade, loads inside the fade callback and unpauses. Levels are build indices 1 to the
 * last one; going past the last loads "TitleScene". Play time is added in OnGameStop when the app
 * pauses or quits, and Escape quits.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CeLevelManager : MMSingleton<CeLevelManager>
{
    private const string Str_Prefs_PlayingLevel = "playingLevel";
    private int _playingLevel = 1;
    public int PlayingLevel
    {
        get => _playingLevel;
        set
        {
            // Clamped to 1..sceneCount−1; with 5 scenes in the build, levels are 1 to 4. Every
            // write is saved to PlayerPrefs.
            _playingLevel = Mathf.Clamp(value, 1, SceneManager.sceneCountInBuildSettings - 1);
            PlayerPrefs.SetInt(Str_Prefs_PlayingLevel, _playingLevel);
        }
    }
    public int MaxLevel { get; private set; }

    private const string Str_Prefs_PlayedTime = "playedTime";
    static float lastPauseTime;
    float _timePlayed;
    private float TimePlayed
    {
        get => _timePlayed;
        set
        {
            _timePlayed = value;
            // Saved as whole seconds, so the fraction is lost when Awake reloads it.
            PlayerPrefs.SetInt(Str_Prefs_PlayedTime, (int)value);
        }
    }


    protected override void Awake()
    {
        base.Awake();
        name = "LevelManager";
        MaxLevel = SceneManager.sceneCountInBuildSettings - 1;
        // Going through the setter clamps a saved level that is out of range for the current
        // build.
        PlayingLevel = PlayerPrefs.GetInt(Str_Prefs_PlayingLevel, 1);
        TimePlayed = PlayerPrefs.GetInt(Str_Prefs_PlayedTime, 0);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExitGame();
        }
    }

    public void NewGame()
    {
        // Erases every PlayerPrefs key, not only the two used here.
        PlayerPrefs.DeleteAll();
        TimePlayed = 0;
        // Restarts the time mark so time spent before the new game is not counted.
        lastPauseTime = Time.time;
        PlayingLevel = 1;
        Continue();
    }

    public void Continue()
    {
        GameManager.Instance.Pause(PauseMethods.NoPauseMenu);
        UIManager.Instance.SceneFade(() => {
            SceneManager.LoadScene(PlayingLevel);
            GameManager.Instance.UnPause(PauseMethods.NoPauseMenu);
        });
    }

    public void Restart()
    {
        GameManager.Instance.Pause(PauseMethods.NoPauseMenu);
        UIManager.Instance.SceneFade(() => {
            SceneManager.LoadScene(PlayingLevel);
            GameManager.Instance.UnPause(PauseMethods.NoPauseMenu);
        });
    }

    public void BackToMenu()
    {
        GameManager.Instance.Pause(PauseMethods.NoPauseMenu);
        UIManager.Instance.SceneFade(() => {
            SceneManager.LoadScene("TitleScene");
            GameManager.Instance.UnPause(PauseMethods.NoPauseMenu);
        });
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void LoadNextLevel(bool isSkip = false)
    {
        // Skipped levels do not raise LevelComplete.
        if (!isSkip)
            LFGameplayEvent.Trigger(LFGameplayEventTypes.LevelComplete);

        GameManager.Instance.Pause(PauseMethods.NoPauseMenu);
        UIManager.Instance.SceneFade(() => {
            // With MaxLevel 4 while playing level 4, 5 > 4, so the title loads and the finish
            // event reports the stored time plus time since the last mark. Time is then reset,
            // while PlayingLevel stays at 4.
            if (PlayingLevel + 1 > MaxLevel)
            {
                SceneManager.LoadScene("TitleScene");
                //上报剧情结束
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:Status:Finish", (int)(TimePlayed + Time.time - lastPauseTime));
                TimePlayed = 0;
                lastPauseTime = Time.time;
            }
            else
            {
                // Pre-increment saves the next level through the setter before it loads.
                SceneManager.LoadScene(++PlayingLevel);
            }
            GameManager.Instance.UnPause(PauseMethods.NoPauseMenu);
        });
    }

    public void LoadLevel(int levelIndex)
    {
        GameManager.Instance.Pause(PauseMethods.NoPauseMenu);
        UIManager.Instance.SceneFade(() => {
            SceneManager.LoadScene(levelIndex);
            GameManager.Instance.UnPause(PauseMethods.NoPauseMenu);
        });
    }

    private void OnDestroy()
    {
        // Clears the stored singleton instance when this one is destroyed.
        _instance = null;
    }

    private void OnApplicationPause(bool pauseState)
    {
        if (pauseState)
        {
            OnGameStop();
        }
        else
        {
            // On resume, measurement restarts from now.
            lastPauseTime = Time.time;
        }
    }

    private void OnApplicationQuit()
    {
        OnGameStop();
    }

    void OnGameStop()
    {
        // Adds time since the last resume, launch or reset; lastPauseTime starts at 0 and is static,
        // so the instance each scene creates goes on from the last one's mark.
        TimePlayed += Time.time - lastPauseTime;
        // Every pause or quit also raises LevelFailed and sends an exit event named after the
        // active scene, with seconds since startup.
        LFGameplayEvent.Trigger(LFGameplayEventTypes.LevelFailed);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Game:Status:Exit:Scene:" + SceneManager.GetActiveScene().name, (int)Time.time);
    }
}
