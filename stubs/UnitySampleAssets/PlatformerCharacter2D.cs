// Stand-in for Unity Sample Assets' UnitySampleAssets._2D.PlatformerCharacter2D: moves the character from
// its inputs without a physics engine; a jump rises and falls back to the height it left.
using UnityEngine;

namespace UnitySampleAssets._2D
{
    public class PlatformerCharacter2D : MonoBehaviour
    {
        public float maxSpeed = 10f;
        public float jumpSpeed = 8f;
        public float crouchSpeed = .36f;
        public float gravity = -9.81f;

        bool facingRight = true;
        bool grounded = true;
        float verticalSpeed;
        float groundY;

        public void Move(float move, bool crouch, bool jump)
        {
            if (crouch && grounded)
                move *= crouchSpeed;
            Vector3 p = transform.position;
            if (grounded && jump)
            {
                grounded = false;
                groundY = p.y;
                verticalSpeed = jumpSpeed;
            }
            // Input moves the character in the air too; the sample-asset class ignores it there
            // unless airControl is set.
            p.x += move * maxSpeed * Time.fixedDeltaTime;
            if (!grounded)
            {
                verticalSpeed += gravity * Time.fixedDeltaTime;
                p.y += verticalSpeed * Time.fixedDeltaTime;
                if (p.y <= groundY)
                {
                    p.y = groundY;
                    grounded = true;
                    verticalSpeed = 0f;
                }
            }
            transform.position = p;
            if ((move > 0 && !facingRight) || (move < 0 && facingRight))
                Flip();
        }

        void Flip()
        {
            facingRight = !facingRight;
            Vector3 s = transform.localScale;
            s.x *= -1;
            transform.localScale = s;
        }
    }
}
