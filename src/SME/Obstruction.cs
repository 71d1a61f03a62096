/*
 * Gives a placeable object a footprint measured in whole units and the settings for fitting it on
 * the grid. The footprint sizes drive a BoxCollider that Awake or SetDimensions creates.
 * GetDimensionsWithRotation swaps the sizes for quarter-turn rotations, and SnapToGrid uses the
 * result to place the object on whole or half coordinates along each axis. The remaining members
 * expose the overlap, snapping and rotation-snap settings to other code.
 */
using System;
using UnityEngine;

namespace SME
{
    [Serializable]
    public class Obstruction : MonoBehaviour
    {
        [Tooltip("Allows the obstruction to intersect with other obstructions")]
        [SerializeField]
        protected bool allowOverlappingObstructions = false;
        [Tooltip("Allows this obstruction to not invalidate other obstructions that it intersects with")]
        [SerializeField]
        protected bool doNotDisturbOtherObstructions = false;
        /// <summary>
        /// Footprint along each local axis; the collider is sized from these values.
        /// </summary>
        [SerializeField]
        protected int sizeX = 1;
        [SerializeField]
        protected int sizeY = 1;
        [SerializeField]
        protected int sizeZ = 1;
        /// <summary>
        /// Not serialized, so a collider assigned in the inspector is not kept here; Awake or
        /// SetDimensions adds one whenever this is null.
        /// </summary>
        private BoxCollider boxCollider;
        [SerializeField]
        [Tooltip("Snaps the obstruction to the grid")]
        protected bool snapToGrid = true;
        [SerializeField]
        protected bool rotationSnap = true;
        /// <summary>
        /// The Range attribute limits only inspector input; SetRotationSnapAngle stores any value
        /// it is given.
        /// </summary>
        [SerializeField]
        [Range(1, 360)]
        protected int snapAngle = 90;

        protected virtual void Awake()
        {
            //Adds box collider is not set in the inspector
            if (boxCollider == null)
            {
                boxCollider = gameObject.AddComponent<BoxCollider>();
                boxCollider.size = new Vector3(sizeX, sizeY, sizeZ);
            }
        }

        // Snaps gameobject to the grid.
        public virtual void SnapToGrid()
        {
            float posX = 0;
            float posY = 0;
            float posZ = 0;

            // An even extent centres on a whole coordinate and an odd one on a half coordinate:
            // with width 2 an x of 3.4 snaps to 3, and with width 1 it snaps to 3.5.
            if ((int)GetDimensionsWithRotation().x % 2 == 0)
            {
                // Mathf.Round sends an exact .5 to the nearest even number, so 2.5 becomes 2 and
                // 3.5 becomes 4.
                posX = Mathf.Round(transform.position.x);
            }
            else
            {
                // Rounds to the nearest half, then moves whole results up by a half: 2.1 gives
                // 4.2, then 4, then 2.0, then 2.5, while 2.8 gives 5.6, then 6, then 3.0, then
                // 3.5.
                posX = transform.position.x * 2;
                posX = (float)System.Math.Round(posX, MidpointRounding.AwayFromZero) / 2;
                if (posX % 1f == 0)
                    posX += 0.5f;
            }

            if ((int)GetDimensionsWithRotation().y % 2 == 0)
            {
                posY = Mathf.Round(transform.position.y);
            }
            else
            {
                posY = transform.position.y * 2;
                posY = (float)System.Math.Round(posY, MidpointRounding.AwayFromZero) / 2;
                if (posY % 1f == 0)
                    posY += 0.5f;
            }

            if ((int)GetDimensionsWithRotation().z % 2 == 0)
            {
                posZ = Mathf.Round(transform.position.z);
            }
            else
            {
                posZ = transform.position.z * 2;
                posZ = (float)System.Math.Round(posZ, MidpointRounding.AwayFromZero) / 2;
                if (posZ % 1f == 0)
                    posZ += 0.5f;
            }

            transform.position = new Vector3(posX, posY, posZ);
        }

