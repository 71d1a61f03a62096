/*
 * Drives mouse-based placement of map pieces through four states: viewing, placing, editing and
 * deleting. CreateObject spawns a ghost copy of a prefab on the editing layer and enters placing.
 * Update then moves the ghost each frame to sit flush against the face of the obstruction under
 * the cursor, and a click drops it on the obstruction layer under the map root and spawns the next
 * copy. In editing, a click picks up the hovered piece by hiding it and spawning a copy in its
 * place. Placing that copy destroys the original and returns to editing, while leaving placing
 * some other way restores the original. A translucent highlight cube marks the hovered piece while
 * editing or deleting, and input arrives through static InputManager events that are subscribed
 * only while this component is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SME
{
    public class SimpleObjectPlacementController : MonoBehaviour
    {
        public enum State
        {
            placing,
            editing,
            deleting,
            viewing
        }

        /// <summary>
        /// Maximum distance for every raycast made in this class.
        /// </summary>
        public int maxRayLength = 1000;
        /// <summary>
        /// A point far below the map. Ghosts spawn here, and the highlight cube is parked here
        /// rather than disabled, so the same cube can be reused.
        /// </summary>
        protected Vector3 hidePosition = new Vector3(0f, -100000f, 0f);

        protected State currentState;
        /// <summary>
        /// The ghost piece that follows the cursor while placing; Place replaces it with a fresh
        /// copy after each drop.
        /// </summary>
        protected GameObject currentObject;

        /// <summary>
        /// The ghost's Obstruction, read for its sizes and its rotation and grid snap settings.
        /// </summary>
        protected Obstruction currentObjectObstruction;
        protected PlacementObstruction currentPlacementObstruction;

        /// <summary>
        /// The name passed to CreateObject, kept so Place can spawn another copy of the same
        /// prefab.
        /// </summary>
        protected string currentObjectName;

        protected GameObject highlightObject;
        /// <summary>
        /// True while the ghost came from Edit; Place uses it to destroy the original and go back
        /// to editing.
        /// </summary>
        protected bool isEditing;
        /// <summary>
        /// The piece picked up by Edit, kept inactive until its copy is placed.
        /// </summary>
        protected GameObject editedObject;

        // Use this for initialization
        protected virtual void Awake()
        {
            // Starts idle: nothing moves or is highlighted until SetState or CreateObject is
            // called.
            currentState = State.viewing;
        }

        // Register input events
        protected virtual void OnEnable()
        {
            InputManager.selectObjectEvent += HandleLeftClick;
            InputManager.rotateLeftEvent += HandleRotateLeft;
            InputManager.rotateRightEvent += HandleRotateRight;
            InputManager.rotateUpEvent += HandleRotateUp;
            InputManager.rotateDownEvent += HandleRotateDown;
        }

        // Clear input events
        protected virtual void OnDisable()
        {
            InputManager.selectObjectEvent -= HandleLeftClick;
            InputManager.rotateLeftEvent -= HandleRotateLeft;
            InputManager.rotateRightEvent -= HandleRotateRight;
            InputManager.rotateUpEvent -= HandleRotateUp;
            InputManager.rotateDownEvent -= HandleRotateDown;

            // Parks the highlight so it does not stay drawn over a piece after this controller is
            // switched off.
            HideHighlightObject();

            // This stays null until CreateObject has run once.
            if (currentPlacementObstruction != null)
            {
                currentPlacementObstruction.Deselect();
            }
        }

        protected virtual void HandleLeftClick(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down)
            {
                // Clicks over UI are ignored, so pressing a button does not also place, edit or
                // delete the piece behind it. In viewing, a click does nothing.
                if (HitUIObject())
                {
                    return;
                }

                if (currentState == State.placing)
                {
                    Place();
                }
                else if (currentState == State.editing)
                {
                    Edit();
                }
                else if (currentState == State.deleting)
                {
                    Delete();
                }
            }
        }

        protected virtual void HandleRotateLeft(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down &&
                    currentState == State.placing)
            {
                // A snapped piece turns by its obstruction's snap angle on each press, for example
                // 90 degrees. Any other piece turns by 1 degree.
                if (currentObjectObstruction.IsRotationSnapped())
                {
                    Rotate(Vector3.up, -currentObjectObstruction.GetRotationSnapAngle());
                }
                else
                {
                    Rotate(Vector3.up, -1);
                }
            }
        }

        protected virtual void HandleRotateRight(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down &&
                    currentState == State.placing)
            {
                if (currentObjectObstruction.IsRotationSnapped())
                {
                    Rotate(Vector3.up, currentObjectObstruction.GetRotationSnapAngle());
                }
                else
                {
                    Rotate(Vector3.up, 1);
                }
            }
        }

        protected virtual void HandleRotateUp(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down &&
                    currentState == State.placing)
            {
                // The ray starts at the camera's x and z but at the ghost's height, so it runs
                // level toward the piece.
                Vector3 rayOrigin = new Vector3(Camera.main.transform.position.x,
                                                currentObject.transform.position.y,
                                                Camera.main.transform.position.z);
                Ray ray = new Ray(rayOrigin, currentObject.transform.position - rayOrigin);
                RaycastHit hit;

                // CreateObject puts the ghost on the editing layer, so the face hit is normally
                // the side of the ghost that faces the camera.
                if (Physics.Raycast(ray, out hit, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.editingLayer)))
                {
                    // An x-facing face means the camera looks along x, so the piece tips about
                    // world forward; a z-facing face tips it about world right. For example,
                    // normal (0.9, 0, 0.4) rounds to x 1, so forward is used. Top and bottom faces
                    // change nothing.
                    if (Mathf.RoundToInt(hit.normal.x) != 0)
                    {
                        if (currentObjectObstruction.IsRotationSnapped())
                        {
                            Rotate(Vector3.forward, currentObjectObstruction.GetRotationSnapAngle());
                        }
                        else
                        {
                            Rotate(Vector3.forward, 1);
                        }
                    }
                    else if (Mathf.RoundToInt(hit.normal.z) != 0)
                    {
                        if (currentObjectObstruction.IsRotationSnapped())
                        {
                            Rotate(Vector3.right, currentObjectObstruction.GetRotationSnapAngle());
                        }
                        else
                        {
                            Rotate(Vector3.right, 1);
                        }
                    }
                }
            }
        }

        protected virtual void HandleRotateDown(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down &&
                    currentState == State.placing)
            {
                // Uses the same level ray and axis choice as HandleRotateUp, with every angle
                // negated.
                Vector3 rayOrigin = new Vector3(Camera.main.transform.position.x,
                                                currentObject.transform.position.y,
                                                Camera.main.transform.position.z);
                Ray ray = new Ray(rayOrigin, currentObject.transform.position - rayOrigin);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.editingLayer)))
                {
                    if (Mathf.RoundToInt(hit.normal.x) != 0)
                    {
                        if (currentObjectObstruction.IsRotationSnapped())
                        {
                            Rotate(Vector3.forward, -currentObjectObstruction.GetRotationSnapAngle());
                        }
                        else
                        {
                            Rotate(Vector3.forward, -1);
                        }
                    }
                    else if (Mathf.RoundToInt(hit.normal.z) != 0)
                    {
                        if (currentObjectObstruction.IsRotationSnapped())
                        {
                            Rotate(Vector3.right, -currentObjectObstruction.GetRotationSnapAngle());
                        }
                        else
                        {
                            Rotate(Vector3.right, -1);
                        }
                    }
                }
            }
        }

        // Processes that need to be run every frame
        protected virtual void Update()
        {
            // In viewing, the highlight is parked every frame.
            if (currentState == State.viewing)
            {
                HideHighlightObject();
            }
            else if (currentState == State.placing)
            {
                // If the ghost is missing, for example after CreateObject failed, nothing is
                // moved.
                if (currentObject != null)
                {
                    MoveObject();
                }
            }
            else if (currentState == State.editing)
            {
                // Editing tints the highlight blue and deleting tints it red, both at 0.2 alpha.
                ShowHighlightObject(new Color(0f, 0f, 1f, 0.2f));
            }
            else if (currentState == State.deleting)
            {
                ShowHighlightObject(new Color(1f, 0f, 0f, 0.2f));
            }
        }

        // Allows others to change this script's state
        public virtual void SetState(State newState)
        {
            // Cleanup the old state
            if (currentState == State.viewing)
            {
                // Nothing
            }
            else if (currentState == State.placing)
            {
                // Leaving any non-viewing state parks the highlight.
                HideHighlightObject();
                // Ends placing by destroying the ghost. After Place during an edit, this is the
                // fresh copy CreateObject just spawned, so no ghost follows the cursor in editing.
                Destroy(currentObject);
                // A piece picked up by Edit and not placed again comes back.
                if (editedObject != null)
                {
                    // A piece picked up by Edit and not placed again is shown again here, so
                    // abandoning an edit never loses it.
                    editedObject.SetActive(true);
                    editedObject = null;
                }
            }
            else if (currentState == State.editing)
            {
                HideHighlightObject();
                isEditing = false;
            }
            else if (currentState == State.deleting)
            {
                HideHighlightObject();
            }

            // Only the old state is cleaned up; nothing is set up for the new one.
            // SetState(State.placing) leaves no ghost, so placing is entered through CreateObject.
            currentState = newState;
        }

        // Get the current state of this controller
        public State GetState()
        {
            return currentState;
        }

        // Get the current object being edited
        public GameObject GetCurrentObject()
        {
            return currentObject;
        }

        /// <summary>
        /// Create a new object with the specified name
        /// </summary>
        /// <param name="objectName">Name of the new object</param>
        public virtual void CreateObject(string objectName)
        {
            // objectName may carry a group prefix; without one, the editor's current group is
            // used.
            string prefabGroup = PrefabGroup.GetPrefabGroupFromGameObject(objectName);

            if (prefabGroup == null)
            {
                prefabGroup = SnappyMapEditor.Instance.currentPrefabGroup.name;
            }

            GameObject gameObjectToSpawn = SnappyMapEditor.Instance.prefabManager.GetMapEditorPrefab(prefabGroup,
                                            PrefabGroup.GetGameObjectNameWithoutPrefabGroup(objectName));

            if (gameObjectToSpawn == null)
            {
                Debug.LogError("Object " + objectName + " does not seem to exist");
                // An unknown prefab falls back to viewing, and the cleanup of the previous state
                // still runs.
                SetState(State.viewing);
                return;
            }

            // The ghost spawns at hidePosition, out of sight until MoveObject finds an obstruction
            // under the cursor.
            currentObject = gameObjectToSpawn.Instantiate(hidePosition, Vector3.zero);
            // The group is written into the name, so Edit can pass a placed piece's name straight
            // back into CreateObject.
            currentObject.name = PrefabGroup.GetGameObjectNameWithPrefabGroup(prefabGroup, currentObject);

            currentPlacementObstruction = currentObject.AddComponent<PlacementObstruction>();
            currentPlacementObstruction.Initialize();

            currentObjectObstruction = currentObject.GetComponent<Obstruction>();
            // The placement obstruction is told whether this piece may overlap others; its
            // canBuild decides whether Place acts.
            currentPlacementObstruction.allowClipping = currentObjectObstruction.AllowOverlappingObstructions();

            currentObjectName = objectName;

            // Only the root's layer is set; obstruction-layer raycasts skip that root collider.
            currentObject.layer = LayerMask.NameToLayer(SnappyMapEditor.Instance.editingLayer);
            // The state is set directly rather than through SetState, so the previous ghost is not
            // destroyed. Place relies on this, because the piece just dropped is still
            // currentObject when it calls CreateObject.
            currentState = State.placing;
        }

        // Put the current item in the map
        protected virtual void Place()
        {
            // A click does nothing while the placement obstruction reports that the piece cannot
            // be built there.
            if (currentPlacementObstruction.canBuild)
            {
                // On the obstruction layer, the dropped piece becomes a raycast target: later
                // ghosts snap against it, and it can be highlighted, edited or deleted.
                currentObject.layer = LayerMask.NameToLayer(SnappyMapEditor.Instance.obstructionLayer);

                currentObject.GetComponent<PlacementObstruction>().Deselect();
                currentObject.transform.parent = SnappyMapEditor.Instance.mapManager.GetMapRoot().transform;

                // Spawns the next ghost of the same prefab, so repeated clicks keep placing
                // copies.
                CreateObject(currentObjectName);

                if (isEditing == true)
                {
                    // When this drop finished an edit, the hidden original is removed and SetState
                    // destroys the ghost just spawned, so the controller returns to picking
                    // pieces.
                    Destroy(editedObject);
                    editedObject = null;
                    SetState(State.editing);
                }
            }
        }

        // Edit the hovered over object
        protected virtual void Edit()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer)))
            {
                // Hits on an object with a Grid component are ignored, so the grid cannot be
                // picked up.
                if (hit.transform.gameObject.GetComponent<Grid>() != null)
                {
                    return;
                }

                isEditing = true;
                // The hit object's name carries its group prefix, so the same prefab is found
                // again.
                CreateObject(hit.transform.gameObject.name);
                // The rotation carries over. The position is replaced on the next frame by
                // MoveObject if the cursor is over an obstruction.
                currentObject.transform.position = hit.transform.position;
                currentObject.transform.rotation = hit.transform.rotation;
                editedObject = hit.collider.gameObject;
                // The original is deactivated rather than destroyed, so SetState can restore it.
                // While inactive, it is also out of every raycast.
                editedObject.SetActive(false);

                HideHighlightObject();
            }
        }

        // Delete the hovered over object
        protected virtual void Delete()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer)))
            {
                // The grid cannot be deleted, for the same reason it cannot be edited.
                if (hit.transform.gameObject.GetComponent<Grid>() != null)
                {
                    return;
                }

                Destroy(hit.collider.gameObject);

                HideHighlightObject();
            }
        }

        // Render a cube on the object being hovered over
        protected virtual void ShowHighlightObject(Color color)
        {
            // The cube is built on first use and then kept.
            if (highlightObject == null)
            {
                highlightObject = CreateHighlightObject();
            }

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer)))
            {
                // Over the grid, the highlight is parked instead of drawn.
                if (hit.transform.gameObject.GetComponent<Grid>() != null)
                {
                    HideHighlightObject();
                    return;
                }

                Obstruction obj = hit.collider.gameObject.GetComponent<Obstruction>();

                if (obj != null)
                {
                    highlightObject.transform.position = obj.transform.position;
                    highlightObject.transform.rotation = obj.transform.rotation;
                    // The unrotated dimensions fit because the cube also copies the piece's
                    // rotation. They are padded by 0.1 so the cube encloses the piece: 1x2x1
                    // becomes 1.1x2.1x1.1.
                    highlightObject.transform.localScale = obj.GetDimensions() + new Vector3(0.1f, 0.1f, 0.1f);
                    highlightObject.GetComponent<Renderer>().material.color = color;
                }
            }
        }

        // Hide the highlight cube
        protected virtual void HideHighlightObject()
        {
            if (highlightObject != null)
            {
                highlightObject.transform.position = hidePosition;
            }
        }

        // Move the current item
        protected virtual void MoveObject()
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer)))
            {
                // Only a collider whose object has an Obstruction acts as an anchor; anything else
                // leaves the ghost where it is.
                if (hit.collider.gameObject.GetComponent<Obstruction>() != null)
                {
                    float x = hit.collider.transform.position.x;
                    float y = hit.collider.transform.position.y;
                    float z = hit.collider.transform.position.z;
                    Obstruction obj = hit.collider.transform.GetComponent<Obstruction>();

                    Vector3 rightVector = new Vector3(1, 0, 0);
                    Vector3 leftVector = new Vector3(-1, 0, 0);
                    Vector3 upVector = new Vector3(0, 1, 0);
                    Vector3 downVector = new Vector3(0, -1, 0);
                    Vector3 forwardVector = new Vector3(0, 0, 1);
                    Vector3 backVector = new Vector3(0, 0, -1);

                    Vector3 topPoint = hit.point;
                    Vector3 newPosition = topPoint;

                    // Normals are compared with a 0.01 tolerance, so only axis-aligned faces
                    // count. Any other face leaves newPosition at the hit point.
                    if (Vector3.Distance(hit.normal, rightVector) < 0.01f)
                    {
                        // Right face: the ghost's center moves half of each piece's rotated width
                        // past the anchor's center, so the two pieces touch, while y and z follow
                        // the cursor. For example, an anchor at x 4 with widths 2 and 1 gives 4 +
                        // 1 + 0.5 = 5.5.
                        newPosition = new Vector3(x + obj.GetDimensionsWithRotation().x / 2f + currentObjectObstruction.GetDimensionsWithRotation().x / 2f,
                                                  topPoint.y, topPoint.z);
                    }

                    if (Vector3.Distance(hit.normal, leftVector) < 0.01f)
                    {
                        // The left face mirrors the right, and the up, down, forward and back
                        // faces do the same on y and z.
                        newPosition = new Vector3(x - obj.GetDimensionsWithRotation().x / 2f - currentObjectObstruction.GetDimensionsWithRotation().x / 2f,
                                                  topPoint.y, topPoint.z);
                    }

                    if (Vector3.Distance(hit.normal, upVector) < 0.01f)
                    {
                        // Top face: the ghost sits on the anchor. For example, an anchor at y 0
                        // with heights 1 and 2 gives 0.5 + 1 = 1.5.
                        newPosition = new Vector3(topPoint.x, y + obj.GetDimensionsWithRotation().y / 2f + currentObjectObstruction.GetDimensionsWithRotation().y / 2f,
                                                  topPoint.z);
                    }

                    if (Vector3.Distance(hit.normal, downVector) < 0.01f)
                    {
                        newPosition = new Vector3(topPoint.x, y - obj.GetDimensionsWithRotation().y / 2f - currentObjectObstruction.GetDimensionsWithRotation().y / 2f,
                                                  topPoint.z);
                    }

                    if (Vector3.Distance(hit.normal, forwardVector) < 0.01f)
                    {
                        newPosition = new Vector3(topPoint.x, topPoint.y,
                                                  z + obj.GetDimensionsWithRotation().z / 2f + currentObjectObstruction.GetDimensionsWithRotation().z / 2f);
                    }

                    if (Vector3.Distance(hit.normal, backVector) < 0.01f)
                    {
                        newPosition = new Vector3(topPoint.x, topPoint.y,
                                                  z - obj.GetDimensionsWithRotation().z / 2f - currentObjectObstruction.GetDimensionsWithRotation().z / 2f);
                    }

                    currentObject.transform.position = newPosition;

                    // Grid snapping runs after the flush position has been applied, and only when
                    // the ghost's obstruction asks for it.
                    if (currentObjectObstruction.IsSnappedToGrid())
                    {
                        currentObjectObstruction.SnapToGrid();
                    }
                }
            }
        }

        // Rotate the current item
        protected virtual void Rotate(Vector3 axis, int angle)
        {
            // Rotates by degrees about a world axis, so a yaw always turns about world up, however
            // the piece is tipped.
            currentObject.transform.Rotate(axis, angle, Space.World);
        }

        // Create a cube that is rendered when hovering over an object
        protected virtual GameObject CreateHighlightObject()
        {
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.name = "Highlight Object";
            cube.transform.position = hidePosition;
            // The collider is disabled so the highlight is never hit by this class's raycasts.
            cube.GetComponent<BoxCollider>().enabled = false;
            Material material = new Material(Shader.Find("Transparent/Diffuse"));

            // This color is only a start; ShowHighlightObject sets the color for the current state
            // every frame.
            material.color = new Color(0f, 0f, 1f, 0.2f);
            cube.GetComponent<Renderer>().material = material;

            return cube;
        }

        // Check if mouse is hitting a UI object
        protected virtual bool HitUIObject()
        {
            // Tests the mouse pointer against UI through the current EventSystem.
            return EventSystem.current.IsPointerOverGameObject();
        }
    }
}
