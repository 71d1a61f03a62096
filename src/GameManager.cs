/*
 * Keeps a list of registered door objects and relays lever, gate, diamond and moved-object events
 * between this client and its peer. A local lever switch activates or deactivates each registered
 * door whose name carries the lever's colour, and can forward that colour through
 * MultiplayerHandler. Peer-side calls instead look up matching levers, diamonds or objects in the
 * loaded scene by name. Gate state is held only as the two flags on MultiplayerHandler, and every
 * colour match rests on ColorOf.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// Links levers and doors by colour (the second '_' field of their names) and applies what the
    /// peer did to this client's level.
    /// </summary>
    public class GameManager : PersistentSingleton<GameManager>
    {
        public CharacterBehavior Player;

        /// <summary>
        /// Registered door objects; destroyed ones compare equal to null in Unity and are pruned
        /// before each use, so a destroyed door drops out without an unregister call.
        /// </summary>
        private List<GameObject> doors = new List<GameObject>();

        public void RegisterDoorInstance(GameObject door)
        {
            // Pruning first keeps dead entries from piling up, and the Contains check makes
            // registering the same door twice harmless.
            doors.RemoveAll(a => a == null);
            if (!doors.Contains(door)) {
                doors.Add(door);
            }
        }

        public void LeverActivated(string leverName, bool send)
        {
            string color = ColorOf(leverName);
            foreach (TriggerableBlockController door in DoorsWithColor(color)) {
                door.Activate();
            }
            // Only the colour goes to the peer, not the lever name, so the other side matches by
            // colour alone.
            if (send) {
                MultiplayerHandler.Instance.SendActivateObjectsWithColor(color);
            }
        }

        public void LeverDeactivated(string leverName, bool send)
        {
            string color = ColorOf(leverName);
            foreach (TriggerableBlockController door in DoorsWithColor(color)) {
                door.Deactivate();
            }
            if (send) {
                MultiplayerHandler.Instance.SendDeactivateObjectsWithColor(color);
            }
        }

        public void PeerLeverActivated(string color)
        {
            // Scans the scene's PushoverController objects on each call instead of keeping a lever
            // list, and passes false for both of Activated's flags.
            foreach (PushoverController lever in FindObjectsOfType<PushoverController>()) {
                if (ColorOf(lever.gameObject.name) == color) {
                    lever.Activated(false, false);
                }
            }
        }

        public void PeerLeverDeactivated(string color)
        {
            foreach (PushoverController lever in FindObjectsOfType<PushoverController>()) {
                if (ColorOf(lever.gameObject.name) == color) {
                    lever.Deactivated(false, false);
                }
            }
        }

        public void PeerGateOpened(string color)
        {
            SetGate(color, true);
        }

        public void PeerGateClosed(string color)
        {
            SetGate(color, false);
        }

        public void PeerCollectedDiamond(string diamondName)
        {
            // GameObject.Find matches by name among active objects, so diamond names must be
            // unique; a name that is not found, such as one already gone here, is skipped.
            GameObject diamond = GameObject.Find(diamondName);
            if (diamond != null) {
                Destroy(diamond);
            }
        }

        public void PeerObjectMoved(MovingObjectMessage message)
        {
            GameObject go = GameObject.Find(message.Name);
            if (go != null) {
                // The message carries x and y only; the object keeps its depth.
                go.transform.position = new Vector3(message.Position.x, message.Position.y, go.transform.position.z);
            }
        }

        /// <summary>
        /// Only "Red" and "Blue" map to a flag; any other colour, including the empty string from a
        /// name with no '_', changes nothing.
        /// </summary>
        private void SetGate(string color, bool opened)
        {
            if (color == "Red") {
                MultiplayerHandler.Instance.RedGateOpened = opened;
            } else if (color == "Blue") {
                MultiplayerHandler.Instance.BlueGateOpened = opened;
            }
        }

        /// <summary>
        /// Takes the second '_'-separated field: "Lever_Red_2" gives "Red", while "Door" (no '_')
        /// and "Lever__1" both give an empty string.
        /// </summary>
        private static string ColorOf(string objectName)
        {
            string[] parts = objectName.Split('_');
            return parts.Length > 1 ? parts[1] : string.Empty;
        }

        /// <summary>
        /// Runs lazily, so the pruning happens when enumeration starts; looping over a copy leaves
        /// the list itself untouched while doors are yielded.
        /// </summary>
        private IEnumerable<TriggerableBlockController> DoorsWithColor(string color)
        {
            doors.RemoveAll(a => a == null);
            foreach (GameObject door in doors.ToArray()) {
                if (ColorOf(door.name) == color) {
                    yield return door.GetComponent<TriggerableBlockController>();
                }
            }
        }
    }
}
