/*
 * Tracks whether an object being placed may be built where it stands, and shows this with a tinted
 * translucent cube. Initialize must run first: it makes the body kinematic, shrinks the collider
 * into a trigger, creates the cube and turns off child colliders. Leaving the grid or touching a
 * counted obstruction sets canBuild false. Update, PositionChanged and the trigger exit set it
 * true again under their own conditions. Select and Deselect toggle the deselected flag, which
 * decides whether the cube stays visible while the object is valid.
 */
using UnityEngine;
using System.Collections.Generic;


namespace SME {
	[RequireComponent(typeof(Obstruction2D))]
	public class PlacementObstruction2D : MonoBehaviour {

		public bool allowClipping = false;
		public bool canBuild = true;
		/// <summary>
		/// Stays true until a trigger contact is recorded and is reset on leaving the grid. While
		/// it is true, moving inside the grid is enough to mark the object valid.
		/// </summary>
		bool noTriggerEvents = true;
		BoxCollider2D boxCollider;
		Material canBuildMaterial;
		GameObject canBuildCube;
		/// <summary>
		/// Position recorded at the last movement check; Deselect moves the object back to it.
		/// </summary>
		Vector3 lastPosition = Vector3.zero;
		bool deselected = false;

		/// <summary>
		/// Counted colliders currently overlapping this trigger. The object is only marked valid
		/// again when this list is empty.
		/// </summary>
		List<Collider2D> activeColliders;

		public void Initialize() {
			if(GetComponent<Rigidbody2D>() == null) {
				gameObject.AddComponent(typeof(Rigidbody2D));
			}
			GetComponent<Rigidbody2D>().isKinematic = true;
			GetComponent<Rigidbody2D>().fixedAngle = true;
			boxCollider = GetComponent<BoxCollider2D>();
			boxCollider.isTrigger = true;
			// The trigger is shrunk by 0.1 on each axis so neighbours that only touch edge to edge
			// do not register as overlapping.
			boxCollider.size -= new Vector2(.1f, .1f);
			canBuildMaterial = new Material(Shader.Find("Transparent/Diffuse"));
			ShowValidColor();
			canBuildCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
			canBuildCube.transform.parent = transform;
			Destroy(canBuildCube.GetComponent<BoxCollider>());
			// The cube is grown back by 0.1 so it covers the full footprint, and it is kept thin
			// in z.
			canBuildCube.transform.localScale = new Vector3(boxCollider.size.x, boxCollider.size.y, .1f) + new Vector3(.1f, .1f, .1f);
			canBuildCube.GetComponent<Renderer>().material = canBuildMaterial;
			
			//Disable all colliders except the axis gizmo colliders
			Collider2D[] cols = GetComponentsInChildren<Collider2D>();
			foreach(Collider2D col in cols) {
				if(col.gameObject.layer != LayerMask.NameToLayer(SnappyMapEditor.Instance.axisLayer)) {
					col.enabled = false;
				}
			}
			
			//Set all rigid bodies to be kinematic
			Rigidbody2D[] rigidBodies = GetComponentsInChildren<Rigidbody2D>();
			foreach(Rigidbody2D rigidbody in rigidBodies) {
				rigidbody.isKinematic = true;
			}
			
			// The loop above also disables this object's own collider unless it sits on the axis
			// layer, so it is turned back on here.
			boxCollider.enabled = true;
			
			activeColliders = new List<Collider2D>();
		}
		
		void Update() {
			//Keep the object square, regardless of rotation, so that GetBounds works correctly
			canBuildCube.transform.localPosition = Vector3.zero;
			canBuildCube.transform.localRotation = Quaternion.identity;
			
			// Only moves larger than 0.01 rerun the validity check and update lastPosition.
			if(Vector3.Distance(lastPosition, transform.position) > .01f) {
				PositionChanged();
				lastPosition = transform.position;
			}
			
			//Removes deleted colliders
			activeColliders.RemoveAll(item => item == null);

			// After destroyed colliders are purged, an object inside the grid with nothing left
			// overlapping becomes valid again.
			if(IsContainedInGrid() && activeColliders.Count == 0 && !canBuild) {
				canBuild = true;
				ShowValidColor();
				if(deselected) {
					HideCube();
				}
			}
		}
		
