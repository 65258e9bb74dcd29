using MoreMountains.CorgiEngine;

public class LFCharacter : Character
{
    /// <summary>
    /// True for the character the player controls; parked characters are not under control.
    /// </summary>
    public bool UnderControlled;
    /// <summary>
    /// True while scripted movement, such as a walk-back, drives the character.
    /// </summary>
    public bool Acting;
}
