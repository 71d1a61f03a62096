/*
 * Holds a placeable object's footprint in grid cells and its editing options, and keeps a
 * BoxCollider2D the same size as that footprint. SnapToGrid rounds the position so the footprint
 * lines up with whole cells, using the footprint as turned by the current z rotation. The
 * placement controller calls it while an object follows the mouse. The remaining accessors expose
 * the serialized options to that controller and to PlacementObstruction2D.
 */
using UnityEngine;
using System;

namespace SME {

	[Serializable]
	public class Obstruction2D : MonoBehaviour {

		#region Serializable Member Data
		
		[SerializeField] protected int sizeX = 1;
		[SerializeField] protected int sizeY = 1;
		[Tooltip("Snaps the obstruction to the grid")]
		[SerializeField] protected bool snapToGrid = true;
		[Tooltip("Allows the obstruction to intersect with other obstructions")]
		[SerializeField] protected bool allowOverlappingObstructions = false;
		[Tooltip("Allows this obstruction to not invalidate other obstructions that it intersects with")]
		[SerializeField] protected bool doNotDisturbOtherObstructions = false;
		[SerializeField] protected bool rotationSnap = true;
		[Range(1, 360)]
		[SerializeField] protected int snapAngle = 90;
		
		#endregion

		BoxCollider2D boxCollider;
		
		/// <summary>
		/// The collider is added here unless SetDimensions already created one; the null check
		/// stops a second collider from being added.
		/// </summary>
		protected virtual void Awake() {
			if(boxCollider == null) {
				boxCollider = gameObject.AddComponent<BoxCollider2D>();
				boxCollider.size = new Vector2(sizeX, sizeY);
			}
		}
		
		public virtual void SnapToGrid() {
			float newX = 0f;
			float newY = 0f;
			// An even width puts cell edges on the object's centre line, so the centre goes to a
			// whole number: 2.4 becomes 2.
			if((int)GetDimensionsWithRotation().x%2 == 0) {
				newX = Mathf.Round(transform.position.x);
			} else {
				// An odd width needs the centre in the middle of a cell, at n + 0.5. Doubling,
				// rounding and halving gives the nearest half, so 2.3 becomes 4.6, then 5, then
				// 2.5. A whole result gets 0.5 added, so 2.1 becomes 4.2, 4, 2.0 and then 2.5.
				newX = transform.position.x * 2f;
				newX = (float)Math.Round(newX, MidpointRounding.AwayFromZero) / 2f;
				if(newX%1f == 0f) {
					newX += .5f;
				}
			}
			
			if((int)GetDimensionsWithRotation().y%2 == 0) {
				newY = Mathf.Round(transform.position.y);
			} else {
				newY = transform.position.y * 2f;
				newY = (float)Math.Round(newY, MidpointRounding.AwayFromZero) / 2f;
				if(newY%1f == 0f) {
					newY += .5f;
				}
			}
			transform.position = new Vector3(newX, newY, transform.position.z);
		}
		
		public void SetDimensions(int x, int y) {
			sizeX = x;
			sizeY = y;
			// Creating the collider here lets the size be set even before Awake has run.
			if(boxCollider == null) {
				boxCollider = gameObject.AddComponent<BoxCollider2D>();
			}
			boxCollider.size = new Vector2(sizeX, sizeY);
		}
		
		public Vector2 GetDimensions() {
			return new Vector2(sizeX, sizeY);
		}
		
		public virtual Vector2 GetDimensionsWithRotation() {
			int modX = sizeX;
			int modY = sizeY;
			// Rotation is rounded to whole degrees. Only 90 and 270 swap the sides, so a 3x1
			// footprint at 90 gives 1x3; any other angle keeps the unrotated size.
			int rotZ = Mathf.RoundToInt(transform.rotation.eulerAngles.z);
			if(rotZ == 0 || rotZ == 180) {
				modX = sizeX;
				modY = sizeY;
			} else if(rotZ == 90 || rotZ == 270) {
				modX = sizeY;
				modY = sizeX;
			}
			return new Vector2(modX, modY);
		}
		
		public Bounds GetBounds() {
			return boxCollider.bounds;
		}
		
		public bool IsSnappedToGrid() {
			return snapToGrid;
		}
		
		public bool AllowOverlappingObstructions() {
			return allowOverlappingObstructions;
		}
		
		public bool DoNotDisturbOtherObstructions() {
			return doNotDisturbOtherObstructions;
		}
		
		public void ToggleRotationSnap(bool isEnabled) {
			rotationSnap = isEnabled;
		}
		
		public void SetRotationSnapAngle(int angle) {
			snapAngle = angle;
		}
		
		public bool IsRotationSnapped() {
			return rotationSnap;
		}
		
		public int GetRotationSnapAngle() {
			return snapAngle;
		}
	}
}
