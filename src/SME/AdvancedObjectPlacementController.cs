/*
 * Lets the user pick, drag, rotate, create and delete obstruction objects with one mouse button,
 * according to a State value. While enabled it receives InputManager select events and splits them
 * into down, hold and up handlers. A press grabs an axis of the shown gizmo or selects the
 * obstruction under the cursor, holding drags or turns the selected object along that axis, and
 * release snaps rotation. LateUpdate ties gizmo size to camera distance and moves the highlight
 * box in delete mode. Gizmos and the highlight box are made once on demand and then parked at
 * hidePosition rather than destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SME
{
    //This class has all map creation related methods. Also this class inherits MonoBehaviour class, so it is attachable to an GameObject object.
    public class AdvancedObjectPlacementController : MonoBehaviour
    {


        public GameObject moveGizmoPrefab;
        public GameObject rotateGizmoPrefab;
         /// <summary>
         /// Longest distance, in world units, for every mouse and view ray cast here.
         /// </summary>
         public int maxRayLength = 1000;

        /// <summary>
        /// Gizmo scale per world unit of camera distance; see ScaleMoveGizmo.
        /// </summary>
        [Range(0.1f, 1f)] public float axisGizmoScale = 0.3f;
        [Range(0.1f, 5f)]
        public float rotateSpeed = 2f;
        
        protected State currentState;
        
        /// <summary>
        /// Parking spot far below the scene; hidden gizmos and the highlight box are moved here
        /// instead of being destroyed or deactivated.
        /// </summary>
        protected Vector3 hidePosition = new Vector3(0, -100000, 0);

        /// <summary>
        /// The selected object; gizmos are parented to it, and every drag, rotation and snap acts
        /// on it. Null when nothing is selected.
        /// </summary>
        protected GameObject currentObject;
        protected Obstruction currentObjectObstruction;
        protected PlacementObstruction currentPlacementObstruction;
        protected GameObject highlightObject;
        protected GameObject moveGizmo;
        protected GameObject rotateGizmo;
        
        protected Vector3 lastMousePos;
        /// <summary>
        /// Camera position at the last gizmo rescale. Both gizmos share it, and the Show gizmo
        /// methods reset it to zero to force a fresh rescale.
        /// </summary>
        protected Vector3 lastCameraPos = Vector3.zero;
        
        /// <summary>
        /// Screen position of the object when an axis is grabbed; its z is the depth reused for
        /// every drag step, so the object stays on the same camera plane.
        /// </summary>
        protected Vector3 objectScreenPos;
        /// <summary>
        /// Gap between the object and the cursor's world point at grab time, so dragging keeps the
        /// grab point under the cursor instead of jumping the object's center to it.
        /// </summary>
        protected Vector3 objectOffset;
        
        protected AxisComponent.Axis selectedAxis;
        /// <summary>
        /// Set when a gizmo axis is grabbed and cleared on the next press that releases it; hold
        /// handling does nothing while it is false.
        /// </summary>
        protected bool axisSelected;

        protected virtual void Awake()
        {
            // Starts in viewing, where a press does nothing beyond the UI check.
            currentState = State.viewing;
        }

        protected virtual void OnEnable()
        {
            // Subscribed only while enabled; OnDisable removes the same handler, so a disabled
            // controller gets no clicks.
            InputManager.selectObjectEvent += HandleSelectButtonEvent;
            
        }

        protected virtual void OnDisable()
        {
            InputManager.selectObjectEvent -= HandleSelectButtonEvent;
        }

        protected virtual void HandleSelectButtonEvent(InputManager.ButtonStatus status)
        {
            switch (status)
            {
                case InputManager.ButtonStatus.Down:
                    HandleLeftClickDown();
                    break;
                case InputManager.ButtonStatus.Hold:
                    HandleLeftClickAndHold();
                    break;
                case InputManager.ButtonStatus.Up:
                    HandleLeftClickUp();
                    break;
            }
        }



        protected virtual void HandleLeftClickDown()
        {
            // Presses over UI never reach the scene; they only release a grabbed gizmo axis.
            if (HitUIObject())
            {
                if (currentState == State.moving)
                {
                    DeselectMoveGizmo();
                    axisSelected = false;
                }

                if (currentState == State.rotating)
                {
                    DeselectRotateGizmo();
                    axisSelected = false;
                }

                return;
            }

            if (currentState == State.viewing)
            {

                return;
            }
            
            // Delete mode acts on the object under the cursor without selecting it.
            if (currentState == State.deleting)
            {
                Delete();
                return;
            }

            // Any earlier axis grab is released before the new hit test, so only a newly hit axis
            // stays selected.
            if (currentState == State.moving)
            {
                DeselectMoveGizmo();
                axisSelected = false;
            }

            if (currentState == State.rotating)
            {
                DeselectRotateGizmo();
                axisSelected = false;
            }

            // A gizmo hit keeps the current object and grabs that axis. Anything else drops the
            // current object and tries to select whatever is under the cursor, so clicking empty
            // space leaves nothing selected.
            if (DidHitAxisGizmos())
            {
                SelectAxis();
                axisSelected = true;
                objectScreenPos = Camera.main.WorldToScreenPoint(currentObject.transform.position);
                // Example: object at x=5 and the cursor's world point at the same depth at x=4.5
                // give an offset of 0.5 on x, which MoveObject adds back on every step.
                objectOffset = currentObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y, objectScreenPos.z));

            }
            else
            {
               
                DeselectObject();
                SelectObject();
            }
        }

        protected virtual void HandleLeftClickAndHold()
        {
            if (currentState == State.moving && axisSelected)
            {
                MoveObject();
            }

            if (currentState == State.rotating && axisSelected)
            {
                RotateObject();
            }
        }

        protected virtual void HandleLeftClickUp()
        {
            // Rotation snaps once, on release, so the object turns freely while it is dragged.
            if (currentState == State.rotating && axisSelected && currentObjectObstruction.IsRotationSnapped())
            {
                    SnapRotation();
            }

            lastMousePos = hidePosition;

        }

        protected virtual void LateUpdate()
        {
            // The highlight is shown only in delete mode; viewing parks the box every frame.
            if (currentState == State.viewing)
            {
                HideHighlightObject();
            }
            else if (currentState == State.moving)
            {
                if (currentObject != null)
                {
                    ScaleMoveGizmo();   
                }
            }
            else if (currentState == State.rotating)
            {
                if (currentObject != null)
                {
                    ScaleRotateGizmo();
                }

            }


            else if (currentState == State.deleting)
            {
                // Red at 20% alpha marks the obstruction that a click would delete.
                ShowHighlightObject(new Color(1, 0, 0, 0.2f));
            }
        }

        /// <summary>
        /// Hides the widgets of the state being left and shows the ones the new state needs.
        /// </summary>
        public virtual void SetState(State newState)
        {
            //Hide widgets
            if(currentState == State.viewing || newState == State.viewing)
            {
                HideHighlightObject();
                HideRotateGizmo();
                HideMoveGizmo();
                DeselectObject();
            }

            if (currentState == State.moving)
            {
                HideHighlightObject();
                HideRotateGizmo();
                HideMoveGizmo();
            }

            if (currentState == State.rotating)
            {
               
                HideHighlightObject();
                HideMoveGizmo();
                HideRotateGizmo();
            }

            if (currentState == State.deleting)
            {
                HideHighlightObject();
            }


            // The matching gizmo appears only when an object is already selected; otherwise it
            // waits for SelectObject.
            if (newState == State.moving)
            {
                if (currentObject != null)
                {
                    ShowMoveGizmo(true);
                }
            }
            else if (newState == State.rotating)
            {
                if (currentObject != null)
                {
                    ShowRotateGizmo(true);
                }
            }

            else if (newState == State.deleting)
            {
                // Delete mode works without a selection, so the selection is dropped on entry.
                DeselectObject();
            }

            // Set last because the hide steps above test the old state.
            currentState = newState;
        }

        public State GetState()
        {
            return currentState;
        }

        public GameObject GetCurrentObject()
        {
            return currentObject;
        }

        protected virtual void ScaleMoveGizmo()
        {
            // Recomputed only when the camera has moved since the last rescale, or after a Show
            // gizmo call has reset lastCameraPos.
            if (Camera.main.transform.position != lastCameraPos)
            {
                if (moveGizmo != null)
                {
                    float distance = Vector3.Distance(Camera.main.transform.position, moveGizmo.transform.position);
                    // The scale grows with distance, so the gizmo keeps a similar size on screen;
                    // for example, 20 units away with axisGizmoScale 0.3 gives a scale of 6 on
                    // every axis.
                    moveGizmo.transform.localScale = new Vector3(distance * axisGizmoScale, distance * axisGizmoScale, distance * axisGizmoScale);
                    lastCameraPos = Camera.main.transform.position;
                }
            }
        }

        protected virtual void ScaleRotateGizmo()
        {
            if (Camera.main.transform.position != lastCameraPos)
            {
                if (rotateGizmo != null)
                {
                    float distance = Vector3.Distance(Camera.main.transform.position, rotateGizmo.transform.position);
                    rotateGizmo.transform.localScale = new Vector3(distance * axisGizmoScale, distance * axisGizmoScale, distance * axisGizmoScale);
                    lastCameraPos = Camera.main.transform.position;
                }
            }
        }

        protected virtual bool DidHitAxisGizmos()
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;

            // Casts only against the axis layer, so obstructions in front don't block picking a
            // gizmo axis.
            if (Physics.Raycast(ray, out hitInfo, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.axisLayer)))
            {
                return true;
            }

            return false;
        }
        protected virtual void SelectAxis()
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;

            if( Physics.Raycast(ray, out hitInfo, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.axisLayer)))
            {
                AxisComponent axis = hitInfo.collider.transform.gameObject.GetComponent<AxisComponent>();
                // selectedAxis changes only when the hit collider carries an AxisComponent.
                if( axis != null)
                {
                    axis.SelectAxis();

                    selectedAxis = axis.axis;

                }
            }

        }

        protected virtual void SelectObject()
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;

            if (Physics.Raycast(ray, out hitInfo, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer)))
            {
                // Hits on a Grid object are ignored, so the grid is never selected.
                if (hitInfo.transform.gameObject.GetComponent<Grid>() != null)
                {
                    return;
                }
                HideHighlightObject();
                HideMoveGizmo();
                HideRotateGizmo();
                currentObject = hitInfo.collider.transform.gameObject;
                currentObjectObstruction = currentObject.GetComponent<Obstruction>();

                // PlacementObstruction is added and set up on the first selection only; later
                // selections reuse it, and allowClipping mirrors the obstruction's own overlap
                // setting.
                if (currentObject.GetComponent<PlacementObstruction>() != null)
                {
                    currentPlacementObstruction = currentObject.GetComponent<PlacementObstruction>();
                }
                else
                {
                    currentPlacementObstruction = currentObject.AddComponent<PlacementObstruction>();
                    currentPlacementObstruction.Initialize();
                    currentPlacementObstruction.allowClipping = currentObjectObstruction.AllowOverlappingObstructions();
                }

                currentPlacementObstruction.Select();
                // On the editing layer the object no longer matches obstruction-layer raycasts, so
                // selecting, deleting and highlighting pass through it while it is selected;
                // DeselectObject puts it back.
                currentObject.layer = LayerMask.NameToLayer(SnappyMapEditor.Instance.editingLayer);

                if (currentState == State.moving)
                {
                    ShowMoveGizmo(true);
                }
                else if (currentState == State.rotating)
                {
                    ShowRotateGizmo(true);
                }
            }




        }

        protected virtual void DeselectObject()
        {
            if (currentObject != null)
            {
                currentObject.layer = LayerMask.NameToLayer(SnappyMapEditor.Instance.obstructionLayer);
                currentObject = null;
                currentPlacementObstruction.Deselect();
                HideMoveGizmo();
                HideRotateGizmo();
            }
        }

        protected virtual void MoveObject()
        {
            // Mouse position taken at the depth recorded when the axis was grabbed.
            Vector3 currentPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, objectScreenPos.z);
            Vector3 currentObjectPos = Camera.main.ScreenToWorldPoint(currentPos) + objectOffset;



                // Only the component for the grabbed axis changes; the other two keep the object's
                // current values.
                switch (selectedAxis)
                {
                    case AxisComponent.Axis.X:
                        currentObject.transform.position = new Vector3(currentObjectPos.x, currentObject.transform.position.y, currentObject.transform.position.z);
                        break;
                    case AxisComponent.Axis.Y:
                        currentObject.transform.position = new Vector3(currentObject.transform.position.x, currentObjectPos.y, currentObject.transform.position.z);
                        break;
                    case AxisComponent.Axis.Z:
                        currentObject.transform.position = new Vector3(currentObject.transform.position.x, currentObject.transform.position.y, currentObjectPos.z);
                        break;
                }
                // Snapping runs after every drag step when the obstruction opts in.
                if (currentObjectObstruction.IsSnappedToGrid())
                {
                    currentObjectObstruction.SnapToGrid();
                }

            }

        protected virtual void RotateObject()
        {
            // Horizontal and vertical mouse motion are summed into one angle, so either direction
            // turns the object. Example: Mouse X 1, Mouse Y 0 and rotateSpeed 2 give pivot -2,
            // which is a -2 degree turn about up and a +2 degree turn about right or forward
            // because of the negation.
            float pivot = Input.GetAxis("Mouse X") * -rotateSpeed;
            float tilt = Input.GetAxis("Mouse Y") * -rotateSpeed;

            switch (selectedAxis)
            {
                case AxisComponent.Axis.X:
                    currentObject.transform.Rotate(Vector3.right, -(pivot + tilt));
                    break;
                case AxisComponent.Axis.Y:
                    currentObject.transform.Rotate(Vector3.up, (pivot + tilt));
                    break;
                case AxisComponent.Axis.Z:
                    currentObject.transform.Rotate(Vector3.forward, -(pivot + tilt));
                    break;
            }



        }

        protected virtual void SnapRotation()
        {
            // Each Euler angle is truncated to a whole degree, then rounded to the nearest
            // multiple of the obstruction's snap angle.
            currentObject.transform.eulerAngles = new Vector3(RoundToInterval((int)currentObject.transform.eulerAngles.x, currentObjectObstruction.GetRotationSnapAngle()),
                RoundToInterval((int)currentObject.transform.eulerAngles.y, currentObjectObstruction.GetRotationSnapAngle()), RoundToInterval((int)currentObject.transform.eulerAngles.z, currentObjectObstruction.GetRotationSnapAngle()));
        }

        /// <summary>
        /// Rounds to the nearest multiple of interval, with halves going up. Example with interval
        /// 90: 100 has remainder 10, below 45, giving 90; 50 has remainder 50, giving 90; 135 has
        /// remainder 45, giving 180.
        /// </summary>
        protected static int RoundToInterval(int num, int interval)
        {
            int rem = num % interval;
            return rem >= interval / 2 ? num - rem + interval : num - rem;
        }

        /// <summary>
        /// Spawns the named prefab into the map, selects it and enters moving mode with the move
        /// gizmo attached.
        /// </summary>
        public virtual void CreateObject(string objectName)
        {
            DeselectObject();
            // A name that carries no group falls back to the editor's current prefab group.
            string prefabGroupName = PrefabGroup.GetPrefabGroupFromGameObject(objectName);
            if (prefabGroupName == null)
            {
                prefabGroupName = SnappyMapEditor.Instance.currentPrefabGroup.name;
            }

            GameObject prefab = SnappyMapEditor.Instance.prefabManager.GetMapEditorPrefab(prefabGroupName,
                PrefabGroup.GetGameObjectNameWithoutPrefabGroup(objectName));


            if (prefab == null)
            {
                Debug.LogError("Object " + objectName + " does not seem to exist");
                SetState(State.viewing);
                return;
            }


            Vector3 placedObjectPos = Vector3.zero;
            // The spawn point is where the ray through the view center hits an obstruction, or the
            // world origin if nothing is hit.
            var ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0.5f));
            RaycastHit hitInfo;

            if (Physics.Raycast(ray, out hitInfo, maxRayLength,LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer)))
            {
                placedObjectPos = hitInfo.point;
            }

            HideHighlightObject();
            HideMoveGizmo();
            HideRotateGizmo();
            // The state is set before the new piece is held, so leaving viewing does not deselect it.
            SetState(State.moving);
            currentObject = prefab.Instantiate(placedObjectPos, Vector3.zero);
            currentObject.name = PrefabGroup.GetGameObjectNameWithPrefabGroup(prefabGroupName, currentObject);
            currentObjectObstruction = currentObject.GetComponent<Obstruction>();

            currentPlacementObstruction = currentObject.AddComponent<PlacementObstruction>();
            currentPlacementObstruction.Initialize();
            currentPlacementObstruction.allowClipping = currentObjectObstruction.AllowOverlappingObstructions();

            currentObject.layer = LayerMask.NameToLayer(SnappyMapEditor.Instance.editingLayer);
            // Parented under the map root so that it becomes part of the map.
            currentObject.transform.parent = SnappyMapEditor.Instance.mapManager.GetMapRoot().transform;

            // The height is cast to int, so any height from 1 up to just below 2 is left as it is;
            // other heights lift the object by half, e.g. a height of 3 adds 1.5.
            if ((int)currentObjectObstruction.GetDimensions().y !=1)
            {
                currentObject.transform.position += new Vector3(0, currentObjectObstruction.GetDimensions().y/2, 0);

            }

            ShowMoveGizmo(true);
        }

        protected virtual void Delete()
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;

            if (Physics.Raycast(ray, out hitInfo, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer)))
            {
                // Grid objects are never deleted.
                if (hitInfo.transform.gameObject.GetComponent<Grid>() != null)
                {
                    return;
                }
                // Destroys the GameObject that owns the hit collider.
                Destroy(hitInfo.collider.gameObject);
                HideHighlightObject();
            }
        }

        /// <summary>
        /// Fits the highlight box to the obstruction under the cursor; LateUpdate calls it every
        /// frame in delete mode.
        /// </summary>
        protected virtual void ShowHighlightObject (Color color)
        {
            if (highlightObject == null)
            {
                highlightObject = CreateHighlightObject();
            }
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;

            if (Physics.Raycast(ray, out hitInfo, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer)))
            {
                if (hitInfo.transform.gameObject.GetComponent<Grid>() != null)
                {
                    
                    // Hovering the grid hides the box; hovering something without an Obstruction
                    // leaves the box where it was.
                    HideHighlightObject();
                    return;
                }
                Obstruction obstruction = hitInfo.collider.gameObject.GetComponent<Obstruction>();

                if (obstruction != null)
                {
                    highlightObject.transform.position = obstruction.transform.position;
                    highlightObject.transform.rotation = obstruction.transform.rotation;
                    // Sized to the obstruction's dimensions plus 0.1 on every axis, so the box
                    // shows around the object's faces.
                    highlightObject.transform.localScale = obstruction.GetDimensions() + new Vector3(0.1f, 0.1f, 0.1f);
                    highlightObject.GetComponent<Renderer>().material.color = color;
                }

            }

        }

        protected virtual void HideHighlightObject()
        {
            if (highlightObject != null)
            {
                highlightObject.transform.position = hidePosition;
            }
        }

        /// <summary>
        /// Needs a selected object, since the gizmo is parented to it.
        /// </summary>
        protected virtual void ShowMoveGizmo(bool forceRescale = false)
        {
            if (moveGizmo == null)
            {
                moveGizmo = CreateMoveGizmo();
            }

            if (forceRescale)
            {
                // Zero makes the next ScaleMoveGizmo call see a camera move and recompute the
                // scale.
                lastCameraPos = Vector3.zero;
            }
            // As a child at local zero, the gizmo follows the object while it is dragged.
            moveGizmo.transform.parent = currentObject.transform;
            moveGizmo.transform.localPosition = Vector3.zero;

        }

        protected virtual void HideMoveGizmo()
        {
            if (moveGizmo != null)
            {
                // Unparented first, so localPosition equals world position and the gizmo lands at
                // hidePosition.
                moveGizmo.transform.parent = null;
                moveGizmo.transform.localPosition = hidePosition;
            }
        }

        protected virtual void DeselectMoveGizmo()
        {
            if (moveGizmo != null)
            {
                // Calls DeselectAxis on every script of the gizmo and its children that defines
                // it.
                moveGizmo.BroadcastMessage("DeselectAxis");
            }
        }

        protected virtual void ShowRotateGizmo(bool forceRescale = false)
        {
            if (rotateGizmo == null)
            {
                rotateGizmo = CreateRotateGizmo();
            }

            if (forceRescale)
            {
                lastCameraPos = Vector3.zero;
            }
            rotateGizmo.transform.parent = currentObject.transform;
            rotateGizmo.transform.localPosition = Vector3.zero;
            // A zeroed local rotation lines the rotate gizmo up with the object's own axes.
            rotateGizmo.transform.localEulerAngles = Vector3.zero;

        }

        protected virtual void HideRotateGizmo()
        {
            if (rotateGizmo != null)
            {
                rotateGizmo.transform.parent = null;
                rotateGizmo.transform.localPosition = hidePosition;
            }
        }

        protected virtual void DeselectRotateGizmo()
        {
            if (rotateGizmo != null)
            {
                rotateGizmo.BroadcastMessage("DeselectAxis");
            }
        }

        protected virtual GameObject CreateHighlightObject()
        {
            GameObject highlightObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
            highlightObj.name = "Highlight Object";
            highlightObj.transform.position = new Vector3(0, -int.MaxValue, 0);
            // The collider is turned off so the box never blocks the mouse rays.
            highlightObj.GetComponent<BoxCollider>().enabled = false;
            // Its own material with a transparent shader, so the alpha in the colors set later
            // makes the box see-through.
            Material material = new Material(Shader.Find("Transparent/Diffuse"));
            material.color = new Color(0,0,1,0.2f);
            highlightObj.GetComponent<Renderer>().material = material;
            return highlightObj;
        }

        protected virtual GameObject CreateMoveGizmo()
        {
            // Spawned far below the scene; ShowMoveGizmo moves it into place.
            return Instantiate(moveGizmoPrefab, new Vector3(0, -int.MaxValue, 0), Quaternion.identity);
        }

        protected virtual GameObject CreateRotateGizmo()
        {
                return Instantiate(rotateGizmoPrefab, new Vector3(0, -int.MaxValue, 0), Quaternion.identity);
        }

        protected virtual bool HitUIObject()
        {
            // True while the pointer is over an object handled by the current EventSystem, such as
            // a UI element.
            return EventSystem.current.IsPointerOverGameObject();
        }

        /// <summary>
        /// Decides which mouse actions apply; see HandleLeftClickDown, HandleLeftClickAndHold and
        /// LateUpdate.
        /// </summary>
        public enum State
        {
            moving,
            rotating,
            deleting,
            viewing
        }
    }
}
