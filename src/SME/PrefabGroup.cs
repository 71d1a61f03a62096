/*
 * Builds and splits object names of the form group + "_" + name, which is how a placed object
 * records the prefab group it came from. The overloads accept the group and the object either as
 * objects or as plain strings, and each pair gives the same result for the same names.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SME
{
    [Serializable]
    public class PrefabGroup
    {
        private const string divider = "_";
        public string name;
        public List<string> paths;

        public PrefabGroup(string name)
        {
            this.name = name;

            paths = new List<string>();
            // A new group starts with one empty-string path.
            paths.Add(string.Empty);
        }

        /// <summary>
        /// Joins group and name with the divider; the split methods undo this only when the group
        /// name has no underscore of its own.
        /// </summary>
        public static string GetGameObjectNameWithPrefabGroup(PrefabGroup prefabGroup, GameObject obj)
        {
            return prefabGroup.name + divider + obj.name;
        }

        public static string GetGameObjectNameWithPrefabGroup(string prefabGroup, GameObject obj)
        {
            return prefabGroup + divider + obj.name;
        }

        public static string GetGameObjectNameWithPrefabGroup(PrefabGroup prefabGroup, string gameObjectName)
        {
            return prefabGroup.name + divider + gameObjectName;
        }

        public static string GetGameObjectNameWithPrefabGroup(string prefabGroup, string gameObjectName)
        {
            return prefabGroup + divider + gameObjectName;
        }

        public static string GetPrefabGroupFromGameObject(GameObject obj)
        {
            // Splits at the first underscore: 'Walls_Stone_Big' gives 'Walls', and a name without
            // an underscore gives null.
            if (obj.name.IndexOf(divider) == -1)
                return null;

            return obj.name.Substring(0, obj.name.IndexOf(divider));
        }

        /// <summary>
        /// Same split on a plain string: 'Walls_Stone' gives 'Walls', and no underscore gives null.
        /// </summary>
        public static string GetPrefabGroupFromGameObject(string gameObjectName)
        {
            if (gameObjectName.IndexOf(divider) == -1)
                return null;

            return gameObjectName.Substring(0, gameObjectName.IndexOf(divider));
        }

        public static string GetGameObjectNameWithoutPrefabGroup(GameObject obj)
        {
            if (obj.name.Contains(divider))
                return obj.name.Substring(obj.name.IndexOf(divider) + 1);
            else
                return obj.name;
        }

        /// <summary>
        /// Returns everything after the first underscore: 'Walls_Stone_Big' gives 'Stone_Big', and
        /// a name without an underscore is returned unchanged.
        /// </summary>
        public static string GetGameObjectNameWithoutPrefabGroup(string gameObjectName)
        {
            if (gameObjectName.Contains(divider))
                return gameObjectName.Substring(gameObjectName.IndexOf(divider) + 1);
            else
                return gameObjectName;
        }
    }
}
