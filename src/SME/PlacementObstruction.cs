/*
 * Tracks whether an object being placed may be built where it stands and shows the result as a
 * translucent green or red cube around it. Initialize must run first: it adds a frozen Rigidbody
 * and turns the object's BoxCollider into a slightly shrunk trigger, so Unity reports overlaps as
 * trigger events. Those events keep a list of overlapping obstructions and set canBuild, while
 * Update and PositionChanged also check that the object stays inside the grid. Select and Deselect
 * control whether the cube stays visible, and MapManager reads canBuild to judge the whole map.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SME
{
    [RequireComponent(typeof(Obstruction))]
    public class PlacementObstruction : MonoBehaviour
    {
        //Specifies that if this object collides with anything it can still be built.  This is used for clipping scenariois of one gameobject into another.
        public bool allowClipping = false;
        /// <summary>
        /// Read by MapManager's IsMapValid and GetInvalidObjects.
        /// </summary>
        public bool canBuild = true;
        private BoxCollider boxCollider;
        /// <summary>
        /// True initially and whenever the object leaves the grid; the overlap events clear it.
        /// While it is true, a move inside the grid marks the object buildable.
        /// </summary>
        private bool noTriggerEvents = true;
        private Material canBuildMaterial;
        private GameObject canBuildCube;
        private Vector3 lastPosition = Vector3.zero;
        private bool deselected = false;
        /// <summary>
        /// Obstruction colliders currently overlapping this object; canBuild returns to true when
        /// this list empties while the object is inside the grid.
        /// </summary>
        private List<Collider> activeColliders;

        public void Initialize()
        {
            //Adds rigidbody component if not already added
            if (gameObject.GetComponent<Rigidbody>() == null)
                gameObject.AddComponent(typeof(Rigidbody));

            //Freezes rigidbody constraints
            GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionX;
            GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionY;
            GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePositionZ;

            GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezeRotationX;
            GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezeRotationY;
            GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezeRotationZ;

            boxCollider = GetComponent<BoxCollider>();
            boxCollider.isTrigger = true;
            // Shrinking the trigger by 0.01 keeps objects that only touch face to face, such as
            // neighbours on the grid, from counting as overlapping.
            boxCollider.size -= new Vector3(.01f, .01f, .01f);

            canBuildMaterial = new Material(Shader.Find("Transparent/Diffuse"));
            ShowValidColor();

            // The cube is a child so it follows the object. Its own collider is removed so it
            // raises no trigger events, and it is scaled 0.1 larger than the trigger so it
            // encloses the object.
            canBuildCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            canBuildCube.transform.parent = transform;

            //Turns off collider on child object
            Destroy(canBuildCube.GetComponent<BoxCollider>());

            //Sets cube settings
            canBuildCube.transform.localScale = boxCollider.size + new Vector3(.1f, .1f, .1f);
            canBuildCube.GetComponent<Renderer>().material = canBuildMaterial;

            //Sets object collider masks to editing layer
            Collider[] colliders = GetComponentsInChildren<Collider>();

            // Only colliders on the axis layer stay enabled, and the trigger is switched back on
            // afterwards, so the object's other colliders neither block placement nor raise
            // events.
            foreach (Collider c in colliders)
            {
                if (c.gameObject.layer != LayerMask.NameToLayer(SnappyMapEditor.Instance.axisLayer))
                    c.enabled = false;
            }

            boxCollider.enabled = true;

            activeColliders = new List<Collider>();
        }

        void Update()
        {
            // Resets the cube's local pose every frame so it stays aligned with the object.
            canBuildCube.transform.localPosition = Vector3.zero;
            canBuildCube.transform.localRotation = Quaternion.identity;

            // Moves shorter than 0.01 units are ignored, so PositionChanged runs only on a real
            // move.
            if (Vector3.Distance(lastPosition, transform.position) > .01f)
                PositionChanged();

            lastPosition = transform.position;

            //If every object that intersects with placement obstruction is removed from active collider list and cant build then something has gone wrong.  Revalidate object
            activeColliders.RemoveAll(item => item == null);

            // Destroyed colliders never send OnTriggerExit, so their null entries are pruned
            // before deciding whether the object is buildable again.
            if (activeColliders.Count == 0 && !canBuild && IsContainedInGrid())
            {
                canBuild = true;
                ShowValidColor();
                if (deselected)
                    HideCube();
            }
        }

        private void PositionChanged()
        {
            // Outside the grid the object is always unbuildable. Inside it, clipping objects are
            // always buildable, and others only while no overlap event has been seen, which leaves
            // overlap cases to the trigger handlers.
            if (!IsContainedInGrid())
            {
                canBuild = false;
                ShowInvalidColor();

                noTriggerEvents = true;
            }
            else if (allowClipping)
            {
                canBuild = true;
                ShowValidColor();
            }
            else if(noTriggerEvents)
            {
                canBuild = true;
                ShowValidColor();
            }
        }

        void OnTriggerEnter(Collider c)
        {
            if (!IsColliderValid(c))
                return;

            if (!allowClipping)
            {
                // The collider is recorded so that OnTriggerExit and Update can tell when the last
                // overlap has ended.
                activeColliders.Add(c);

                canBuild = false;
                ShowInvalidColor();

                noTriggerEvents = false;

                if (deselected)
                    ShowCube();
            }
        }

        /// <summary>
        /// Reasserts the blocked state on every physics step for as long as the overlap lasts.
        /// </summary>
        void OnTriggerStay(Collider c)
        {
            if (!IsColliderValid(c))
                return;

            if (!allowClipping)
            {
                canBuild = false;
                ShowInvalidColor();

                noTriggerEvents = false;
                if (deselected)
                    ShowCube();
            }
        }

        void OnTriggerExit(Collider c)
        {
            if (!IsColliderValid(c))
                return;

            // Removed even when clipping is allowed, so the list stays accurate.
            activeColliders.Remove(c);
            // Buildable again only when the last overlap ends inside the grid.
            if (!allowClipping && activeColliders.Count == 0 && IsContainedInGrid())
            {
                canBuild = true;
                ShowValidColor();

                noTriggerEvents = false;
                if (deselected)
                    HideCube();
            }
        }

        private bool IsColliderValid(Collider c)
        {
            // Only objects on the obstruction or editing layers that carry an Obstruction
            // component count, and those marked DoNotDisturbOtherObstructions are ignored, so they
            // never make this object unbuildable.
            if (c.gameObject.layer == LayerMask.NameToLayer(SnappyMapEditor.Instance.obstructionLayer) ||
                c.gameObject.layer == LayerMask.NameToLayer(SnappyMapEditor.Instance.editingLayer))
            {
                if (c.gameObject.GetComponent<Obstruction>() != null && 
                    !c.gameObject.GetComponent<Obstruction>().DoNotDisturbOtherObstructions())
                {
                    return true;
                }
            }

            return false;
        }

        public virtual void Select()
        {
            deselected = false;
            ShowCube();
        }

        public virtual void Deselect()
        {
            // After deselection the cube stays visible only while the object is unbuildable, as a
            // red warning.
            deselected = true;

            if (canBuild)
                HideCube();
            else
                ShowInvalidColor();

            // A buildable object left below y = 0 is destroyed when it is deselected.
            if (transform.position.y < 0 && canBuild)
                Destroy(gameObject);
        }

        private void ShowValidColor()
        {
            canBuildMaterial.color = new Color(0, 1, 0, .1f);
        }

        private void ShowInvalidColor()
        {
            canBuildMaterial.color = new Color(1, 0, 0, .1f);
        }

        protected virtual void HideCube()
        {
            canBuildCube.SetActive(false);
        }

        protected virtual void ShowCube()
        {
            canBuildCube.SetActive(true);
        }

        private bool IsContainedInGrid()
        {
            Bounds gridBounds = Grid.Instance.GetBounds();
            // The grid's bounds are shifted by the grid's world position and padded by 0.1 in size
            // before the FitsInCube test.
            return boxCollider.FitsInCube(gridBounds.center + Grid.Instance.transform.position, gridBounds.size + new Vector3(.1f, .1f, .1f));
        }
    }
}
