/*
 * Polls a set of rebindable key and mouse bindings once per frame and raises a static event for
 * each one. Update calls Send once per binding in a fixed order. Send skips any binding whose
 * event has no subscribers and uses MouseButton to decide whether the mouse or the key API is
 * read. Because the events are static, every active InputManager component raises them, so two in
 * one scene send each status twice per frame.
 */
using System;
using UnityEngine;

namespace SME
{
    /// <summary>
    /// Turns the editor's keys and mouse buttons into static events. Each frame a binding sends Down
    /// on the frame it goes down, Hold on the later frames it stays down, and Up on release.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
        /// <summary>
        /// In one frame a binding gets at most one of Down or Hold, and Up can follow either one in
        /// the same call.
        /// </summary>
        public enum ButtonStatus
        {
            Down,
            Hold,
            Up
        }

        /// <summary>
        /// Static events keep their handlers until they are removed, even after the subscribing
        /// object is destroyed.
        /// </summary>
        public static event Action<ButtonStatus> selectObjectEvent;
        public static event Action<ButtonStatus> rotateLeftEvent;
        public static event Action<ButtonStatus> rotateRightEvent;
        public static event Action<ButtonStatus> rotateUpEvent;
        public static event Action<ButtonStatus> rotateDownEvent;
        public static event Action<ButtonStatus> settingsMenuToggleEvent;
        public static event Action<ButtonStatus> viewModeEvent;
        public static event Action<ButtonStatus> editModeEvent;
        public static event Action<ButtonStatus> deleteModeEvent;
        public static event Action<ButtonStatus> moveModeEvent;
        public static event Action<ButtonStatus> rotateModeEvent;
        public static event Action<ButtonStatus> focusOnObjectEvent;
        public static event Action<ButtonStatus> rotateCameraEvent;
        public static event Action<ButtonStatus> panCameraEvent;

        // Mouse0..Mouse2 are read as mouse buttons 0..2
        public KeyCode selectObject = KeyCode.Mouse0;
        public KeyCode rotateLeft = KeyCode.Q;
        public KeyCode rotateRight = KeyCode.E;
        public KeyCode rotateUp = KeyCode.R;
        public KeyCode rotateDown = KeyCode.F;
        public KeyCode settingsMenuToggle = KeyCode.Escape;
        public KeyCode viewMode = KeyCode.Alpha1;
        public KeyCode editMode = KeyCode.Alpha2;
        public KeyCode deleteMode = KeyCode.Alpha3;
        public KeyCode moveMode = KeyCode.Alpha4;
        public KeyCode rotateMode = KeyCode.Alpha5;
        public KeyCode focusOnObject = KeyCode.C;
        public KeyCode rotateCamera = KeyCode.Mouse1;
        /// <summary>
        /// The public bindings can be changed in the inspector, and Send reads them again every
        /// frame.
        /// </summary>
        public KeyCode panCamera = KeyCode.Mouse2;

        /// <summary>
        /// Events are raised in this order, so a handler earlier in the list runs before the later
        /// bindings are read.
        /// </summary>
        private void Update()
        {
            Send(selectObjectEvent, selectObject);
            Send(rotateLeftEvent, rotateLeft);
            Send(rotateRightEvent, rotateRight);
            Send(rotateUpEvent, rotateUp);
            Send(rotateDownEvent, rotateDown);
            Send(settingsMenuToggleEvent, settingsMenuToggle);
            Send(viewModeEvent, viewMode);
            Send(editModeEvent, editMode);
            Send(deleteModeEvent, deleteMode);
            Send(moveModeEvent, moveMode);
            Send(rotateModeEvent, rotateMode);
            Send(focusOnObjectEvent, focusOnObject);
            Send(rotateCameraEvent, rotateCamera);
            Send(panCameraEvent, panCamera);
        }

        /// <summary>
        /// The handler parameter is a copy of the event's delegate taken when the call is made.
        /// Handlers added or removed during this call only take effect from the next Send.
        /// </summary>
        private static void Send(Action<ButtonStatus> handler, KeyCode key)
        {
            if (handler == null)
            {
                return;
            }

            int button = MouseButton(key);
            // Example: Mouse1 maps to 1 and is read with GetMouseButtonDown(1), while Q maps to -1
            // and is read with GetKeyDown(KeyCode.Q).
            bool down = button >= 0 ? Input.GetMouseButtonDown(button) : Input.GetKeyDown(key);
            bool held = button >= 0 ? Input.GetMouseButton(button) : Input.GetKey(key);
            bool up = button >= 0 ? Input.GetMouseButtonUp(button) : Input.GetKeyUp(key);

            // On the press frame held is also true, and the else keeps that frame from sending
            // Hold as well.
            if (down)
            {
                handler(ButtonStatus.Down);
            }
            else if (held)
            {
                handler(ButtonStatus.Hold);
            }

            // A press and release within one frame sends Down then Up
            if (up)
            {
                handler(ButtonStatus.Up);
            }
        }

        /// <summary>
        /// Any other code, including Mouse3 and above, returns -1 and is read through the key API.
        /// </summary>
        private static int MouseButton(KeyCode key)
        {
            if (key == KeyCode.Mouse0)
            {
                return 0;
            }
            if (key == KeyCode.Mouse1)
            {
                return 1;
            }
            if (key == KeyCode.Mouse2)
            {
                return 2;
            }
            return -1;
        }
    }
}
