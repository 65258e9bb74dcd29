/*
 * Ties pausing to player control. A paused character moves to the Enemies layer and loses
 * UnderControlled, and an unpaused one moves to the Player layer and regains it.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class LFCharacterPause:CharacterPause
{
    protected override void Initialization()
    {
        base.Initialization();
        // The starting pause state follows the UnderControlled flag as it stands at
        // initialization.
        if ((_character as LFCharacter).UnderControlled)
        {
            UnPauseCharacter();
            return;
        }
        PauseCharacter();
    }

    /// <summary>
    /// Left empty so that pause input does not toggle pausing.
    /// </summary>
    protected override  void HandleInput()
    {

    }

    public override void PauseCharacter()
    {
        if(_character==null) return;
        base.PauseCharacter();
        ((LFController)_controller).ChangeLayer(LayerMask.NameToLayer("Enemies"));
        ((LFCharacter)_character).UnderControlled = false;
    }

    public override void UnPauseCharacter()
    {
        if(_character==null) return;
        base.UnPauseCharacter();
        ((LFController)_controller).ChangeLayer(LayerMask.NameToLayer("Player"));
        ((LFCharacter)_character).UnderControlled = true;
    }
}