        // Sets the dimensions of the obstruction
        public void SetDimensions(int x, int y, int z)
        {
            // Updates the footprint and resizes the collider, adding one first if none exists yet.
            sizeX = x;
            sizeY = y;
            sizeZ = z;

            //Adds box collider is not set in the inspector
            if (boxCollider == null)
            {
                boxCollider = gameObject.AddComponent<BoxCollider>();
            }

            boxCollider.size = new Vector3(sizeX, sizeY, sizeZ);
        }

        // Returns the dimensions of the obstruction
        public Vector3 GetDimensions()
        {
            return new Vector3(sizeX, sizeY, sizeZ);
        }

        /// <summary>
        /// Returns the footprint after rotation, for snapping. Each Euler angle is rounded to whole
        /// degrees, and the sizes are swapped according to which axes sit at 90 or 270; size
        /// (1,2,3) turned 90 about Y gives (3,2,1). Any other combination, such as 45 degrees or an
        /// angle that rounds to 360, returns the sizes unchanged.
        /// </summary>
        public virtual Vector3 GetDimensionsWithRotation()
        {
            int x = sizeX;
            int y = sizeY;
            int z = sizeZ;

            int rotX = Mathf.RoundToInt(transform.rotation.eulerAngles.x);
            int rotY = Mathf.RoundToInt(transform.rotation.eulerAngles.y);
            int rotZ = Mathf.RoundToInt(transform.rotation.eulerAngles.z);

            //Rotation - 90 & 270 X axis before anything else
            if ((rotX == 90 || rotX == 270) && (rotY == 0 || rotY == 180) && (rotZ == 0 || rotZ == 180))
            {
                y = sizeZ;
                z = sizeY;
            }
            else if ((rotX == 0 || rotX == 180) && (rotY == 90 || rotY == 270) && (rotZ == 0 || rotZ == 180))
            {
                x = sizeZ;
                z = sizeX;
            }
            else if ((rotX == 0 || rotX == 180) && (rotY == 0 || rotY == 180) && (rotZ == 90 || rotZ == 270))
            {
                x = sizeY;
                y = sizeX;
            }
            else if ((rotX == 90 || rotX == 270) && (rotY == 90 || rotY == 270) && (rotZ == 0 || rotZ == 180))
            {
                x = sizeY;
                y = sizeZ;
                z = sizeX;
            }
            else if ((rotX == 90 || rotX == 270) && (rotY == 0 || rotY == 180) && (rotZ == 90 || rotZ == 270))
            {
                x = sizeY;
                y = sizeZ;
                z = sizeX;
            }
            else if ((rotX == 0 || rotX == 180) && (rotY == 90 || rotY == 270) && (rotZ == 90 || rotZ == 270))
            {
                x = sizeZ;
                y = sizeX;
                z = sizeY;
            }
            else if ((rotX == 90 || rotX == 270) && (rotY == 90 || rotY == 270) && (rotZ == 90 || rotZ == 270))
            {
                y = sizeZ;
                z = sizeY;
            }

            return new Vector3(x, y, z);
        }

        public Bounds GetBounds()
        {
            // Valid only once the collider exists, that is after Awake or SetDimensions.
            return boxCollider.bounds;
        }

        public bool IsSnappedToGrid()
        {
            return snapToGrid;
        }

        public bool AllowOverlappingObstructions()
        {
            return allowOverlappingObstructions;
        }

        public bool DoNotDisturbOtherObstructions()
        {
            return doNotDisturbOtherObstructions;
        }

        //Snapping to preset angles values

        //Sets the rotationSnap bool
        public void ToggleRotationSnap(bool isEnabled)
        {
            rotationSnap = isEnabled;
        }

        //Sets the snap angle
        public void SetRotationSnapAngle(int angle)
        {
            snapAngle = angle;
        }

        //Returns true if rotation snapping is enabled
        public bool IsRotationSnapped()
        {
            return rotationSnap;
        }

        public int GetRotationSnapAngle()
        {
            return snapAngle;
        }
    }
}
