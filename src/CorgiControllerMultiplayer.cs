using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// The peer's character: driven only by the data messages the peer sends.
    /// </summary>
    public class CorgiControllerMultiplayer : MonoBehaviour
    {
        public float lastDataTime;

        public Vector2 Speed;

        public bool IsGrounded;

        public void HandleMessage(PeerMessage message)
        {
            lastDataTime = UnityEngine.Time.time;
            // The message carries x and y only; the character keeps its depth.
            transform.position = new Vector3(message.peerPosition.x, message.peerPosition.y, transform.position.z);
            Speed = message.peerSpeed;
            IsGrounded = message.isPeerGrounded;
            Vector3 scale = transform.localScale;
            scale.x = message.peerScaleX;
            transform.localScale = scale;
        }
    }
}
