using UnityEngine;
using System.Collections;

namespace SME
{
    /// <summary>
    /// The 3D editor's perspective camera: pans over the ground, rotates in place, zooms along its
    /// view and stays above the grid's footprint. Twin of MapEditorCamera2D.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class MapEditorCamera : Singleton<MapEditorCamera>
    {
        public bool useGridSizeForBounds = true;
        public float zoomSpeed = 10f;
        public float panSpeed = 0.3f;
        public float rotateSpeed = 2f;
        public float focusTargetDistance = 10f;

        float xMin = float.MinValue;
        float xMax = float.MaxValue;
        float zMin = float.MinValue;
        float zMax = float.MaxValue;

        /// <summary>
        /// Waits for the grid singleton before reading its size for the bounds.
        /// </summary>
        IEnumerator Start()
        {
            if (useGridSizeForBounds)
            {
                while (Grid.Instance == null)
                {
                    yield return new WaitForEndOfFrame();
                }
                UseGridSizeForBounds();
            }
        }

        void OnEnable()
        {
            InputManager.rotateCameraEvent += RotateCamera;
            InputManager.panCameraEvent += PanCamera;
        }

        void OnDisable()
        {
            InputManager.rotateCameraEvent -= RotateCamera;
            InputManager.panCameraEvent -= PanCamera;
        }

        // Drags the view over the ground plane: mouse X along the camera's right, Y along its
        // level forward.
        void PanCamera(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Hold)
            {
                Vector3 right = new Vector3(transform.right.x, 0f, transform.right.z);
                Vector3 forward = new Vector3(-right.z, 0f, right.x);
                transform.position -= (right * Input.GetAxis("Mouse X") + forward * Input.GetAxis("Mouse Y")) * panSpeed;
            }
        }

        // Turns in place: mouse X yaws, mouse Y pitches (kept within +-89 degrees, no roll).
        void RotateCamera(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Hold)
            {
                Vector3 euler = transform.eulerAngles;
                float pitch = euler.x > 180f ? euler.x - 360f : euler.x;
                pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * rotateSpeed, -89f, 89f);
                transform.eulerAngles = new Vector3(pitch, euler.y + Input.GetAxis("Mouse X") * rotateSpeed, 0f);
            }
        }

        /// <summary>
        /// Zooms, then pulls the position back inside the bounds (x and z) every frame.
        /// </summary>
        void LateUpdate()
        {
            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                transform.position += transform.forward * Input.GetAxis("Mouse ScrollWheel") * zoomSpeed;
            }

            transform.position = new Vector3(Mathf.Clamp(transform.position.x, xMin, xMax),
                                             transform.position.y,
                                             Mathf.Clamp(transform.position.z, zMin, zMax));
        }

        public void LookAt(Vector3 position)
        {
            StartCoroutine(SmoothLookAt(position));
        }

        /// <summary>
        /// Moves over about one second to focusTargetDistance in front of the target, keeping the
        /// view direction.
        /// </summary>
        protected virtual IEnumerator SmoothLookAt(Vector3 target)
        {
            float t = 0;
            Vector3 startingPos = transform.position;
            Vector3 endPos = target - transform.forward * focusTargetDistance;

            while (t < 1f)
            {
                t += Time.deltaTime;
                transform.position = Vector3.Lerp(startingPos, endPos, t);
                yield return null;
            }
        }

        public void SetBounds(int xMin, int xMax, int zMin, int zMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
            this.zMin = zMin;
            this.zMax = zMax;
        }

        // Centred on the origin: the grid's width along x, its height along z.
        public void UseGridSizeForBounds()
        {
            Vector2 size = Grid.Instance.GetGridSize();
            SetBounds(0 - (int)size.x / 2, (int)size.x / 2, 0 - (int)size.y / 2, (int)size.y / 2);
        }
    }
}
