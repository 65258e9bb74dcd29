/*
 * Unit tests for the goal rules of the thought components and for the director binding map. Each
 * test builds bare GameObjects at chosen x positions, sets the thought's fields by name through
 * Engine.Set, and then asks CheckAchievable whether a character could help and CheckGoalCompleted
 * whether the owners are done. Moving a transform between calls shows how each rule reads
 * positions again on every call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GoalRuleTests
{
    /// <summary>
    /// xUnit builds a new instance for each Fact, so this reset clears the shared static Engine
    /// state before every test; the assembly attribute above keeps tests from running in parallel
    /// on that shared state.
    /// </summary>
    public GoalRuleTests() { Engine.Reset(); }

    /// <summary>
    /// Vector3(x, y) leaves z at 0, so every helper object sits on the same plane and only x and y
    /// matter.
    /// </summary>
    static Transform At(float x, float y = 0)
    {
        var go = new GameObject();
        go.transform.position = new Vector3(x, y);
        return go.transform;
    }

    /// <summary>
    /// The character is added to a fresh positioned object, so its transform is the one at x.
    /// </summary>
    static LFCharacter Character(float x) => At(x).gameObject.AddComponent<LFCharacter>();

    /// <summary>A thought on an inactive object: its rules work without its bubble.</summary>
    static T Thought<T>(params Transform[] owners) where T : LFSourceThought
    {
        var go = new GameObject();
        // The object is deactivated before AddComponent, so the thought is added to an inactive
        // object and only its rule methods are exercised.
        go.SetActive(false);
        var thought = go.AddComponent<T>();
        thought.owners.AddRange(owners);
        return thought;
    }

    [Fact]
    public void SourceThoughtIsForNonOwnersAndLevelGoalForAnyone()
    {
        LFCharacter owner = Character(0), other = Character(1);
        var source = Thought<LFSourceThought>(owner.transform);
        // A plain source thought rejects its own owner and accepts anyone else, and it counts as
        // Activated with no setup.
        Assert.False(source.CheckAchievable(owner));
        Assert.True(source.CheckAchievable(other));
        Assert.True(source.Activated);
        var goal = Thought<LFSrcThoughtLevelGoal>(owner.transform);
        Assert.True(goal.CheckAchievable(owner));
        Assert.False(goal.CheckGoalCompleted());
    }

    [Fact]
    public void WantSomebodyPrsBtnHelperMustBeOnTheButtonsSide()
    {
        // Button at -5 and trick at 0: the owner at -8 is refused although it is on the button's
        // side, helpers at -3 and 0 pass, and one at 3 fails; moving the button to 5 swaps which
        // side passes.
        LFCharacter owner = Character(-8);
        var thought = Thought<LFSrcThoughtWantSomebodyPrsBtn>(owner.transform);
        var button = At(-5).gameObject.AddComponent<ButtonSwitch>();
        Engine.Set(thought, "button", button);
        Engine.Set(thought, "trick", At(0));
        Assert.False(thought.CheckAchievable(owner));
        Assert.True(thought.CheckAchievable(Character(-3)));
        Assert.True(thought.CheckAchievable(Character(0)));
        Assert.False(thought.CheckAchievable(Character(3)));
        button.transform.position = new Vector3(5, 0);
        Assert.False(thought.CheckAchievable(Character(-3)));
        Assert.True(thought.CheckAchievable(Character(3)));
        Assert.False(thought.CheckGoalCompleted());
    }

    [Fact]
    public void PrsBtnAndGoThroughCompletesWhenEveryOwnerIsPastTheTrick()
    {
        // Button at -5 and trick at 0; b starts at -1 on the button side, so the goal only
        // completes once b reaches 0. With targetDir set to 0 the required side flips: a at 1
        // fails until it moves to -2, while b at 0 still counts.
        Transform a = At(1), b = At(-1);
        var thought = Thought<LFSrcThoughtPrsBtnAndGoThrough>(a, b);
        Engine.Set(thought, "button", At(-5).gameObject.AddComponent<ButtonSwitch>());
        Engine.Set(thought, "trick", At(0));
        Assert.False(thought.CheckGoalCompleted());
        b.position = Vector3.zero;
        Assert.True(thought.CheckGoalCompleted());
        Engine.Set(thought, "targetDir", 0);
        Assert.False(thought.CheckGoalCompleted());
        a.position = new Vector3(-2, 0);
        Assert.True(thought.CheckGoalCompleted());
    }

    [Fact]
    public void PrsMultiBtnsHelperSharesASideWithAButtonAndActivationLatches()
    {
        Transform owner = At(-8);
        var thought = Thought<LFSrcThoughtPrsMultiBtnsAndGoThrough>(owner);
        Engine.Set(thought, "trick", At(0));
        Engine.Set(thought, "activatedPoint", At(10, 10));
        // With no buttons set, no helper qualifies; after one button at -5, a helper at -3 shares
        // its side but one at 3 does not, and the owner itself is always refused.
        Assert.False(thought.CheckAchievable(Character(-3)));
        Engine.Set(thought, "buttons", new[] { At(-5).gameObject.AddComponent<ButtonSwitch>() });
        Assert.True(thought.CheckAchievable(Character(-3)));
        Assert.False(thought.CheckAchievable(Character(3)));
        Assert.False(thought.CheckAchievable(owner.gameObject.AddComponent<LFCharacter>()));

        Assert.False(thought.Activated);
        // Moving the owner to (0, 10) activates the thought, and going back to (-8, 0) leaves it
        // activated.
        owner.position = new Vector3(0, 10);
        Assert.True(thought.Activated);
        owner.position = new Vector3(-8, 0);
        Assert.True(thought.Activated);

        Assert.False(thought.CheckGoalCompleted());
        // The owner crossing from -8 to 1, past the trick at 0, completes the goal.
        owner.position = new Vector3(1, 0);
        Assert.True(thought.CheckGoalCompleted());
    }

    /// <summary>
    /// A minimal playable asset whose outputs are one binding per entry in names, so a test can
    /// feed duplicate stream names.
    /// </summary>
    class Timeline : PlayableAsset
    {
        public string[] names;
        public override IEnumerable<PlayableBinding> outputs => names.Select(n => new PlayableBinding { streamName = n });
    }

    [Fact]
    public void DirectorBindingsMapStreamNamesOnce()
    {
        var director = new GameObject().AddComponent<PlayableDirector>();
        director.playableAsset = new Timeline { names = new[] { "Anim", "Audio", "Anim" } };
        // The duplicate "Anim" stream appears only once, and the keys keep first-seen order.
        Assert.Equal(new[] { "Anim", "Audio" }, LFDirectorManager.GetBindDic(director).Keys.ToArray());
    }
}
