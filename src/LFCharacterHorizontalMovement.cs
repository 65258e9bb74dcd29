/*
 * Drives horizontal movement on each call. It reads the horizontal input, turns the character to
 * face it, updates the walking, idle and falling states, and converts the input into a horizontal
 * force on the controller. Paused characters pass the first gate but get no input-driven movement.
 * Dashing skips everything after facing, so the dash keeps control of speed.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class LFCharacterHorizontalMovement : CharacterHorizontalMovement
{
    protected override void HandleHorizontalMovement() {

	    if ((_movement.CurrentState != CharacterStates.MovementStates.Walking) && (_startFeedbackIsPlaying))
	    {
		    StopStartFeedbacks ();
	    }

	    // Gripping exits here, while Paused is let through so the airborne branch below can keep
	    // the current velocity.
	    if (!AbilityPermitted   // if the ability is not permitted
	        || (_condition.CurrentState != CharacterStates.CharacterConditions.Normal 
	            && _condition.CurrentState != CharacterStates.CharacterConditions.Paused) // or if we're not in normal conditions
	        || (_movement.CurrentState == CharacterStates.MovementStates.Gripping))
	    {
		    // we do nothing and exit
		    return;
	    }

	    CheckJustGotGrounded ();

	    bool flipAuthorized = true;

	    if (MovementForbidden || _condition.CurrentState == CharacterStates.CharacterConditions.Paused)
	    {
		    // When airborne, the controller's current speed times deltaTime replaces the input,
		    // which keeps momentum; when grounded, movement is zeroed.
		    _horizontalMovement = _character.Airborne ? _controller.Speed.x * Time.deltaTime : 0;
		    flipAuthorized = false;
	    }

	    if (!_controller.State.IsGrounded && !AllowFlipInTheAir)
	    {
		    flipAuthorized = false;
	    }
		
	    // if we are pressing right
	    if (_horizontalMovement > InputThreshold)
	    {
		    // we normalize our movement variable
		    _normalizedHorizontalSpeed = _horizontalMovement;
		    if (!_character.IsFacingRight & flipAuthorized)
		    {
			    _character.Flip(false);
		    }
	    }
	    // if we're pressing left
	    else if (_horizontalMovement < -InputThreshold)
	    {
		    // we normalize our movement
		    _normalizedHorizontalSpeed = _horizontalMovement;
		    if (_character.IsFacingRight & flipAuthorized)
		    {
			    _character.Flip(false);
		    }
	    }
	    else 
	    {
		    _normalizedHorizontalSpeed = 0;
	    }

	    // Returns after facing is updated but before any force is set, so the dash alone decides
	    // horizontal speed.
	    if (_movement.CurrentState == CharacterStates.MovementStates.Dashing)
	    {
		    return;
	    }

	    // we handle walk
	    if ( _controller.State.IsGrounded 
	         && (_normalizedHorizontalSpeed != 0) 
	         && ((_movement.CurrentState == CharacterStates.MovementStates.Idle) 
	             || (_movement.CurrentState == CharacterStates.MovementStates.Dangling)
	             || (_movement.CurrentState == CharacterStates.MovementStates.Falling))) 
	    { 
		    _movement.ChangeState(CharacterStates.MovementStates.Walking);
		    PlayAbilityStartFeedbacks(); 
	    }

	    // Landing with zero or downward vertical speed ends the jumping state.
	    if (_controller.State.IsGrounded && _movement.CurrentState == CharacterStates.MovementStates.Jumping && _controller.Speed.y <= 0f)
	    {
		    _movement.ChangeState (CharacterStates.MovementStates.Idle);
	    }

	    if (_movement.CurrentState == CharacterStates.MovementStates.Walking && _normalizedHorizontalSpeed == 0) 
	    { 
		    _movement.ChangeState(CharacterStates.MovementStates.Idle);
		    PlayAbilityStopFeedbacks();
	    }

	    if (!_controller.State.IsGrounded) 
	    {
		    if (( _movement.CurrentState == CharacterStates.MovementStates.Walking ) || (_movement.CurrentState == CharacterStates.MovementStates.Idle))
		    {
			    _movement.ChangeState (CharacterStates.MovementStates.Falling);
		    }
	    }

	    if (InstantAcceleration)
	    {
		    // Snaps partial input to full speed, so 0.3 becomes 1 and -0.3 becomes -1.
		    if (_normalizedHorizontalSpeed > 0)
		    {
			    _normalizedHorizontalSpeed = 1f;
		    }
		    if (_normalizedHorizontalSpeed < 0)
		    {
			    _normalizedHorizontalSpeed = -1f;
		    }
	    }

	    float currentSmooth = _controller.State.IsGrounded ? _controller.Parameters.SpeedAccelerationOnGround : _controller.Parameters.SpeedAccelerationInAir;

	    // we set our horizontalMovement to our current speed
	    float smoothedSpeed = _normalizedHorizontalSpeed * MovementSpeed * _controller.Parameters.SpeedFactor
	                          * MovementSpeedMultiplier * StateSpeedMultiplier * PushSpeedMultiplier;

	    if (InstantAcceleration && _controller.State.IsGrounded)
	    {
		    _horizontalMovementForce = smoothedSpeed;
		    if (Mathf.Abs(_controller.ExternalForce.x) > 0)
		    {
			    // External horizontal force is added on top, so instant ground acceleration does
			    // not erase pushes from elsewhere.
			    _horizontalMovementForce += _controller.ExternalForce.x;
		    }
	    }
	    else
	    {
		    // Moves the current speed part of the way toward the target each frame. For example,
		    // going from 0 toward 6 with deltaTime 0.02 and acceleration 20 gives t = 0.4 and a
		    // result of 2.4.
		    _horizontalMovementForce = Mathf.Lerp(_controller.Speed.x, smoothedSpeed, Time.deltaTime * currentSmooth);
	    }
	    
	    _horizontalMovementForce = HandleFriction(_horizontalMovementForce);

	    _controller.SetHorizontalForce(_horizontalMovementForce);

	    if (_controller.State.IsGrounded)
	    {
		    // Keeps the raw input from the last grounded call.
		    _lastGroundedHorizontalMovement = _horizontalMovement;
	    }
    }

}
