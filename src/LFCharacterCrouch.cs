/*
 * Changes crouching so that a gripping character cannot crouch, crawling takes over only when it
 * is authorized, and a character that may not crawl is held still while crouched. Entering and
 * leaving crouch are checked separately, and DetermineState switches between crouching and
 * crawling as horizontal input changes.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class LFCharacterCrouch : CharacterCrouch
{
    protected override void Crouch()
    {
		if (!AbilityPermitted
		    || (_condition.CurrentState != CharacterStates.CharacterConditions.Normal)
		    || (!_controller.State.IsGrounded)
		    || (_movement.CurrentState == CharacterStates.MovementStates.Gripping)) //这里用于解决蹲下状态中跳不起来
		{
			return;
		}

		if (!CanCrouchWhileMoving && Mathf.Abs(_horizontalInput) > _inputManager.Threshold.x)
		{
			return;
		}

		if ((_movement.CurrentState != CharacterStates.MovementStates.Crouching) && (_movement.CurrentState != CharacterStates.MovementStates.Crawling))
		{
			// Start feedbacks play only on the way into crouch, not on every call made while
			// already crouching or crawling.
			PlayAbilityStartFeedbacks();
		}

		_movement.ChangeState(CharacterStates.MovementStates.Crouching);

		// Any nonzero horizontal input counts here, even input below the threshold, so crawling
		// can replace crouching in the same call.
		if ((Mathf.Abs(_horizontalInput) > 0) && (CrawlAuthorized))
		{
			_movement.ChangeState(CharacterStates.MovementStates.Crawling);
		}

		if (ResizeColliderWhenCrouched)
		{
			_controller.ResizeCollider(CrouchedBoxColliderSize);
			// Rays are recalculated after about ten frames' worth of time, for example 10 × 0.0167
			// s ≈ 0.17 s at 60 fps.
			Invoke("RecalculateRays", Time.deltaTime * 10);
		}

		if (_characterHorizontalMovement != null)
		{
			_characterHorizontalMovement.MovementSpeed = CrawlSpeed;
		}

		// Overrides the crawl speed set just above, so a character that may not crawl stays in
		// place while crouched.
		if (!CrawlAuthorized && _characterHorizontalMovement != null)
		{
			_characterHorizontalMovement.MovementSpeed = 0;
		}
    }
    /// <summary>
    /// With no input manager this exits crouch and stops there, as the checks below read its
    /// threshold.
    /// </summary>
    protected override void CheckExitCrouch()
    {
		if (_inputManager == null)
		{
			ExitCrouch();
			return;
		}
        
		// if we're crouching of crawling
		if ((_movement.CurrentState == CharacterStates.MovementStates.Crouching) || (_movement.CurrentState == CharacterStates.MovementStates.Crawling))
		{
			// Leaves crouch when airborne, or when down input is no longer held past the threshold
			// while the condition is Normal.
			if ((!_controller.State.IsGrounded) || ((_verticalInput >= -_inputManager.Threshold.y) && (_condition.CurrentState == CharacterStates.CharacterConditions.Normal)))
			{
				ExitCrouch();
			}
		}

		if (_wasInATunnelLastFrame && _movement.CurrentState == CharacterStates.MovementStates.Pushing)
		{
			if ((!_controller.State.IsGrounded) || ((_verticalInput >= -_inputManager.Threshold.y) && (_condition.CurrentState == CharacterStates.CharacterConditions.Normal)))
			{
				ExitCrouch();
			}
		}
    }

    protected override void DetermineState()
    {
        // While paused, the crouch or crawl state is left as it is.
        if (_condition.CurrentState == CharacterStates.CharacterConditions.Paused)
		{
			return;
		}

		// we determine the state we should be in 
		if ((_movement.CurrentState == CharacterStates.MovementStates.Crouching) || (_movement.CurrentState == CharacterStates.MovementStates.Crawling))
		{
			if ((Mathf.Abs(_horizontalInput) > 0) && (CrawlAuthorized))
			{
				_movement.ChangeState(CharacterStates.MovementStates.Crawling);
				return;
			}
			else
			{
				_movement.ChangeState(CharacterStates.MovementStates.Crouching);
			}
		}
    }
}
