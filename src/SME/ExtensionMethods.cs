using UnityEngine;

namespace SME
{
    public static class ExtensionMethods
    {
        public static GameObject Instantiate(this GameObject prefab, Vector3 position, Vector3 euler)
        {
            return prefab.Instantiate(position, Quaternion.Euler(euler));
        }

        // The clone keeps the prefab's name (no "(Clone)"), so a saved name finds its prefab again.
        public static GameObject Instantiate(this GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject clone = UnityEngine.Object.Instantiate(prefab, position, rotation);
            clone.name = prefab.name;
            return clone;
        }

        // True when the collider's world bounds lie inside the cube centred at center.
        public static bool FitsInCube(this BoxCollider collider, Vector3 center, Vector3 size)
        {
            return Inside(collider.bounds, center, size, true);
        }

        // 2D colliders are checked on x and y only.
        public static bool FitsInCube(this BoxCollider2D collider, Vector3 center, Vector3 size)
        {
            return Inside(collider.bounds, center, size, false);
        }

        private static bool Inside(Bounds b, Vector3 center, Vector3 size, bool checkZ)
        {
            Vector3 min = center - size / 2f;
            Vector3 max = center + size / 2f;
            return b.min.x >= min.x && b.max.x <= max.x &&
                   b.min.y >= min.y && b.max.y <= max.y &&
                   (!checkZ || (b.min.z >= min.z && b.max.z <= max.z));
        }
    }
}
