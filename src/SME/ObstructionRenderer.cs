/*
 * Draws a translucent cube sized to the sibling Obstruction's dimensions. The cube is built in
 * Awake when the editor's current mode, edit or play, has its matching flag set here. The cube is
 * a child at the local origin with its box collider removed, so it adds no collider of its own to
 * the piece.
 */
using UnityEngine;

namespace SME
{
    [RequireComponent(typeof(Obstruction))]
    public class ObstructionRenderer : MonoBehaviour
    {
        public bool isActiveInEditMode = true;
        public Color rendererColor = new Color(1f, 1f, 1f, 0.5f);
        public bool isActiveInPlayMode;
        private GameObject cube;

        private void Awake()
        {
            if (SnappyMapEditor.Instance.IsInEditMode())
            {
                if (isActiveInEditMode)
                {
                    CreateRenderer();
                }
                else if (cube != null)
                {
                    Destroy(cube);
                }
            }
            else if (SnappyMapEditor.Instance.IsInPlayMode())
            {
                if (isActiveInPlayMode)
                {
                    CreateRenderer();
                }
                else if (cube != null)
                {
                    Destroy(cube);
                }
            }
        }

        private void CreateRenderer()
        {
            // Guards against building a second cube if this is called again.
            if (cube != null)
            {
                return;
            }

            cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.parent = transform;
            cube.transform.localPosition = Vector3.zero;
            // Destroy takes effect at the end of the frame, so the collider is gone from the next
            // frame on.
            Destroy(cube.GetComponent<BoxCollider>());
            cube.GetComponent<Renderer>().material = new Material(Shader.Find("Transparent/Diffuse"));
            cube.GetComponent<Renderer>().material.color = rendererColor;
            // The primitive cube is one unit per side, so scaling by the dimensions matches the
            // obstruction exactly: a 2x1x3 obstruction gets a 2x1x3 cube.
            cube.transform.localScale = GetComponent<Obstruction>().GetDimensions();
        }
    }
}
