// Stand-in for the Corgi Engine (MoreMountains.Tools, MoreMountains.Feedbacks,
// MoreMountains.CorgiEngine): not the engine, a plain version of the parts this project's scripts
// extend, running their overrides where the engine runs them. Characters move on flat ground at their
// starting height, with gravity; no collisions, feedbacks or animation.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.Tools
{
    public class MMSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        /// <summary>The scene's instance, created when there is none.</summary>
        public static T Instance => _instance != null ? _instance : _instance = FindOrCreate();

        internal static T FindOrCreate()
        {
            T found = FindObjectOfType<T>();
            return found != null ? found : new GameObject(typeof(T).Name).AddComponent<T>();
        }

        protected virtual void Awake() { _instance = this as T; }
    }

    /// <summary>The first instance is kept across scenes; a later one destroys its GameObject.</summary>
    public class MMPersistentSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        public static T Instance => _instance != null ? _instance : _instance = MMSingleton<T>.FindOrCreate();

        protected virtual void Awake()
        {
            if (_instance == null || _instance == this)
            {
                _instance = this as T;
                DontDestroyOnLoad(gameObject);
            }
            else Destroy(gameObject);
        }
    }

    public interface MMEventListener<T>
    {
        void OnMMEvent(T eventType);
    }

    public static class MMEventManager
    {
        static readonly Dictionary<System.Type, List<object>> listeners = new Dictionary<System.Type, List<object>>();

        static List<object> For<T>() =>
            listeners.TryGetValue(typeof(T), out var list) ? list : listeners[typeof(T)] = new List<object>();

        public static void TriggerEvent<T>(T newEvent) where T : struct
        {
            foreach (MMEventListener<T> listener in For<T>().ToList()) listener.OnMMEvent(newEvent);
        }

        public static void MMEventStartListening<T>(this MMEventListener<T> caller) where T : struct => For<T>().Add(caller);
        public static void MMEventStopListening<T>(this MMEventListener<T> caller) where T : struct => For<T>().Remove(caller);
        internal static void Clear() => listeners.Clear();
    }

    public struct MMGameEvent { }

    public class MMStateMachine<T> where T : struct
    {
        public T CurrentState { get; protected set; }
        /// <summary>
        /// This only stores the new state; the library's state machine also records the previous
        /// state and can raise a change event.
        /// </summary>
        public virtual void ChangeState(T newState) => CurrentState = newState;
    }

    public static class MMInput
    {
        public enum ButtonStates { Off, ButtonDown, ButtonPressed, ButtonUp }

        public class IMButton
        {
            public MMStateMachine<ButtonStates> State { get; } = new MMStateMachine<ButtonStates>();
            public void TriggerButtonDown() => State.ChangeState(ButtonStates.ButtonDown);
            public void TriggerButtonUp() => State.ChangeState(ButtonStates.ButtonUp);

            /// <summary>At the end of a frame a press becomes held and a release becomes off.</summary>
            internal void EndFrame()
            {
                if (State.CurrentState == ButtonStates.ButtonDown) State.ChangeState(ButtonStates.ButtonPressed);
                if (State.CurrentState == ButtonStates.ButtonUp) State.ChangeState(ButtonStates.Off);
            }
        }
    }

    public class MMTouchJoystick : MonoBehaviour
    {
        public class JoystickEvent : UnityEvent<Vector2> { }
        public JoystickEvent JoystickValue;
    }
}

namespace MoreMountains.Feedbacks
{
    public class TimeScaleProperties { }

    public class MMTimeManager : MonoBehaviour
    {
        public float NormalTimescale = 1f;
        public float TargetTimeScale = 1f;
        protected Stack<TimeScaleProperties> _timeScaleProperties;
        protected float _initialFixedDeltaTime;
        protected float _initialMaximumDeltaTime;

        protected virtual void Start() { Initialization(); }

        /// <summary>
        /// This is empty in the stub, so the initial delta times stay 0; the library's version
        /// records Time.fixedDeltaTime and Time.maximumDeltaTime here and applies NormalTimescale.
        /// </summary>
        public virtual void Initialization() { }

        protected virtual void ApplyTimeScale(float newValue)
        {
            Time.timeScale = newValue;
            if (newValue != 0) Time.fixedDeltaTime = _initialFixedDeltaTime * newValue;
            Time.maximumDeltaTime = _initialMaximumDeltaTime * newValue;
        }
    }
}

namespace MoreMountains.CorgiEngine
{
    using MoreMountains.Tools;

    public enum PauseMethods { PauseMenu, NoPauseMenu }
    public struct CorgiEngineEvent { }
    public struct CorgiEnginePointsEvent { }

