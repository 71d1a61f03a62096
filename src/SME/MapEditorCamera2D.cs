/*
 * Drives an orthographic editor camera: holding the pan or rotate input drags it, the scroll wheel
 * zooms it, and every LateUpdate clamps its x and y to a rectangle. The rectangle starts
 * unbounded. When useGridSizeForBounds is set, Start waits frame by frame for Grid2D.Instance and
 * then centres the rectangle on the origin using the grid size. LookAt clamps its target to the
 * same rectangle and runs a coroutine that blends zoom and position together. Each zoom change is
 * copied to gizmoCamera so both cameras keep the same view size.
 */
using UnityEngine;
using System.Collections;

namespace SME {

	[RequireComponent(typeof(Camera))]
	public class MapEditorCamera2D : Singleton<MapEditorCamera2D> {

		public Camera gizmoCamera;
		private Camera _camera;
		public bool useGridSizeForBounds = true;
		public float zoomSpeed = 0.3f;
		public float panSpeed = 0.3f;
		public float minZoomLevel = 1F;
		public float focusTargetDistance = 10F;
		
		/// <summary>
		/// The bounds start at the float extremes, so clamping has no effect until SetBounds runs.
		/// </summary>
		float xMin = float.MinValue;
		float xMax = float.MaxValue;
		float yMin = float.MinValue;
		float yMax = float.MaxValue;

		IEnumerator Start() {
			_camera = GetComponent<Camera>();

			if (!_camera.orthographic)
				Debug.LogWarning("MapEditorCamera2D should use orthographic projection");
			// Projection is forced to orthographic because zoom and LookAt only ever change
			// orthographicSize.
			_camera.orthographic = true;

			if(useGridSizeForBounds) {
				// Start is a coroutine so it can wait here until the grid singleton exists, then
				// read its size.
				while(Grid2D.Instance == null) {
					yield return new WaitForEndOfFrame();
				}
				UseGridSizeForBounds();
			}

		}
		
		void OnEnable() {
			// Rotate and pan input both drag the camera the same way.
			InputManager.rotateCameraEvent += PanCamera;
			InputManager.panCameraEvent += PanCamera;
		}
		
		void OnDisable() {
			InputManager.rotateCameraEvent -= PanCamera;
			InputManager.panCameraEvent -= PanCamera;
		}
		
		void PanCamera(InputManager.ButtonStatus status) {
			if(status == InputManager.ButtonStatus.Hold) {
				// The axes are negated so the view follows the drag: moving the mouse right moves
				// the camera left.
				transform.position += transform.right * -Input.GetAxis("Mouse X") * panSpeed;
				transform.position += transform.up * -Input.GetAxis("Mouse Y") * panSpeed;
			}
		}

		void LateUpdate() {
			//Zoom the camera in and out
			if(Input.GetAxis("Mouse ScrollWheel") != 0) {
				// Positive scroll shrinks orthographicSize, which zooms in. For example, a scroll
				// of 0.1 with zoomSpeed 0.3 takes 0.03 off. Only a lower limit is enforced.
				_camera.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * zoomSpeed;
				if(_camera.orthographicSize < minZoomLevel) {
					_camera.orthographicSize = minZoomLevel;
				}
				gizmoCamera.orthographicSize = _camera.orthographicSize;
			}


			// Clamping runs after any pan or LookAt step in the frame, so neither can leave the
			// bounds.
			transform.position = new Vector3(Mathf.Clamp(transform.position.x, xMin, xMax),
			                                 Mathf.Clamp(transform.position.y, yMin, yMax),
			                                 transform.position.z);
		}

		public void LookAt(Vector3 position) {
			// The target is kept inside the bounds, where LateUpdate lets the camera reach it.
			StartCoroutine(SmoothLookAt(new Vector2(Mathf.Clamp(position.x, xMin, xMax), Mathf.Clamp(position.y, yMin, yMax))));
		}

		protected virtual IEnumerator SmoothLookAt(Vector2 target) {
			float t = 0;
			float startingOrthoSize = _camera.orthographicSize;
			Vector2 startingPos = new Vector2(transform.position.x, transform.position.y);

			// The loop stops once both size and position are within 0.1 of their targets. t grows
			// by deltaTime, so the blend takes about one second, and Lerp clamps t at 1 so the
			// last frames land exactly on the targets.
			while(Mathf.Abs(_camera.orthographicSize-focusTargetDistance) > 0.1f || Vector2.Distance(new Vector2(transform.position.x, transform.position.y), target) > 0.1f) {
				t += Time.deltaTime;

				_camera.orthographicSize = Mathf.Lerp(startingOrthoSize, focusTargetDistance, t);
				gizmoCamera.orthographicSize = _camera.orthographicSize;

				transform.position = new Vector3(Vector2.Lerp(startingPos, target, t).x,
				                                 Vector2.Lerp(startingPos, target, t).y,
				                                 transform.position.z);
				yield return 0;
			}
		}

		public void SetBounds(int xMin, int xMax, int yMin, int yMax) {
			this.xMin = xMin;
			this.xMax = xMax;
			this.yMin = yMin;
			this.yMax = yMax;
		}

		public void UseGridSizeForBounds() {
			Vector2 size = Grid2D.Instance.GetGridSize();
			// Integer division halves each axis around the origin. A grid size of 11 x 8 gives x
			// in [-5, 5] and y in [-4, 4].
			SetBounds(0 - (int)size.x / 2, (int)size.x / 2, 0 - (int)size.y / 2, (int)size.y / 2);
		}
		
	}
}
