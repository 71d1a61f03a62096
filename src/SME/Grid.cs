using UnityEngine;

namespace SME
{
    /// <summary>
    /// The ground of the 3D map: a w by h plate whose top face is the plane y = 0, centred on its
    /// transform. It sits on the obstruction layer with an Obstruction, so pieces snap onto it.
    /// </summary>
    public class Grid : Singleton<Grid>
    {
        public int width = 10;
        public int height = 10;
        // Thickness of the collider below the plane, so raycasts from above hit the top face
        public float thickness = 0.1f;

        protected override void Awake()
        {
            base.Awake();
            gameObject.layer = LayerMask.NameToLayer(SnappyMapEditor.Instance != null ?
                SnappyMapEditor.Instance.obstructionLayer : "SME_Obstruction");
            SetGridSize(width, height);
        }

        public void SetGridSize(int w, int h)
        {
            width = w;
            height = h;

            Obstruction obstruction = GetComponent<Obstruction>();
            if (obstruction == null)
            {
                obstruction = gameObject.AddComponent<Obstruction>();
            }
            // Height 0: a piece on the top face lands at y = 0 + 0/2 + its height/2, bottom on y = 0.
            obstruction.SetDimensions(w, 0, h);

            // The collider is a thin slab just under the plane, so it never overlaps a piece.
            foreach (BoxCollider c in GetComponents<BoxCollider>())
            {
                c.size = new Vector3(w, thickness, h);
                c.center = new Vector3(0f, -thickness / 2f, 0f);
            }
        }

        public Vector2 GetGridSize()
        {
            return new Vector2(width, height);
        }

        public void ShowGrid()
        {
            SetShown(true);
        }

        // A hidden grid is neither drawn nor hit by raycasts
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
            foreach (BoxCollider c in GetComponents<BoxCollider>())
            {
                c.enabled = shown;
            }
        }

        // Grid-local volume a piece must fit in: the footprint from the plane up to mapMaxSize
        public Bounds GetBounds()
        {
            float top = SnappyMapEditor.Instance != null ? SnappyMapEditor.Instance.mapMaxSize : 500;
            return new Bounds(new Vector3(0f, top / 2f, 0f), new Vector3(width, top, height));
        }
    }
}
