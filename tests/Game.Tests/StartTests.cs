/*
 * Scene-level tests that load the example's scenes through the EngineTest helpers and drive them
 * frame by frame with simulated mouse, touch, joystick and key input. They check scene changes,
 * the playingLevel and playedTime PlayerPrefs keys, analytics lines written to Output, background
 * music and UI state. The thought tests also cover the drag, drop and response cycle. Timing rests
 * on Engine.Run and Engine.Frame, so assertions made right after a click see the state before any
 * transition finishes.
 */
using System.Linq;
using System.Text.RegularExpressions;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static LFDraggableThought.TState;

/// <summary>The jobs played from the example's scenes.</summary>
public class StartTests : EngineTest
{
    static string Scene => SceneManager.GetActiveScene().name;
    static LFSourceThought Source => Find<LFSourceThought>("SourceThought");
    /// <summary>
    /// This invokes the joystick's value event directly with the given vector; no frame is
    /// advanced.
    /// </summary>
    static void Joystick(float x, float y) => Object.FindObjectOfType<MMTouchJoystick>().JoystickValue.Invoke(new Vector2(x, y));

    /// <summary>Level1 once its thought has grown to full size.</summary>
    static void Level()
    {
        Load("Level1");
        Engine.Run(0.5f);
    }

    static void Mouse(bool down, float x, float y)
    {
        // The position and button state are set first, and then one frame runs so the game reads
        // them.
        Engine.MousePosition = new Vector3(x, y);
        Engine.MouseDown = down;
        Engine.Frame();
    }

    [Fact]
    public void TitleMenuStartsContinuesOrBeginsANewGame()
    {
        Load("TitleScene");
        // The start button's label depends on whether a saved level exists, and the new-game
        // button stays hidden without one.
        Assert.Equal("开始游戏", Find<TextMeshProUGUI>("StartView/Menu/BtnStart").text);
        Assert.False(Find("StartView/Menu/BtnNew").activeSelf);

        PlayerPrefs.SetInt("playingLevel", 2);
        Load("TitleScene");
        Assert.Equal("继续游戏", Find<TextMeshProUGUI>("StartView/Menu/BtnStart").text);
        Click("StartView/Menu/BtnStart");
        // The game stays paused during the scene transition and is unpaused once Level2 is
        // running.
        Assert.True(GameManager.Instance.Paused);
        Engine.Run(1);
        Assert.Equal("Level2", Scene);
        Assert.False(GameManager.Instance.Paused);

        PlayerPrefs.SetInt("playedTime", 50);
        Load("TitleScene");
        // Starting a new game clears playedTime to 0 and loads Level1.
        Click("StartView/Menu/BtnNew");
        Engine.Run(1);
        Assert.Equal("Level1", Scene);
        Assert.Equal(0, PlayerPrefs.GetInt("playedTime", -1));
    }

    [Fact]
    public void LevelSelectShowsTheSavedLevelAndEntersTheChosenOne()
    {
        PlayerPrefs.SetInt("playingLevel", 2);
        Load("TitleScene");
        Click("StartView/Menu/BtnSelect");
        Engine.Run(1);
        Assert.False(Find("StartView/Menu").activeSelf);
        // Opening level select hides the menu and moves the title to y 154; returning puts it back
        // at 202.
        Assert.Equal(154, Find("StartView/Title").transform.localPosition.y);
        var toggles = Find("StartView/LevelSelect/Selections").GetComponentsInChildren<Toggle>();
        Assert.Equal(2, toggles.Length);
        // The saved level 2 is preselected as the second toggle, drawn white, while the unselected
        // one is grey.
        Assert.True(toggles[1].isOn);
        Assert.Equal(new[] { Color.grey, Color.white }, toggles.Select(t => t.GetComponent<Image>().color));

        // The toggles are exclusive, and the colour change needs time to show, hence the 0.2 s
        // run.
        toggles[0].isOn = true;
        Assert.False(toggles[1].isOn);
        Engine.Run(0.2f);
        Assert.Equal(Color.white, toggles[0].GetComponent<Image>().color);
        Click("StartView/LevelSelect/BtnReturn");
        Engine.Run(1);
        Assert.True(Find("StartView/Menu").activeSelf);
        Assert.Equal(202, Find("StartView/Title").transform.localPosition.y);
        Click("StartView/Menu/BtnSelect");
        Engine.Run(1);
        Click("StartView/LevelSelect/BtnEnter");
        Engine.Run(1);
        Assert.Equal("Level1", Scene);
    }

    [Fact]
    public void TitleMusicPlaysOnceAndIsKeptOnReturn()
    {
        Load("TitleScene");
        AudioSource music = SoundManager.Instance.SourceBGM;
        Assert.Equal("TitleTheme", music.clip.name);
        Assert.True(music.isPlaying && music.loop);
        Load("Level1");
        Load("TitleScene");
        // The same AudioSource and a single SoundManager root survive a round trip through Level1.
        Assert.Same(music, SoundManager.Instance.SourceBGM);
        Assert.Single(Engine.Roots, r => r.name == "SoundManager");
    }

