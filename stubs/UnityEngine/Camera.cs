// Stand-in for Unity's Camera (projection maths, perspective and orthographic, no rendering) and Screen (fixed 1920x1080).
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f;
        public Rect rect = new Rect(0, 0, 1, 1); // viewport rect
        float? aspectSet;

        // Unity's own answers the first enabled camera tagged MainCamera; untagged scenes fall back to the first enabled camera.
        public static Camera main
        {
            get
            {
                var cams = allCameras;
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }
        public static Camera[] allCameras => Host.SceneComponents<Camera>().Where(c => c.enabled).ToArray();

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        /// <summary>
        /// Once set, the aspect stays fixed. Unity can clear it with ResetAspect, which this stub
        /// lacks.
        /// </summary>
        public float aspect { get => aspectSet ?? (pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1); set => aspectSet = value; }

        // Viewport (0..1) to the camera-space point at depth z (camera looks along +z).
        Vector3 ViewportToLocal(float vx, float vy, float z)
        {
            float sx = vx * 2 - 1, sy = vy * 2 - 1;
            if (orthographic) return new Vector3(sx * orthographicSize * aspect, sy * orthographicSize, z);
            float t = (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180);
            return new Vector3(sx * t * aspect * z, sy * t * z, z);
        }
        Vector3 LocalToViewport(Vector3 l)
        {
            if (orthographic) return new Vector3((l.x / (orthographicSize * aspect) + 1) / 2, (l.y / orthographicSize + 1) / 2, l.z);
            float t = (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180);
            return new Vector3((l.x / (l.z * t * aspect) + 1) / 2, (l.y / (l.z * t) + 1) / 2, l.z);
        }
        Vector3 ToWorld(Vector3 l) => transform.position + transform.rotation * l;
        Vector3 ToLocal(Vector3 w) => Quaternion.Inverse(transform.rotation) * (w - transform.position);

        public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }

        // The ray starts on the near plane.
        public Ray ViewportPointToRay(Vector3 p)
        {
            Vector3 near = ToWorld(ViewportToLocal(p.x, p.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));

        // z is the distance in front of the camera, along its forward axis.
        public Vector3 ViewportToWorldPoint(Vector3 p) => ToWorld(ViewportToLocal(p.x, p.y, p.z));
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToViewportPoint(Vector3 w) => LocalToViewport(ToLocal(w));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
    }
}
