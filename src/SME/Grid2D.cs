using UnityEngine;

namespace SME
{
    /// <summary>
    /// The backdrop of the 2D map: a w by h area centred on its transform.
    /// </summary>
    public class Grid2D : Singleton<Grid2D>
    {
        public int width = 10;
        public int height = 10;

        public void SetGridSize(int w, int h)
        {
            width = w;
            height = h;
        }

        public Vector2 GetGridSize()
        {
            return new Vector2(width, height);
        }

        public void ShowGrid()
        {
            SetShown(true);
        }

        public void HideGrid()
        {
            SetShown(false);
        }

        private void SetShown(bool shown)
        {
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = shown;
            }
        }

        // Grid-local area a piece must fit in (x and y; z is not checked in 2D)
        public Bounds GetBounds()
        {
            return new Bounds(Vector3.zero, new Vector3(width, height, 0f));
        }
    }
}
