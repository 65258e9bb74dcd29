/*
 * Tests the small scene helper components: thought bubbles, signs that load dialogue text,
 * platform-specific object switching and a trigger relay. Each test builds objects inside
 * Engine.Build, then advances with Engine.Frame so that start-up logic runs before the assertions.
 * Thoughts and signs take their text from a dialogue manager's database.
 */
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using Xunit;

public class EngineJobTests : EngineTest
{
    /// <summary>
    /// Thoughts and signs built in the same Build call read their lines from this manager's test
    /// database.
    /// </summary>
    static LFDialogueManager Dialogue() => Scenes.Add<LFDialogueManager>(Scenes.Obj("Dialogue"), ("database", Scenes.Database()));

    [Fact]
    public void ThoughtTakesItsTextAndSortingLayerAtStartAndShowsAndHides()
    {
        LFThought thought = null;
        Engine.Build(() =>
        {
            Dialogue();
            thought = Scenes.Thought<LFThought>("Tip", 0, 0, 4);
            Engine.Set(thought, "sortingLayer", "Foreground");
            // The sprite is at order 3 and the text mesh is expected at 4, one step above its
            // bubble on the chosen layer.
            thought.GetComponentInChildren<SpriteRenderer>().sortingOrder = 3;
        });
        Engine.Frame();
        // The thought is built with entry 4 and shows Scenes.Lines[3], so the check runs against
        // the shared line table.
        Assert.Equal(Scenes.Lines[3], thought.GetComponentInChildren<TextMeshPro>().text);
        var text = thought.GetComponentInChildren<MeshRenderer>();
        Assert.Equal(("Foreground", 4), (text.sortingLayerName, text.sortingOrder));

        thought.Hide();
        Assert.False(thought.gameObject.activeSelf);
        thought.Show(null, new Vector3(5, 6));
        Assert.True(thought.gameObject.activeSelf);
        Assert.Equal(new Vector3(5, 6), thought.transform.position);
    }

    [Fact]
    public void ThoughtWithoutAnEntryClearsItsText()
    {
        LFThought thought = null;
        Engine.Build(() => { thought = Scenes.Thought<LFThought>("Tip", 0, 0, 0); });
        // The stale text is set after Build, so only the start-up load can clear it; with entry 0
        // the text becomes empty.
        thought.GetComponentInChildren<TextMeshPro>().text = "old";
        Engine.Frame();
        Assert.Equal("", thought.GetComponentInChildren<TextMeshPro>().text);
    }

    static LFAutoLoadDialogueText Sign(int entryID)
    {
        var sign = Scenes.Obj("Sign");
        // The label starts as "old" so the test can tell whether a sign overwrote it.
        Scenes.Obj("Label", sign.transform).AddComponent<TextMeshPro>().text = "old";
        return Scenes.Add<LFAutoLoadDialogueText>(sign, ("conversationID", 1), ("entryID", entryID));
    }

    [Fact]
    public void SignFillsItsLabelAtStartAndInTheEditorFromTheScenesDatabase()
    {
        LFDialogueManager dialogue = null;
        LFAutoLoadDialogueText sign = null, unset = null;
        Engine.Build(() => { dialogue = Dialogue(); sign = Sign(5); unset = Sign(0); });
        Engine.Frame();
        TextMeshPro label = sign.GetComponentInChildren<TextMeshPro>();
        Assert.Equal(Scenes.Lines[4], label.text);
        // For a sign, entry 0 leaves the label untouched, unlike a thought with entry 0, which
        // clears its text.
        Assert.Equal("old", unset.GetComponentInChildren<TextMeshPro>().text);

        var edited = new DialogueDatabase();
        edited.conversations.Add(new Conversation { id = 1, dialogueEntries = new List<DialogueEntry> { new DialogueEntry { id = 5, DialogueText = "edited" } } });
        Engine.Set(dialogue, "database", edited);
        // With play mode off, OnValidate refills the label from the manager's current database,
        // where conversation 1 entry 5 now reads "edited".
        Engine.IsPlaying = false;
        Engine.Send(sign, "OnValidate");
        Assert.Equal("edited", label.text);
    }

    [Fact]
    public void PlatformObjectsTurnMobileOnesOnAndStandaloneOnesOff()
    {
        GameObject standalone = null, mobile = null;
        Engine.Build(() =>
        {
            standalone = Scenes.Obj("Keys");
            mobile = Scenes.Obj("Joystick");
            // The mobile object starts inactive and the standalone one active, so both final
            // states must come from the manager.
            mobile.SetActive(false);
            Scenes.Add<LFPlatformObjectManager>(Scenes.Obj("Platform"), ("standaloneObjects", new[] { standalone }), ("mobileObjects", new[] { mobile }));
        });
        Engine.Frame();
        Assert.False(standalone.activeSelf);
        Assert.True(mobile.activeSelf);
    }

    [Fact]
    public void TriggerListenerPassesAnObjectWalkingIntoIt()
    {
        var entered = new List<Collider2D>();
        BoxCollider2D walker = null;
        Engine.Build(() =>
        {
            var exit = Scenes.Obj("Exit", null, 3);
            Scenes.Box(exit, 1, 2, true);
            exit.AddComponent<TriggerListener>().OnTriggerEnter.AddListener(entered.Add);
            walker = Scenes.Box(Scenes.Obj("Walker"), 1, 2, false);
        });
        Engine.Frame();
        Assert.Empty(entered);
        // Thirty steps of 0.1 move the walker from x 0 to the exit at x 3. A single entry shows
        // the listener passed the walker once, not once for every overlapping frame.
        for (int i = 0; i < 30; i++) { walker.transform.position += new Vector3(0.1f, 0); Engine.Frame(); }
        Assert.Equal(new[] { walker }, entered);
    }
}
