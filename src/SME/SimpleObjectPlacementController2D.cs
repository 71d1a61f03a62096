/*
 * Adapts the shared placement controller to 2D. A created object follows the mouse on a fixed z
 * plane, snaps to the grid when its Obstruction2D asks, and is placed only while its
 * PlacementObstruction2D reports canBuild. Edit, Delete and the hover highlight all find their
 * targets with a zero-length 2D raycast at the mouse point on the obstruction layer, and they
 * ignore hits on the grid. Placing moves the object to the obstruction layer under the map root
 * and at once creates another of the same kind. When editing, the picked-up original is then
 * destroyed.
 */
using UnityEngine;

namespace SME {
	public class SimpleObjectPlacementController2D : SimpleObjectPlacementController {
		protected Obstruction2D currentObjectObstruction2D;
		protected PlacementObstruction2D currentPlacementObstruction2D;
		/// <summary>
		/// Every move sets the held object's z to this value.
		/// </summary>
		public float defaultZPlane = -1f;
		
		protected override void OnEnable() {
			InputManager.selectObjectEvent += HandleLeftClick;
			InputManager.rotateLeftEvent += HandleRotateLeft;
			InputManager.rotateRightEvent += HandleRotateRight;
		}
		
		protected override void OnDisable() {
			// Besides unsubscribing, this hides the highlight and deselects any held object, which
			// also moves it back to its last recorded position.
			InputManager.selectObjectEvent -= HandleLeftClick;
			InputManager.rotateLeftEvent -= HandleRotateLeft;
			InputManager.rotateRightEvent -= HandleRotateRight;
			HideHighlightObject();
			if(currentPlacementObstruction2D != null) {
				currentPlacementObstruction2D.Deselect();
			}
		}

		protected override void HandleRotateLeft(InputManager.ButtonStatus status) {
			// Acts only on the key-down frame while placing. A snap angle of 90 turns the object
			// 90 degrees per press, otherwise it turns 1 degree; left uses the negative angle.
			if(status == InputManager.ButtonStatus.Down && currentState == State.placing) {
				if(currentObjectObstruction2D.IsRotationSnapped()) {
					Rotate(Vector3.forward, -currentObjectObstruction2D.GetRotationSnapAngle());
				} else {
					Rotate(Vector3.forward, -1);
				}
			}
		}
		
		protected override void HandleRotateRight(InputManager.ButtonStatus status) {
			if(status == InputManager.ButtonStatus.Down && currentState == State.placing) {
				if(currentObjectObstruction2D.IsRotationSnapped()) {
					Rotate(Vector3.forward, currentObjectObstruction2D.GetRotationSnapAngle());
				} else {
					Rotate(Vector3.forward, 1);
				}
			}
		}
		
		public override void CreateObject(string objectName) {
			string groupName = PrefabGroup.GetPrefabGroupFromGameObject(objectName);
			// A name without a group prefix falls back to the currently selected group.
			if(groupName == null) {
				groupName = SnappyMapEditor.Instance.currentPrefabGroup.name;
			}
			GameObject prefab = SnappyMapEditor.Instance.prefabManager.GetMapEditorPrefab(groupName, PrefabGroup.GetGameObjectNameWithoutPrefabGroup(objectName));
			if(prefab == null) {
				Debug.LogError("Object " + objectName + " does not seem to exist");
				// An unknown name returns the controller to viewing without creating anything.
				SetState(State.viewing);
				return;
			}
			// The object sits at hidePosition until it is moved to the mouse.
			currentObject = prefab.Instantiate(hidePosition, Vector3.zero);
			currentObject.name = PrefabGroup.GetGameObjectNameWithPrefabGroup(groupName, currentObject);
			currentPlacementObstruction2D = currentObject.AddComponent<PlacementObstruction2D>();
			// Initialize must run right after adding the component, because Update uses the cube
			// and collider list it creates.
			currentPlacementObstruction2D.Initialize();
			currentObjectObstruction2D = currentObject.GetComponent<Obstruction2D>();
			// The overlap permission is copied from the prefab's Obstruction2D.
			currentPlacementObstruction2D.allowClipping = currentObjectObstruction2D.AllowOverlappingObstructions();
			currentObjectName = objectName;
			// The held object uses the editing layer. Place switches it to the obstruction layer,
			// which raycasts and other placements test.
			currentObject.layer = LayerMask.NameToLayer(SnappyMapEditor.Instance.editingLayer);
			currentState = State.placing;

		}
		
