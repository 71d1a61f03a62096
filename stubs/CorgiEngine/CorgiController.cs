// Stand-in for the Corgi Engine's CorgiController (with the project's Tick event), its parameters and state.
// The character physics is not rebuilt: the character is moved by others; the controller reports it.
using System;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    [Serializable]
    public class CorgiControllerParameters
    {
        public float Gravity = -15f;
    }

    public class CorgiControllerState
    {
        public bool IsCollidingBelow;
        public bool IsGrounded { get { return IsCollidingBelow; } }
    }

    public class CorgiController : MonoBehaviour
    {
        public CorgiControllerParameters Parameters = new CorgiControllerParameters();
        public LayerMask PlatformMask = -1;
        public CorgiControllerState State { get; private set; }
        public Vector2 Speed { get; private set; }

        // Raised every fixed step with position, speed, scale.x and state.
        public event Action<Vector3, Vector2, float, CorgiControllerState> Tick;

        Vector3 lastPosition;
        BoxCollider2D boxCollider;

        protected virtual void Awake()
        {
            State = new CorgiControllerState();
            boxCollider = GetComponent<BoxCollider2D>();
            lastPosition = transform.position;
        }

        protected virtual void FixedUpdate()
        {
            Vector3 position = transform.position;
            Speed = (Vector2)(position - lastPosition) / Time.fixedDeltaTime;
            lastPosition = position;
            State.IsCollidingBelow = CheckBelow();
            if (Tick != null)
                Tick(position, Speed, transform.localScale.x, State);
        }

        // A short ray straight down from just below the character's collider finds a platform.
        bool CheckBelow()
        {
            if (boxCollider == null)
                return false;
            Bounds b = boxCollider.bounds;
            Vector2 origin = new Vector2(b.center.x, b.min.y - 0.01f);
            return Physics2D.Raycast(origin, Vector2.down, 0.05f, PlatformMask).collider != null;
        }
    }
}
