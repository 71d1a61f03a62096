using UnityEngine;

namespace SME
{
    /// <summary>
    /// One handle of the move or rotate gizmo; the selected handle is drawn yellow.
    /// </summary>
    public class AxisComponent : MonoBehaviour
    {
        public enum Axis
        {
            X,
            Y,
            Z
        }

        public Axis axis;
        public Color selectedColor = new Color(1f, 0.92f, 0.016f, 1f);

        private void Awake()
        {
            // Handles live on the axis layer so the gizmo raycasts find them
            if (SnappyMapEditor.Instance != null)
            {
                gameObject.layer = LayerMask.NameToLayer(SnappyMapEditor.Instance.axisLayer);
            }
            DeselectAxis();
        }

        public void SelectAxis()
        {
            SetColor(selectedColor);
        }

        public void DeselectAxis()
        {
            SetColor(AxisColor());
        }

        // X red, Y green, Z blue
        private Color AxisColor()
        {
            switch (axis)
            {
                case Axis.X:
                    return new Color(1f, 0f, 0f, 1f);
                case Axis.Y:
                    return new Color(0f, 1f, 0f, 1f);
                default:
                    return new Color(0f, 0f, 1f, 1f);
            }
        }

        private void SetColor(Color color)
        {
            Renderer r = GetComponent<Renderer>();
            if (r != null)
            {
                r.material.color = color;
            }
        }
    }
}