    [Fact]
    public void LeavingQuitsAndPausingOrQuittingAddsThePlayedTime()
    {
        Load("TitleScene");
        Click("StartView/Menu/BtnExit");
        Assert.True(Engine.Quitting);

        // The flag is cleared so that the later Escape check cannot pass on the earlier exit.
        Engine.Quitting = false;
        Load("Level1");
        Engine.Run(2);
        Engine.Pause(true);
        int paused = PlayerPrefs.GetInt("playedTime", 0);
        // Pausing stores the whole seconds of Time.time, and one more second before Escape adds
        // exactly 1.
        Assert.Equal((int)Time.time, paused);
        Engine.Pause(false);
        Engine.Run(1);
        Engine.Keys.Add(KeyCode.Escape);
        Engine.Frame();
        Assert.True(Engine.Quitting);
        Assert.Equal(paused + 1, PlayerPrefs.GetInt("playedTime", 0));
        Assert.Contains("Design Game:Status:Exit:Scene:Level1", Output.ToString());
        Assert.Contains("Progression Fail:Level:Level1:", Output.ToString());
    }

    [Fact]
    public void GameViewButtonsRestartSkipAndReturnToTheTitle()
    {
        Load("TitleScene");
        Load("Level1");
        LFCharacter hero = Find<LFCharacter>("Hero");
        Click("GameView/BtnRestart");
        Engine.Run(1);
        Assert.Equal("Level1", Scene);
        // Unity's overloaded equality makes the destroyed hero compare equal to null, which shows
        // the restart replaced the scene.
        Assert.True(hero == null);

        Click("GameView/BtnSkip");
        Engine.Run(1);
        Assert.Equal("Level2", Scene);
        // Skipping a level must not log a completion.
        Assert.DoesNotContain("Complete", Output.ToString());

        Click("GameView/BtnReturn");
        while (Scene != "TitleScene") Engine.Frame();
        Engine.Frame();
        Assert.True(Find<Image>("UICanvas/Fade").color.a > 0.9f);
        Engine.Run(1);
        Assert.Equal(0, Find<Image>("UICanvas/Fade").color.a);
    }

    [Fact]
    public void JoystickPressesJumpOnceReleasesItAndWalksTheHero()
    {
        Load("Level1");
        var jump = InputManager.Instance.JumpButton.State;
        // After y values of 0.6 and then 0.7, jump reads ButtonDown; holding at 0.7 turns it to
        // ButtonPressed, and dropping to 0.1 releases it.
        Joystick(0, 0.6f);
        Joystick(0, 0.7f);
        Assert.Equal(MMInput.ButtonStates.ButtonDown, jump.CurrentState);
        Engine.Run(0.1f);
        Assert.True(Find("Hero").transform.position.y > 0);
        Joystick(0, 0.7f);
        Assert.Equal(MMInput.ButtonStates.ButtonPressed, jump.CurrentState);
        Joystick(0, 0.1f);
        Assert.Equal(MMInput.ButtonStates.ButtonUp, jump.CurrentState);
        Joystick(1, 0);
        Engine.Run(1);
        Assert.True(Find("Hero").transform.position.x > 2);
    }

    [Fact]
    public void TheExitCompletesALevelAndTheLastOneEndsTheGame()
    {
        Load("Level1");
        Joystick(1, 0);
        // Walking right for at most 600 frames reaches the exit, which saves level 2 and logs the
        // completion with its seconds.
        for (int i = 0; i < 600 && Scene == "Level1"; i++) Engine.Frame();
        Assert.Equal("Level2", Scene);
        Assert.Equal(2, PlayerPrefs.GetInt("playingLevel", 0));
        Assert.Matches("Progression Complete:Level:Level1:[0-9]+", Output.ToString());

        // Loading the next level from the last one returns to the title, logs Finish and resets
        // playedTime.
        CeLevelManager.Instance.LoadNextLevel();
        Engine.Run(1);
        Assert.Equal("TitleScene", Scene);
        Assert.Contains("Design Game:Status:Finish", Output.ToString());
        Assert.Equal(0, PlayerPrefs.GetInt("playedTime", -1));
    }

    [Fact]
    public void AnalyticsStartOnceAndLevelsReportTheirStartAndWholeSeconds()
    {
        Load("TitleScene");
        Load("Level1");
        // Initialize is logged once over two scene loads, and only one LFGameManager root exists.
        Assert.Single(Regex.Matches(Output.ToString(), "Initialize"));
        Assert.Single(Engine.Roots, r => r.name == "LFGameManager");
        Assert.Contains("Progression Start:Level:Level1", Output.ToString());
        Engine.Run(2.5f);
        LFGameplayEvent.Trigger(LFGameplayEventTypes.LevelFailed);
        // After 2.5 s the failure reports 2, so the seconds are whole and truncated.
        Assert.Contains("Progression Fail:Level:Level1:2", Output.ToString());
    }

