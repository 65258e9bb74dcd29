using PixelCrushers.DialogueSystem;
using UnityEngine;

/// <summary>
/// Holds the scene's dialogue database, which becomes the master database when the scene wakes.
/// </summary>
public class LFDialogueManager : MonoBehaviour
{
    [SerializeField]
    protected DialogueDatabase database;

    public DialogueDatabase Database { get { return database; } }
    public static DialogueDatabase MasterDatabase { get; protected set; }

    protected virtual void Awake()
    {
        MasterDatabase = database;
    }
}