    /// <summary>Pause and UnPause only mark the game paused.</summary>
    public class GameManager : MMPersistentSingleton<GameManager>
    {
        public bool Paused { get; protected set; }
        /// <summary>
        /// The library's Pause also freezes time by setting the time scale to 0; here
        /// Time.timeScale is left unchanged.
        /// </summary>
        public virtual void Pause(PauseMethods pauseMethod = PauseMethods.PauseMenu) => Paused = true;
        public virtual void UnPause(PauseMethods restoreMethod = PauseMethods.PauseMenu) => Paused = false;
        public virtual void OnMMEvent(MMGameEvent gameEvent) { }
        public virtual void OnMMEvent(CorgiEngineEvent engineEvent) { }
        public virtual void OnMMEvent(CorgiEnginePointsEvent pointsEvent) { }
    }

    public class InputManager : MMSingleton<InputManager>
    {
        public Vector2 Threshold = new Vector2(0.1f, 0.4f);
        public MMInput.IMButton JumpButton { get; protected set; } = new MMInput.IMButton();
        public Vector2 PrimaryMovement { get; protected set; }
        public virtual void SetMovement(Vector2 movement) => PrimaryMovement = movement;
        protected virtual void LateUpdate() => JumpButton.EndFrame();
    }

    public class CharacterStates
    {
        public enum CharacterConditions { Normal, Paused }
        public enum MovementStates { Idle, Walking, Falling, Jumping, Crouching, Crawling, Dashing, Gripping, Dangling, Pushing }
    }

    /// <summary>Each frame every enabled ability reads the input, handles it, then processes itself.</summary>
    public class Character : MonoBehaviour
    {
        public MMStateMachine<CharacterStates.MovementStates> MovementState;
        public MMStateMachine<CharacterStates.CharacterConditions> ConditionState;
        public Animator _animator;
        public bool IsFacingRight { get; protected set; } = true;
        public bool Airborne => !GetComponent<CorgiController>().State.IsGrounded;

        protected virtual void Awake()
        {
            MovementState = new MMStateMachine<CharacterStates.MovementStates>();
            ConditionState = new MMStateMachine<CharacterStates.CharacterConditions>();
            _animator = GetComponent<Animator>();
        }

        protected virtual void Update()
        {
            // Each ability here handles its input and then processes itself before the next
            // ability starts. Corgi Engine first runs input handling for all abilities and then
            // processes them all.
            foreach (var ability in gameObject.components.OfType<CharacterAbility>().ToList())
                if (ability.enabled && ability.started) ability.EveryFrame();
        }

        public virtual void Flip(bool IgnoreFlipOnDirectionChange = false) => IsFacingRight = !IsFacingRight;
    }

    public class CharacterAbility : MonoBehaviour
    {
        protected Character _character;
        protected CorgiController _controller;
        protected InputManager _inputManager;
        protected CharacterHorizontalMovement _characterHorizontalMovement;
        protected MMStateMachine<CharacterStates.MovementStates> _movement;
        protected MMStateMachine<CharacterStates.CharacterConditions> _condition;
        protected float _horizontalInput;
        protected float _verticalInput;
        protected bool _startFeedbackIsPlaying;
        public bool AbilityPermitted => enabled;

        protected virtual void Start() { Initialization(); }

        protected virtual void Initialization()
        {
            _character = GetComponent<Character>();
            _controller = GetComponent<CorgiController>();
            _characterHorizontalMovement = GetComponent<CharacterHorizontalMovement>();
            _inputManager = InputManager.Instance;
            _movement = _character.MovementState;
            _condition = _character.ConditionState;
        }

        internal void EveryFrame()
        {
            _horizontalInput = _inputManager.PrimaryMovement.x;
            _verticalInput = _inputManager.PrimaryMovement.y;
            HandleInput();
            ProcessAbility();
        }

        protected virtual void HandleInput() { }
        public virtual void ProcessAbility() { }
        protected virtual void PlayAbilityStartFeedbacks() { }
        protected virtual void PlayAbilityStopFeedbacks() { }
        protected virtual void StopStartFeedbacks() { }
    }

    public class CharacterHorizontalMovement : CharacterAbility
    {
        public float WalkSpeed = 6f;
        public float InputThreshold = 0.1f;
        public bool AllowFlipInTheAir = true;
        public bool InstantAcceleration;
        public float MovementSpeed { get; set; }
        public float MovementSpeedMultiplier { get; set; } = 1f;
        public float StateSpeedMultiplier { get; set; } = 1f;
        public float PushSpeedMultiplier { get; set; } = 1f;
        public bool MovementForbidden { get; set; }
        protected float _horizontalMovement;
        protected float _normalizedHorizontalSpeed;
        protected float _horizontalMovementForce;
        protected float _lastGroundedHorizontalMovement;

