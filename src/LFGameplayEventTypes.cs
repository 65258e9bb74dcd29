/// <summary>
/// Names four gameplay moments: a level completed or failed, and a thought drag starting or ending.
/// </summary>
public enum LFGameplayEventTypes
{
    LevelComplete,
    LevelFailed,
    ThoughtDragStart,
    ThoughtDragEnd
}
