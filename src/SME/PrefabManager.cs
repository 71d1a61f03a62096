/*
 * Indexes prefabs loaded from Resources by prefab group name and then by prefab name, and answers
 * lookups for prefabs, group names and preview icons. The index is built in Start from the
 * editor's prefab group list, or on the first GetMapEditorPrefab call if that comes earlier.
 * GetPrefabsInPrefabGroup reads the index directly. Preview icons are looked up in a PrefabIcons
 * subfolder beside the prefab's resource path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SME
{
    public class PrefabManager : MonoBehaviour
    {
        public static string previewImageFolderName = "PrefabIcons";
        public Texture2D missingIcon;

        /// <summary>
        /// Maps a group name to a map from prefab name to prefab. It stays null until Start or
        /// GetMapEditorPrefab builds it.
        /// </summary>
        protected Dictionary<string, Dictionary<string, GameObject>> mapEditorObjects;

        protected virtual void Start()
        {
            mapEditorObjects = GetMapEditorPrefabs();
        }

        protected virtual Dictionary<string, Dictionary<string, GameObject>> GetMapEditorPrefabs()
        {
            Dictionary<string, Dictionary<string, GameObject>> r = new Dictionary<string, Dictionary<string, GameObject>>();

            foreach (PrefabGroup prefabGroup in SnappyMapEditor.Instance.prefabGroups)
            {
                // The first group with a given name wins; a later group with the same name is
                // skipped with a warning, together with all of its paths.
                if (r.ContainsKey(prefabGroup.name))
                {
                    Debug.LogWarning("PrefabGroup: " + prefabGroup.name + " will not be loaded since there is already a prefab group with that name");
                    continue;
                }
                else
                {
                    r.Add(prefabGroup.name, new Dictionary<string, GameObject>());
                }

                foreach (string path in prefabGroup.paths)
                {
                    // Resources.Load paths are relative to a Resources folder, so everything up to
                    // "Resources/" is stripped; "Props/Resources/Walls" becomes "Walls".
                    foreach (GameObject go in Resources.LoadAll(path.Split(new[] { "Resources/" }, StringSplitOptions.None).Last(), typeof(GameObject)))
                    {
                        // Within a group, the first prefab loaded under a name is kept, even when
                        // two different paths hold prefabs of that name.
                        if (r[prefabGroup.name].ContainsKey(go.name))
                        {
                            Debug.LogWarning("Prefab: " + go.name + " will not be loaded because another prefab with that name already exists in this prefab group");
                        }
                        else
                        {
                            r[prefabGroup.name].Add(go.name, go);
                        }
                    }
                }
            }

            return r;
        }

        public virtual GameObject GetMapEditorPrefab(string prefabGroup, string prefabName)
        {
            // Builds the index here so lookups work when they come before this component's Start
            // has run.
            if (mapEditorObjects == null)
            {
                mapEditorObjects = GetMapEditorPrefabs();
            }

            GameObject gameObject;
            // An unknown group or prefab name gives null rather than an exception.
            if (mapEditorObjects.ContainsKey(prefabGroup) && mapEditorObjects[prefabGroup].TryGetValue(prefabName, out gameObject))
            {
                return gameObject;
            }
            else
            {
                return null;
            }
        }

        public virtual GameObject[] GetPrefabsInPrefabGroup(string prefabGroup)
        {
            List<GameObject> r = new List<GameObject>();

            // An unknown group name yields an empty array.
            if (mapEditorObjects.ContainsKey(prefabGroup))
            {
                foreach (KeyValuePair<string, GameObject> kvp in mapEditorObjects[prefabGroup])
                {
                    r.Add(kvp.Value);
                }
            }

            return r.ToArray();
        }

        /// <summary>
        /// Searches the editor's list rather than the index, returning the first group with this
        /// name in list order, or null.
        /// </summary>
        public virtual PrefabGroup GetPrefabGroupByName(string name)
        {
            foreach (PrefabGroup prefabGroup in SnappyMapEditor.Instance.prefabGroups)
            {
                if (prefabGroup.name.Equals(name))
                {
                    return prefabGroup;
                }
            }

            return null;
        }

        public virtual string[] GetPrefabGroupNames()
        {
            List<string> r = new List<string>();

            foreach (PrefabGroup prefabGroup in SnappyMapEditor.Instance.prefabGroups)
            {
                r.Add(prefabGroup.name);
            }

            return r.ToArray();
        }

        public virtual Texture2D GetPrefabIcon(string prefabGroupName, string objName)
        {
            // A prefab missing from the index gets missingIcon straight away.
            GameObject go = GetMapEditorPrefab(prefabGroupName, objName);

            if (go == null)
            {
                return missingIcon;
            }

            // This is not null here: the prefab was found in the index, so a group with this name
            // is in the editor's list.
            foreach (string s in GetPrefabGroupByName(prefabGroupName).paths)
            {
                string path = s.Split(new[] { "Resources/" }, StringSplitOptions.None).Last();

                // The first path that actually holds a resource named objName decides the result.
                // For example, the path "Assets/Resources/Walls" with "Door" tries
                // "Walls/PrefabIcons/Door".
                if (Resources.Load(path + "/" + objName) != null)
                {
                    Texture2D icon = Resources.Load<Texture2D>(path + "/" + previewImageFolderName + "/" + objName);

                    if (icon != null)
                    {
                        return icon;
                    }
                    else
                    {
                        // If the owning folder has no icon, the result is missingIcon; later paths
                        // are not tried.
                        return missingIcon;
                    }
                }
            }

            return missingIcon;
        }
    }
}
