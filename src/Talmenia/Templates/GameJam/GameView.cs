/*
 * Runs the in-game HUD. Three buttons ask the level manager to go back to the menu, restart the
 * level or skip to the next one, and a touch joystick feeds the shared input manager. Awake must
 * find the joystick before OnEnable adds its value listener, which OnDisable removes again. Each
 * joystick update sends the full vector as movement and turns an upward push into a jump press or
 * release.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
namespace Talmenia.Templates.GameJam
{
    public class GameView : MonoBehaviour
    {

        Transform btnUp;
        Transform btnDown;
        Transform btnLeft;
        Transform btnRight;
        /// <summary>
        /// Cached from InputManager.Instance in Awake, and each joystick update writes jump state
        /// and movement into it.
        /// </summary>
        InputManager recordedInput;

        MMTouchJoystick joystick;

        void Awake()
        {
            transform.Find("BtnReturn").GetComponent<Button>().onClick.AddListener(() =>
            {
                CeLevelManager.Instance.BackToMenu();
            });

            transform.Find("BtnRestart").GetComponent<Button>().onClick.AddListener(() =>
            {
                CeLevelManager.Instance.Restart();
            });

            transform.Find("BtnSkip").GetComponent<Button>().onClick.AddListener(() =>
            {
                CeLevelManager.Instance.LoadNextLevel(true);
            });

            recordedInput = InputManager.Instance;

            joystick = transform.Find("Joystick/Knob").GetComponent<MMTouchJoystick>();
            joystick.transform.parent.gameObject.SetActive(true);
        }

        void OnEnable(){
            // Awake runs before OnEnable, so the joystick is already assigned when this listener
            // is added.
            joystick.JoystickValue.AddListener(OnJoystickDrag);
        }

        void OnDisable(){
            joystick.JoystickValue.RemoveListener(OnJoystickDrag);
        }

        public void OnJoystickDrag(Vector2 joystickValue){
            var jumpButtonState = recordedInput.JumpButton.State.CurrentState;
            // For a value of (0.2, 0.7), y is at least 0.5, so jump goes down. It goes down only
            // if it is not already down or pressed, so holding the stick up does not fire jump
            // again. Below 0.5, jump is released only while it is still held.
            if(joystickValue.y >= 0.5f)
            {
                if(jumpButtonState != MMInput.ButtonStates.ButtonDown && jumpButtonState != MMInput.ButtonStates.ButtonPressed){
                    recordedInput.JumpButton.TriggerButtonDown();
                }
            }
            else
            {
                if(jumpButtonState != MMInput.ButtonStates.Off && jumpButtonState != MMInput.ButtonStates.ButtonUp){
                    recordedInput.JumpButton.TriggerButtonUp();
                }
            }
            // The whole vector, y included, goes to movement, so pushing up to jump also moves
            // vertically.
            recordedInput.SetMovement(joystickValue);
        }
    }
}
