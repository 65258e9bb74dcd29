/*
 * Drives the platformer rules with simulated input. Each test sets InputManager movement or jump
 * presses, advances time with Engine.Frame or Engine.Run, and then checks positions, movement
 * states and event counts. Hero builds a character created with true, while characters created
 * with false are expected to stay parked. Buttons, sliders, thought goals, the pass barrier,
 * gameplay events, the time manager and the collider changer each get a test that builds a small
 * scene in Engine.Build.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using Xunit;
using static MoreMountains.CorgiEngine.CharacterStates.MovementStates;

public class GameplayTests : EngineTest
{
    static void Move(float x, float y) => InputManager.Instance.SetMovement(new Vector2(x, y));

    static LFCharacter Hero(float x) => Scenes.Character("Hero", x, true);

    [Fact]
    public void CharactersAreParkedOrControlledAndTheControlledOneWalksAndFlips()
    {
        LFCharacter hero = null, friend = null;
        Engine.Build(() => { hero = Hero(0); friend = Scenes.Character("Friend", 8, false); });
        Engine.Frame();
        Assert.Equal(LayerMask.NameToLayer("Player"), hero.gameObject.layer);
        Assert.Equal(LayerMask.NameToLayer("Enemies"), friend.gameObject.layer);
        // A parked character is placed on the Enemies layer and paused, so the input that moves
        // the hero must leave it alone.
        Assert.Equal(CharacterStates.CharacterConditions.Paused, friend.ConditionState.CurrentState);
        Assert.False(friend.UnderControlled);

        Move(-1, 0);
        Engine.Run(0.5f);
        Assert.True(hero.transform.position.x < -1);
        Assert.False(hero.IsFacingRight);
        Assert.Equal(Walking, hero.MovementState.CurrentState);
        // The friend stays at x 8, facing right, while the hero walks left for half a second and
        // flips.
        Assert.Equal(new Vector3(8, 0), friend.transform.position);
        Assert.True(friend.IsFacingRight);
    }

    [Fact]
    public void JumpIsRefusedWhileForbidden()
    {
        LFCharacter hero = null;
        Engine.Build(() => hero = Hero(0));
        Engine.Frame();
        var jump = hero.GetComponent<LFCharacterJump>();
        jump.JumpForbidden = true;
        InputManager.Instance.JumpButton.TriggerButtonDown();
        Engine.Run(0.1f);
        // With the jump forbidden, a button press leaves the hero at height 0. The same press
        // rises once the flag is cleared.
        Assert.Equal(0, hero.transform.position.y);

        jump.JumpForbidden = false;
        InputManager.Instance.JumpButton.TriggerButtonDown();
        Engine.Run(0.1f);
        Assert.True(hero.transform.position.y > 0);
        Assert.Equal(Jumping, hero.MovementState.CurrentState);
    }

    [Fact]
    public void CrouchCrawlAndStandUpButNotWhileGripping()
    {
        LFCharacter hero = null;
        Engine.Build(() => hero = Hero(0));
        Engine.Frame();
        Move(0, -1);
        Engine.Frame();
        Assert.Equal(Crouching, hero.MovementState.CurrentState);
        Move(0.5f, -1);
        Engine.Frame();
        Assert.Equal(Crawling, hero.MovementState.CurrentState);
        Move(0, 0);
        Engine.Frame();
        Assert.Equal(Idle, hero.MovementState.CurrentState);

        var crouch = hero.GetComponent<LFCharacterCrouch>();
        crouch.CrawlAuthorized = false;
        // With crawling disallowed and the crouch ability's horizontal movement reference cleared,
        // pure down input must still crouch.
        Engine.Set(crouch, "_characterHorizontalMovement", null);
        Move(0, -1);
        Engine.Frame();
        Assert.Equal(Crouching, hero.MovementState.CurrentState);

        // While gripping, down input is expected to leave the state as Gripping instead of
        // switching to crouch.
        hero.MovementState.ChangeState(Gripping);
        Move(0, -1);
        Engine.Frame();
        Assert.Equal(Gripping, hero.MovementState.CurrentState);
    }

    [Fact]
    public void CrouchingOnTheButtonPressesConfirmsAndStandingUpReleases()
    {
        LFCharacter hero = null;
        ButtonSwitch button = null;
        Engine.Build(() => { hero = Hero(4); button = Scenes.Switch("Button", 4); });
        int down = 0, up = 0, confirm = 0;
        button.OnPressDown += () => down++;
        button.OnPressRelease += () => up++;
        button.onPressConfirm += () => confirm++;
        Engine.Frame();
        Move(0, -1);
        Engine.Frame();
        Assert.True(button.isPressed);
        Assert.Same(hero, button.PressingPeople);
        // The press counts on the first crouched frame, but confirmation does not, so confirming
        // needs a held press.
        Assert.Equal((1, 0), (down, confirm));
        Engine.Run(0.7f);
        Assert.Equal(1, confirm);
        // After 0.7 s held, the confirm count is still 1 and the plate has squashed to a y scale
        // of 0.33.
        Assert.Equal(0.33f, button.transform.Find("Plate").localScale.y, 4);

        Move(0, 0);
        Engine.Run(1);
        Assert.False(button.isPressed);
        Assert.Equal(1, up);

        Move(0, -1);
        Engine.Frame();
        Move(0, 0);
        Engine.Run(1);
        // A one-frame crouch raises the press count to 2 but leaves confirms at 1, because the
        // press was released before confirming.
        Assert.Equal((2, 1), (down, confirm));
    }

    [Fact]
    public void CrawlingOffTheButtonReleasesIt()
    {
        ButtonSwitch button = null;
        Engine.Build(() => { Hero(4); button = Scenes.Switch("Button", 4); });
        Engine.Frame();
        Move(0, -1);
        Engine.Frame();
        Move(1, -1);
        // Crawling right for a second carries the hero off the plate at x 4, which must both
        // release it and clear the presser.
        Engine.Run(1);
        Assert.False(button.isPressed);
        Assert.Null(button.PressingPeople);
    }

    [Fact]
    public void GoalsCompleteOnlyWhileAHelperHoldsTheButton()
    {
        LFCharacter owner = null, helper = null;
        ButtonSwitch button = null;
        LFSrcThoughtWantSomebodyPrsBtn want = null;
        LFSrcThoughtPrsMultiBtnsAndGoThrough multi = null;
        Engine.Build(() =>
        {
            owner = Hero(4);
            helper = Scenes.Character("Helper", 20, true);
            button = Scenes.Switch("Button", 4);
            var trick = Scenes.Obj("Trick", null, 10).transform;
            want = Scenes.Thought<LFSrcThoughtWantSomebodyPrsBtn>("Want", 0, 3, 0);
            Engine.Set(want, "button", button);
            multi = Scenes.Thought<LFSrcThoughtPrsMultiBtnsAndGoThrough>("Multi", 0, 6, 0);
            Engine.Set(multi, "keyButton", button);
            Engine.Set(multi, "trick", trick);
            want.owners.Add(owner.transform);
            multi.owners.Add(owner.transform);
        });
        Engine.Frame();
        Move(0, -1);
        Engine.Frame();
        Assert.Same(owner, button.PressingPeople);
        // The owner pressing its own button does not complete either goal.
        Assert.False(want.CheckGoalCompleted());
        Assert.False(multi.CheckGoalCompleted());

        owner.transform.position = new Vector3(-20, 0);
        helper.transform.position = new Vector3(4, 0);
        Engine.Run(0.1f);
        // Moving the owner away and the helper onto the plate hands the button to the helper, and
        // both goals then count as complete.
        Assert.Same(helper, button.PressingPeople);
        Assert.True(want.CheckGoalCompleted());
        Assert.True(multi.CheckGoalCompleted());
    }

    /// <summary>
    /// Reads the slider's moving child along x, which is 3 when active and 0 at rest in these
    /// tests.
    /// </summary>
    static float Brick(Component slider) => slider.transform.Find("Brick").localPosition.x;

    [Fact]
    public void TrickSliderFollowsItsButtonAndANewBinding()
    {
        LFCharacter hero = null;
        ButtonSwitch other = null;
        TrickSlider slider = null;
        Engine.Build(() => { hero = Hero(4); other = Scenes.Switch("Other", 30); slider = Scenes.Slider("Slider", 12, Scenes.Switch("Button", 4)); });
        Engine.Frame();
        Move(0, -1);
        Engine.Run(0.5f);
        Assert.Equal(3, Brick(slider));
        Move(0, 0);
        Engine.Run(0.5f);
        Assert.Equal(0, Brick(slider));

        slider.BindingSwitch = other;
        Move(0, -1);
        Engine.Run(0.5f);
        // After rebinding, pressing the original button at x 4 no longer moves the brick. Moving
        // the crouching hero onto the new switch at x 30 does.
        Assert.Equal(0, Brick(slider));
        hero.transform.position = new Vector3(30, 0);
        Engine.Run(0.5f);
        Assert.Equal(3, Brick(slider));
    }

    [Fact]
    public void MultiTrickSliderReturnsOnlyAfterTheLastRelease()
    {
        LFCharacter second = null;
        MultiTrickSlider slider = null;
        Engine.Build(() =>
        {
            Hero(4);
            second = Scenes.Character("Second", 10, true);
            var go = Scenes.Obj("Multi", null, 12);
            Scenes.Obj("Brick", go.transform);
            // The slider listens to two switches at x 4 and x 10 and moves its brick to x 3 when
            // active.
            slider = Scenes.Add<MultiTrickSlider>(go, ("switchTrigger", new[] { Scenes.Switch("A", 4), Scenes.Switch("B", 10) }), ("activePosX", 3f));
        });
        Engine.Frame();
        Move(0, -1);
        Engine.Run(0.5f);
        Assert.Equal(3, Brick(slider));
        second.transform.position = new Vector3(30, 0);
        Engine.Run(0.5f);
        // Moving the second character away from switch B leaves the brick at 3, because switch A
        // is still held.
        Assert.Equal(3, Brick(slider));
        Move(0, 0);
        Engine.Run(0.5f);
        Assert.Equal(0, Brick(slider));
    }

    [Fact]
    public void BarrierStopsShowsTheTipAndWalksBackButLetsTheAllowedPass()
    {
        LFCharacter hero = null, friend = null;
        LFThought tip = null;
        PassForbiddance barrier = null;
        Engine.Build(() =>
        {
            Scenes.Add<LFDialogueManager>(Scenes.Obj("Dialogue"), ("database", Scenes.Database()));
            hero = Hero(-6);
            friend = Scenes.Character("Friend", 0, false);
            tip = Scenes.Thought<LFThought>("Tip", -8, 3, 4);
            tip.gameObject.SetActive(false);
            var go = Scenes.Obj("Barrier", null, -8);
            Scenes.Box(go, 1, 2, true);
            barrier = Scenes.Add<PassForbiddance>(go, ("tipThought", tip), ("allowedPassers", new[] { friend }), ("forceBackDir", 1));
        });
        int passed = 0;
        barrier.onPassed.AddListener(() => passed++);
        Engine.Frame();
        Move(-1, 0);
        // The loop is capped at 120 frames, so a barrier that never stops the hero fails the
        // assertion instead of hanging.
        for (int i = 0; i < 120 && !hero.Acting; i++) Engine.Frame();
        Move(0, 0);
        Assert.True(hero.Acting);
        Assert.True(tip.gameObject.activeSelf);
        Engine.Run(2.1f);
        // The tip is shown while the hero is stopped and is hidden again within 2.1 s.
        Assert.False(tip.gameObject.activeSelf);
        Engine.Run(2.5f);
        // With forceBackDir 1, the hero is walked back right to about x -3 and then released from
        // acting.
        Assert.Equal(-3, hero.transform.position.x, 1);
        Assert.False(hero.Acting);

        friend.transform.position = new Vector3(-8, 0);
        Engine.Frame();
        friend.transform.position = new Vector3(-10, 0);
        // The allowed friend crosses from x -8 to x -10 over two frames and raises onPassed
        // exactly once.
        Engine.Frame();
        Assert.Equal(1, passed);
    }

    /// <summary>
    /// Records every LFGameplayEvent it is sent, so a test can compare what each subscriber
    /// received.
    /// </summary>
    class Listener : MMEventListener<LFGameplayEvent>
    {
        public readonly List<LFGameplayEvent> Received = new List<LFGameplayEvent>();
        public void OnMMEvent(LFGameplayEvent e) => Received.Add(e);
    }

    [Fact]
    public void GameplayEventsReachEveryListener()
    {
        Listener a = new Listener(), b = new Listener();
        a.MMEventStartListening<LFGameplayEvent>();
        b.MMEventStartListening<LFGameplayEvent>();
        LFGameplayEvent.Trigger(LFGameplayEventTypes.ThoughtDragStart, 7);
        b.MMEventStopListening<LFGameplayEvent>();
        LFGameplayEvent.Trigger(LFGameplayEventTypes.LevelFailed);
        // Listener a stays subscribed and gets both events, while b stops after the first one,
        // which carries parameter 7.
        Assert.Equal(2, a.Received.Count);
        Assert.Equal(LFGameplayEventTypes.ThoughtDragStart, b.Received[0].eventType);
        Assert.Equal(7, b.Received[0].Params[0]);
        Assert.Single(b.Received);
    }

    [Fact]
    public void TimeManagerKeepsTheFirstDeltaTimesAndAppliesItsScale()
    {
        Engine.Build(() => Scenes.Obj("Slow").AddComponent<LFTimeManager>().NormalTimescale = 0.5f);
        Engine.Frame();
        Assert.Equal((0.5f, 0.01f), (Time.timeScale, Time.fixedDeltaTime));
        // A scale of 0.5 halves the deltas: a fixed step of 0.01 from 0.02, and a maximum delta of
        // 0.3333 / 2.
        Assert.Equal(0.3333f / 2, Time.maximumDeltaTime, 5);
        Engine.Build(() => Scenes.Obj("Normal").AddComponent<LFTimeManager>());
        Engine.Frame();
        // A second manager at the default scale restores 1 and 0.02, so scaling starts from the
        // first recorded deltas, not from the halved ones.
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
    }

    [Fact]
    public void BoxColliderChangerTweensTheBoundBoxAndSyncsFromIt()
    {
        BoxCollider target = null, own = null;
        BoxColliderChanger changer = null;
        Engine.Build(() =>
        {
            var bound = Scenes.Obj("Bound", null, 2);
            target = bound.AddComponent<BoxCollider>();
            var go = Scenes.Obj("Changer", null, 5, 1);
            own = go.AddComponent<BoxCollider>();
            own.size = new Vector3(4, 2, 1);
            own.center = new Vector3(0, 1);
            changer = Scenes.Add<BoxColliderChanger>(go, ("bindingTarget", bound), ("timeTransition", 1f));
        });
        changer.Change();
        Engine.Run(0.5f);
        Assert.NotEqual(new Vector3(4, 2, 1), target.size);
        Engine.Run(0.6f);
        Assert.Equal(new Vector3(4, 2, 1), target.size);
        // The bound box takes the changer's size, and its centre is the changer's world centre (5,
        // 2) minus the bound's position (2, 0), giving (3, 2).
        Assert.Equal(new Vector3(3, 2), target.center);

        target.size = Vector3.one;
        // SyncCollider copies back the other way: the changer moves to the bound's position (2, 0)
        // and takes its size and centre.
        changer.SyncCollider();
        Assert.Equal(new Vector3(2, 0), changer.transform.position);
        Assert.Equal((Vector3.one, new Vector3(3, 2)), (own.size, own.center));

        target.transform.localScale = new Vector3(2, 2, 1);
        changer.Change();
        Engine.Run(1.1f);
        // The changer's world centre (2, 0) + (3, 2) = (5, 2), minus the bound's (2, 0), gives (3,
        // 2). At a bound scale of 2 that becomes (1.5, 1) in local space.
        Assert.Equal(new Vector3(1.5f, 1), target.center);
    }
}
