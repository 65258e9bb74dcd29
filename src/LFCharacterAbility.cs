/*
 * Gives derived abilities the owning character as an LFCharacter, cached after base setup, or null
 * when it is another type.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class LFCharacterAbility : CharacterAbility
{
    protected LFCharacter _lfCharacter;

    protected override void Initialization()
    {
        base.Initialization();
        _lfCharacter = _character as LFCharacter;
    }
}
