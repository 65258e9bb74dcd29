using UnityEngine;

/// <summary>
/// Marker attribute with no members; it only tags a conversation id field for a custom property
/// drawer to pick up.
/// </summary>
public class LFConversationPopupAttribute : PropertyAttribute
{
}