		void PositionChanged() {
			// Leaving the grid always invalidates the object. noTriggerEvents is reset, so moving
			// back inside revalidates it without waiting for a trigger exit.
			if(!IsContainedInGrid()) {
				canBuild = false;
				ShowInvalidColor();
				noTriggerEvents = true;
			} else if(allowClipping) {
				canBuild = true;
				ShowValidColor();
			} else if(noTriggerEvents) {
				canBuild = true;
				ShowValidColor();
			}
		}
		
		void OnTriggerEnter2D(Collider2D c) {
			if(!IsColliderValid(c)) {
				return;
			}
			// When clipping is allowed, overlaps are ignored entirely.
			if(!allowClipping) {
				activeColliders.Add(c);
				canBuild = false;
				ShowInvalidColor();
				noTriggerEvents = false;
				if(deselected) {
					ShowCube();
				}
			}
		}
		
		void OnTriggerStay2D(Collider2D c) {
			if(!IsColliderValid(c)) {
				return;
			}
			// This repeats every physics step while an overlap lasts, so a valid mark set by
			// PositionChanged is overturned.
			if(!allowClipping) {
				canBuild = false;
				ShowInvalidColor();
				noTriggerEvents = false;
				if(deselected) {
					ShowCube();
				}
			}
		}
		
		/// <summary>
		/// Marks the object valid only when the last overlapping collider leaves inside the grid.
		/// </summary>
		void OnTriggerExit2D(Collider2D c) {
			if(!IsColliderValid(c)) {
				return;
			}
			activeColliders.Remove(c);
			if(IsContainedInGrid() && !allowClipping && activeColliders.Count == 0) {
				canBuild = true;
				ShowValidColor();
				noTriggerEvents = false;
				if(deselected) {
					HideCube();
				}
			}
		}
		
		bool IsColliderValid(Collider2D c) {
			// The grid's own collider never counts. Only objects on the obstruction or editing
			// layer whose Obstruction2D does not set DoNotDisturbOtherObstructions count.
			if(c.gameObject.GetComponent<Grid2D>() != null) {
				return false;
			}
			if(c.gameObject.layer == LayerMask.NameToLayer(SnappyMapEditor.Instance.obstructionLayer) || c.gameObject.layer == LayerMask.NameToLayer(SnappyMapEditor.Instance.editingLayer)) {
				if(c.gameObject.GetComponent<Obstruction2D>() != null && !c.gameObject.GetComponent<Obstruction2D>().DoNotDisturbOtherObstructions()) {
					return true;
				}
			}
			return false;
		}

		public virtual void Select() {
			deselected = false;
			ShowCube();
		}

		public virtual void Deselect() {
			// Any move of 0.01 or less not yet recorded is undone here.
			transform.position = lastPosition;
			deselected = true;
			// A valid object hides its cube; an invalid one keeps a red cube showing after
			// deselection.
			if(canBuild) {
				HideCube();
			} else {
				ShowInvalidColor();
			}
		}
		
		void ShowValidColor() {
			canBuildMaterial.color = new Color(0f, 1f, 0f, .2f);
		}
		
		void ShowInvalidColor() {
			canBuildMaterial.color = new Color(1f, 0f, 0f, .2f);
		}
		
		protected virtual void HideCube() {
			canBuildCube.SetActive(false);
		}
		
		protected virtual void ShowCube() {
			canBuildCube.SetActive(true);
		}
		
		bool IsContainedInGrid() {
			Bounds gridBounds = Grid2D.Instance.GetBounds();
			// The object is tested against the grid bounds offset by the grid's position, with 0.1
			// added to the size so an object flush with the edge still fits.
			return boxCollider.FitsInCube(gridBounds.center + Grid2D.Instance.transform.position, gridBounds.size + new Vector3(.1f, .1f, .1f));
		}
	}
}