    [Fact]
    public void ThoughtDroppedOnTheFriendIsAnsweredAndComesBack()
    {
        Level();
        LFSourceThought source = Source;
        int sent = 0;
        source.OnSendOut.AddListener(_ => sent++);
        Assert.Equal(WaitToDrag, source.State);
        // Pressing on the thought at (0, 3.5) starts the drag and hides the cursor; moving over
        // the friend at (8, 1) switches to DragOverTarget.
        Mouse(true, 0, 3.5f);
        Assert.Equal(DragOverNothing, source.State);
        Assert.False(Cursor.visible);
        Mouse(true, 8, 1);
        Assert.Equal(DragOverTarget, source.State);
        Mouse(false, 8, 1);
        // Releasing over the friend sends the thought exactly once and hides it.
        Assert.Equal(1, sent);
        Assert.False(source.gameObject.activeSelf);

        var answer = Find<LFResponseThought>("LFThoughtPool/LFRspThoughts/RspThought");
        Assert.Equal(LFResponseThought.Type.TrustedRsp, answer.RspType);
        Assert.Equal(Scenes.Lines[1], answer.GetComponentInChildren<TextMeshPro>().text);
        // The pooled response is trusted, shows the second scene line and sits at (8, 3); after
        // 4.2 s it hides, and the source returns to (0, 3) ready again.
        Assert.Equal(new Vector3(8, 3), answer.transform.position);
        Engine.Run(4.2f);
        Assert.False(answer.gameObject.activeSelf);
        Assert.True(source.gameObject.activeSelf);
        Assert.Equal((WaitToDrag, new Vector3(0, 3)), (source.State, source.transform.position));
    }

    [Fact]
    public void TouchDragsTheThoughtOntoTheFriend()
    {
        Level();
        Engine.IsMobile = true;
        // Finger 2 begins and is cancelled, and then finger 3 performs the whole drag; each touch
        // gets its own frame.
        foreach (var (finger, phase, x, y) in new[] { (2, TouchPhase.Began, 0f, 3.5f), (2, TouchPhase.Canceled, 0f, 3.5f),
            (3, TouchPhase.Began, 0f, 3.5f), (3, TouchPhase.Moved, 8f, 1f), (3, TouchPhase.Ended, 8f, 1f) })
        {
            Engine.Touches.Add(new Touch { fingerId = finger, phase = phase, position = new Vector2(x, y) });
            Engine.Frame();
        }
        Assert.False(Source.gameObject.activeSelf);
        Assert.True(Find("LFThoughtPool/LFRspThoughts/RspThought").activeSelf);
    }

    [Fact]
    public void WallsStopTheDragADropOnNothingSnapsBackAndAThoughtInAWallIsBlocked()
    {
        Level();
        LFSourceThought source = Source;
        int cancelled = 0;
        source.OnDragCancel.AddListener(_ => cancelled++);
        // Turning CanDrag off and back on still leaves dragging possible.
        source.CanDrag = false;
        source.CanDrag = true;
        Mouse(true, 0, 3.5f);
        Mouse(false, 0, 3.5f);
        // Pressing and releasing in place counts as one cancel.
        Assert.Equal((1, WaitToDrag), (cancelled, source.State));
        Mouse(true, 0, 3.5f);
        Mouse(true, -8, 3.5f);
        // Dragging toward -8 stops at about -1.99, which shows the wall limit, checked to 3
        // decimals.
        Assert.Equal(-1.99f, source.transform.position.x, 3);
        Mouse(false, -8, 3.5f);
        Assert.Equal((2, WaitToDrag, new Vector3(0, 3)), (cancelled, source.State, source.transform.position));
        Assert.True(Cursor.visible);

        // Shown at (-4, 3) inside a wall, the thought becomes Blocked after 0.4 s and ignores
        // presses.
        source.Show(source.Sender, new Vector3(-4, 3), true);
        Engine.Run(0.4f);
        Assert.Equal(Blocked, source.State);
        Mouse(true, -5, 3.5f);
        Assert.Equal(Blocked, source.State);
    }

    [Fact]
    public void PoolGrowsAndReusesAndResponsesSizeToTheirTextOrTheSource()
    {
        Load("Level1");
        LFResponseThought a = LFThoughtPool.PopGoRspThought(), b = LFThoughtPool.PopGoRspThought();
        Assert.NotSame(a, b);
        // Pushing the same response twice does not enter it twice: the next pop returns it, and
        // the following pop returns a different object.
        LFThoughtPool.Push(a);
        LFThoughtPool.Push(a);
        Assert.False(a.gameObject.activeSelf);
        Assert.Same(a, LFThoughtPool.PopGoRspThought());
        Assert.NotSame(a, LFThoughtPool.PopGoRspThought());

        TextMeshPro text = a.GetComponentInChildren<TextMeshPro>();
        // A CanNotHelpRsp gets a 3 by 2 collider with fixed text size, while a TrustedRsp with the
        // final argument false gets 3 by 1.5 with auto-sized text.
        a.Initialize(Source, LFResponseThought.Type.CanNotHelpRsp, 1, 3, Source);
        Assert.Equal((new Vector2(3, 2), false), (a.Collider.size, text.enableAutoSizing));
        a.Initialize(Source, LFResponseThought.Type.TrustedRsp, 1, 5, Source, false);
        Assert.Equal((new Vector2(3, 1.5f), true), (a.Collider.size, text.enableAutoSizing));
    }
}
