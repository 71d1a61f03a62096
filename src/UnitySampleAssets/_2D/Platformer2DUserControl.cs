using UnityEngine;

namespace UnitySampleAssets._2D
{
    [RequireComponent(typeof (PlatformerCharacter2D))]
    public class Platformer2DUserControl : MonoBehaviour
    {
        private PlatformerCharacter2D character;
        private bool jump;


        private void Awake()
        {
            character = GetComponent<PlatformerCharacter2D>();
        }


        private void Update()
        {
            // Once a jump press is seen it stays set until FixedUpdate uses it, so presses between
            // physics steps are not lost.
            if (!jump)
            {
                // Read the jump input in Update so button presses aren't missed.
                jump = Input.GetKeyDown(KeyCode.Space);
            }
        }


        private void FixedUpdate()
        {
            
            // The character moves only in play mode; when not in play mode a pending jump stays
            // set until play mode starts.
            if(SME.SnappyMapEditor.Instance.IsInPlayMode()) {

                // Read the inputs.
                bool crouch = Input.GetKey(KeyCode.LeftControl);
                float h = Input.GetAxis("Horizontal");
                // Pass all parameters to the character control script.
                character.Move(h, crouch, jump);
                jump = false;
            }
        }
    }
}