        protected override void Initialization()
        {
            base.Initialization();
            MovementSpeed = WalkSpeed;
        }

        protected override void HandleInput() => _horizontalMovement = _horizontalInput;
        public override void ProcessAbility() => HandleHorizontalMovement();
        /// <summary>
        /// This is empty in the stub, so nothing moves unless a subclass sets the controller's
        /// horizontal force; the library's version computes the speed and applies it.
        /// </summary>
        protected virtual void HandleHorizontalMovement() { }
        protected virtual void CheckJustGotGrounded() { }
        protected virtual float HandleFriction(float force) => force;
    }

    public class CharacterCrouch : CharacterAbility
    {
        public bool CanCrouchWhileMoving = true;
        public bool CrawlAuthorized = true;
        public float CrawlSpeed = 4f;
        public bool ResizeColliderWhenCrouched;
        public Vector2 CrouchedBoxColliderSize = Vector2.one;
        protected bool _wasInATunnelLastFrame;

        /// <summary>Crouches while the movement input points down past the threshold.</summary>
        protected override void HandleInput()
        {
            if (_verticalInput < -_inputManager.Threshold.y) Crouch();
        }

        public override void ProcessAbility()
        {
            DetermineState();
            CheckExitCrouch();
        }

        /// <summary>
        /// This is empty in the stub; the library's Crouch changes the movement state to crouching
        /// and lowers the speed.
        /// </summary>
        protected virtual void Crouch() { }
        protected virtual void DetermineState() { }
        protected virtual void CheckExitCrouch() { }
        protected virtual void RecalculateRays() { }

        protected virtual void ExitCrouch()
        {
            _movement.ChangeState(CharacterStates.MovementStates.Idle);
            if (_characterHorizontalMovement != null) _characterHorizontalMovement.MovementSpeed = _characterHorizontalMovement.WalkSpeed;
        }
    }

    public class CharacterJump : CharacterAbility
    {
        public float JumpHeight = 3f;

        protected override void HandleInput()
        {
            if (_inputManager.JumpButton.State.CurrentState == MMInput.ButtonStates.ButtonDown) JumpStart();
        }

        public virtual void JumpStart()
        {
            if (!EvaluateJumpConditions()) return;
            _movement.ChangeState(CharacterStates.MovementStates.Jumping);
            _controller.SetVerticalForce((float)System.Math.Sqrt(2 * JumpHeight * -_controller.Parameters.Gravity));
        }

        protected virtual bool EvaluateJumpConditions() =>
            AbilityPermitted && _condition.CurrentState == CharacterStates.CharacterConditions.Normal && _controller.State.IsGrounded;
    }

    public class CharacterPause : CharacterAbility
    {
        public virtual void PauseCharacter() => _condition.ChangeState(CharacterStates.CharacterConditions.Paused);
        public virtual void UnPauseCharacter() => _condition.ChangeState(CharacterStates.CharacterConditions.Normal);
    }

    public class CorgiControllerState
    {
        public bool IsGrounded { get; internal set; } = true;
    }

    public class CorgiControllerParameters
    {
        public float Gravity = -30f;
        public float SpeedAccelerationOnGround = 20f;
        public float SpeedAccelerationInAir = 5f;
        public float SpeedFactor = 1f;
    }

    /// <summary>Moves its transform by Speed each frame over flat ground at its starting height.</summary>
    public class CorgiController : MonoBehaviour
    {
        public CorgiControllerState State { get; } = new CorgiControllerState();
        public CorgiControllerParameters Parameters = new CorgiControllerParameters();
        public Vector2 Speed { get; protected set; }
        public Vector2 ExternalForce { get; protected set; }
        float groundY;

        protected virtual void Awake() => groundY = transform.position.y;

        public virtual void SetHorizontalForce(float x) => Speed = new Vector2(x, Speed.y);
        public virtual void SetVerticalForce(float y) => Speed = new Vector2(Speed.x, y);
        public virtual void ResizeCollider(Vector2 newSize) => GetComponent<BoxCollider2D>().size = newSize;

        protected virtual void LateUpdate()
        {
            Vector2 speed = Speed;
            if (!State.IsGrounded || speed.y > 0) speed.y += Parameters.Gravity * Time.deltaTime;
            Vector3 position = transform.position + (Vector3)(speed * Time.deltaTime);
            State.IsGrounded = position.y <= groundY;
            if (State.IsGrounded) { position.y = groundY; speed.y = 0; }
            transform.position = position;
            Speed = speed;
        }
    }
}