		protected override void Place() {
			// Nothing happens at an invalid spot; the object stays held.
			if(currentPlacementObstruction2D.canBuild) {
				currentObject.layer = LayerMask.NameToLayer(SnappyMapEditor.Instance.obstructionLayer);
				currentObject.GetComponent<PlacementObstruction2D>().Deselect();
				//Reset the parent transform of the current object to clear the MapManagers offset in SaveMap()
				currentObject.transform.parent = SnappyMapEditor.Instance.mapManager.GetMapRoot().transform;
				//After we've placed the current object, create a new object so we don't have to keep selecting an object type
				CreateObject(currentObjectName);
				// When this placement ends an edit, the hidden original is destroyed and editing
				// state resumes. CreateObject above has already spawned a fresh object.
				if(isEditing) {
					Destroy(editedObject);
					editedObject = null;
					SetState(State.editing);
				}
			}
		}
		
		/// <summary>
		/// Picks up the obstruction under the cursor: a new object of the same name takes its
		/// position and rotation, and the old one is kept inactive until the new one is placed.
		/// </summary>
		protected override void Edit() {
			Vector2 mouseWorldPosition = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y);
			RaycastHit2D hit;
			// A zero direction makes the raycast test only the point under the cursor. The cast
			// runs twice: once as a bool test and once to get the hit.
			if (Physics2D.Raycast(mouseWorldPosition, Vector2.zero, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer))) {
				hit = Physics2D.Raycast(mouseWorldPosition, Vector2.zero, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer));
				if(hit.collider != null) {
					// Clicks on the grid are ignored.
					if(hit.transform.gameObject.GetComponent<Grid2D>() != null) {
						return;
					}
					isEditing = true;
					// The hit object's name carries its group, so CreateObject spawns the same
					// prefab, which then takes the old object's pose.
					CreateObject(hit.transform.gameObject.name);
					currentObject.transform.position = hit.transform.position;
					currentObject.transform.rotation = hit.transform.rotation;
					editedObject = hit.collider.gameObject;
					// The original is only deactivated here; Place destroys it once the
					// replacement is placed.
					editedObject.SetActive(false);
					HideHighlightObject();
				}
			}
		}
		
		protected override void Delete() {
			Vector2 mouseWorldPosition = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y);
			RaycastHit2D hit;
			if (Physics2D.Raycast(mouseWorldPosition, Vector2.zero, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer))) {
				hit = Physics2D.Raycast(mouseWorldPosition, Vector2.zero, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer));
				if(hit.collider != null) {
					if(hit.transform.gameObject.GetComponent<Grid2D>() != null) {
						return;
					}
					// The whole object owning the hit collider is destroyed.
					Destroy(hit.collider.gameObject);
					HideHighlightObject();
				}
			}
		}
		
		protected override void ShowHighlightObject(Color color) {
			if(highlightObject == null) {
				// The highlight object is created on first use.
				highlightObject = CreateHighlightObject();
			}
			Vector2 mouseWorldPosition = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y);
			RaycastHit2D hit;
			if (Physics2D.Raycast(mouseWorldPosition, Vector2.zero, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer))) {
				hit = Physics2D.Raycast(mouseWorldPosition, Vector2.zero, maxRayLength, LayerMask.GetMask(SnappyMapEditor.Instance.obstructionLayer));
				if (hit.collider != null) {
					if (hit.transform.gameObject.GetComponent<Grid2D>() != null) {
						// Over the grid the highlight is hidden; over empty space it is left where
						// it was.
						HideHighlightObject();
						return;
					}
					Obstruction2D obstruction = hit.collider.gameObject.GetComponent<Obstruction2D>();
					if(obstruction != null) {
						highlightObject.transform.position = obstruction.transform.position;
						highlightObject.transform.rotation = obstruction.transform.rotation;
						// Scaled to the unrotated footprint plus 0.1, with the obstruction's
						// rotation applied on top.
						highlightObject.transform.localScale = new Vector3(obstruction.GetDimensions().x, obstruction.GetDimensions().y, .1f) + new Vector3(.1f, .1f, .1f);
						highlightObject.GetComponent<Renderer>().material.color = color;
					}
				}
			}
		}

		protected override void MoveObject() {
			Vector3 mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Only the mouse x and y are used; z is forced to defaultZPlane.
			mouseWorldPosition = new Vector3(mouseWorldPosition.x, mouseWorldPosition.y, defaultZPlane);
			currentObject.transform.position = mouseWorldPosition;
			// Snapping runs after every move, so the object jumps from cell to cell instead of
			// sliding.
			if(currentObjectObstruction2D.IsSnappedToGrid()) {
				currentObjectObstruction2D.SnapToGrid();
			}
		}
	}
}
