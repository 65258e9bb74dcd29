using UnityEngine;

/// <summary>
/// Marker attribute with no members; it only tags a dialogue entry id field for a custom property
/// drawer to pick up.
/// </summary>
public class LFDialogueEntryPopupAttribute : PropertyAttribute
{
}
