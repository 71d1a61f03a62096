/*
 * Keeps a name-keyed dictionary of maps read from XML text, writes the objects placed in the scene
 * out as a map file, and rebuilds a saved map in the scene. LoadMaps fills the dictionary from
 * bundled TextAssets and from map files on disk. Each text goes through LoadMapAttributes, which
 * parses its header and hands the Map to MapAttributesLoaded, or an error message to
 * MapAttributesLoadError. LoadMap looks a map up by name and runs the LoadMapObjects coroutine,
 * which instantiates each listed prefab under the shared MapRoot object. SaveMapToXML walks the
 * children of that same root, so whatever was loaded or placed there is what gets saved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System;
using System.Linq;
using System.Globalization;

namespace SME
{
    /// <summary>
    /// ExecuteInEditMode makes Start run in the editor as well, which is why Start creates the grid
    /// in both cases but loads maps only in play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class MapManager : MonoBehaviour
    {
        /// <summary>
        /// Maps keyed by name; null until LoadMaps first runs, and replaced by a new dictionary on
        /// every LoadMaps call.
        /// </summary>
        private Dictionary<string, Map> maps;
        public GameObject gridPrefab;
        protected GameObject gridInstance;
        [Tooltip("Loads maps from the resources.assets file post build.  This should be checked for editor testing.")]
        public bool loadMapsFromResourcesAssets = true;
        public bool loadMapsFromBuildDirectory = true;
        /// <summary>
        /// Created lazily by GetMapRoot; every object that is loaded or saved as part of a map
        /// lives under it.
        /// </summary>
        private GameObject mapRoot;

        // Use this for initialization
        protected virtual void Start()
        {
            // Instantiate grid prefab if not already instantiated
            if (gridPrefab != null && Grid.Instance == null)
            {
                // Only created when no Grid exists yet, so a grid already in the scene is reused;
                // the new one is parented to this manager and starts hidden.
                gridInstance = GameObject.Instantiate(gridPrefab, Vector3.zero, Quaternion.identity);
                gridInstance.transform.parent = transform;
                gridInstance.GetComponent<Grid>().HideGrid();
            }

            // Load maps if launching game
            if (Application.isPlaying)
                LoadMaps();
        }

        // Gets the dictionary of maps
        public Dictionary<string, Map> GetMaps(bool reloadFromDisk = true)
        {
            // Reloading is the default, so each plain call re-reads every enabled source and
            // replaces the dictionary.
            if(reloadFromDisk)
                LoadMaps();

            return maps;
        }

        public Map GetMap(string mapName)
        {
            // The maps dictionary must already exist, which is true after Start in play mode or
            // after GetMaps or LoadMap; an unknown name gives null rather than throwing.
            if(maps.ContainsKey(mapName))
                return maps[mapName];
            else
                return null;
        }

        // Returns whether or not the current map can be built
        public virtual bool IsMapValid()
        {
            // Scans every active PlacementObstruction in the scene; a single unbuildable one makes
            // the whole map invalid, and a scene with none counts as valid.
            PlacementObstruction[] obstructions = UnityEngine.Object.FindObjectsOfType<PlacementObstruction>();

            foreach(PlacementObstruction obstruction in obstructions)
            {
                if(!obstruction.canBuild)
                    return false;
            }

            return true;
        }

        // Returns all invalid objects
        public virtual GameObject[] GetInvalidObjects()
        {
            List<GameObject> invalidObjects = new List<GameObject>();
            // Same scan as IsMapValid, but it gathers the game objects of all unbuildable
            // obstructions instead of stopping at the first one.
            PlacementObstruction[] obstructions = UnityEngine.Object.FindObjectsOfType<PlacementObstruction>();

            foreach(PlacementObstruction obstruction in obstructions)
            {
                if(!obstruction.canBuild)
                    invalidObjects.Add(obstruction.gameObject);
            }

            return invalidObjects.ToArray();
        }

        // Loads all the maps form build directory and resources.assets file
        protected virtual void LoadMaps()
        {
            // A fresh dictionary each time, so maps no longer present in any source disappear
            // after a reload.
            maps = new Dictionary<string, Map>();
            
            // Load maps from the resources.assets file
            if (loadMapsFromResourcesAssets)
                LoadMapsFromResources();

            // Load maps from build directory
            if (loadMapsFromBuildDirectory)
                LoadMapsFromBuildDirectory();
        }

        // Loads the maps from the resources.assets file
        protected virtual void LoadMapsFromResources()
        {
            // The map texts in the editor's map folder, relative to the resources folder ("Maps").
            string path = SnappyMapEditor.Instance.mapDirectoryEditor.Substring(SnappyMapEditor.Instance.resourcesDirectory.Length).Trim('/');

            // Each TextAsset becomes a Map, and its asset name, not anything inside the XML, is
            // passed to LoadMapAttributes as the map's name.
            foreach (TextAsset text in Resources.LoadAll(path, typeof(TextAsset)))
            {
                LoadMapAttributes(new Map(text.text), text.name, MapAttributesLoaded, MapAttributesLoadError);
            }
        }

        // Loads the maps from the map directory
        public virtual void LoadMapsFromBuildDirectory()
        {
			maps.Clear();

            // DirectoryInfo resolves a relative path against the process's current directory.
            string dir = SnappyMapEditor.Instance.mapDirectoryBuild;

            DirectoryInfo info = new DirectoryInfo(dir);
            // A missing directory is not an error; the method simply adds nothing.
            if (!info.Exists)
                return;

			FileInfo[] files = info.GetFiles();
			foreach (var fInfo in files)
			{
				// The file's extension, which includes its dot, is lowercased before the
				// comparison, so 'Arena.XML' matches a configured '.xml'; the setting itself must
				// therefore be lowercase for any file to match.
				if (fInfo.Extension.ToLower().Equals(SnappyMapEditor.Instance.mapFileExtension))
                {
                    //Load Map String
                    StreamReader reader = fInfo.OpenText();
                    string map = reader.ReadToEnd();
                    reader.Close();

                    // fInfo.Name keeps the extension, so the attributes of a map read here carry a
                    // name such as 'Arena.xml', while a map from Resources carries its asset name
                    // without one.
                    Map m = new Map(map);

                    //Load Map Attributes
                    LoadMapAttributes(m, fInfo.Name, MapAttributesLoaded, MapAttributesLoadError);
				}
			}
        }

        /// <summary>
        /// Success callback for LoadMapAttributes. Names are unique keys, so a later map with an
        /// existing name is skipped with a warning instead of replacing the first.
        /// </summary>
        protected virtual void MapAttributesLoaded(Map m)
        {
            //Adds map if does not already exist
            if(maps.ContainsKey(m.GetName()))
                Debug.LogWarning("Map: " + m.GetName() + " will not be loaded because a map already exists with the same name");
            else
                maps.Add(m.GetName(), m);
        }

        /// <summary>
        /// Error callback for LoadMapAttributes; it only logs, so the broken map is left out and
        /// the other maps keep loading.
        /// </summary>
        protected virtual void MapAttributesLoadError(string errorMsg)
        {
            Debug.LogError(errorMsg);
        }

        /// <summary>
        /// Writes the objects under MapRoot together with the given attributes;
        /// attributes.mapPreviewImage must be set, because it is PNG-encoded during the write.
        /// </summary>
        public virtual void SaveMap(MapAttributes attributes)
        {
            Debug.Log("Saving map: " + attributes.mapName);
            SaveMapToXML(attributes);
        }

        // Returns the gameobject in which all prefabs are located
        public GameObject GetMapRoot()
        {
            // Unity's overloaded == makes a destroyed root compare equal to null, so a new MapRoot
            // is also created in that case.
            if (mapRoot == null)
                mapRoot = new GameObject("MapRoot");

            return mapRoot;
        }

        /// <summary>
        /// The callback gets false and a message if the name is unknown or an entry fails to load,
        /// or true and the load time in seconds once every prefab is placed; with load balancing
        /// the work spans several frames, so this call returns before the map is built.
        /// </summary>
        public virtual void LoadMap(string mapName, bool useLoadBalancing = false, Action<bool, string> mapLoadedCallback = null)
        {
            Map selectedMap;

            // Allows LoadMap to be called before Start has filled the dictionary.
            if (maps == null)
                LoadMaps();

            //Retrives map map by name
            if (maps.TryGetValue(mapName, out selectedMap))
                Debug.Log("Loading map: " + selectedMap.GetName() + "...");
            else
            {
                Debug.LogError("Unable to load map: " + mapName);
                if (mapLoadedCallback != null)
                    mapLoadedCallback(false, "Unable to find map with name: " + mapName);
                return;
            }

            // Objects are added to MapRoot without clearing it first, so call ClearMap beforehand
            // to replace a map rather than merge into it.
            StartCoroutine(LoadMapObjects(selectedMap, useLoadBalancing, mapLoadedCallback));
        }

        // Deletes all gameobjects in the grid
        public void ClearMap()
        {
            //Destroys all children of the map root
            for (int i = 0; i < GetMapRoot().transform.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so childCount stays the same during
                // the loop and every child is reached by index.
                GameObject.Destroy(GetMapRoot().transform.GetChild(i).gameObject);
            }
        }

        // Takes a screenshot of the center of the screen with the size of the map preview image.
        public virtual void TakeMapPreviewImage(Action<Texture2D> textureCallback)
        {
            // The texture is sized to the preview settings, so ReadPixels fills it exactly
            // starting at its origin.
            Texture2D tex = new Texture2D(SnappyMapEditor.Instance.mapPreviewImageWidth, SnappyMapEditor.Instance.mapPreviewImageHeight);

            StartCoroutine(TakeScreenshotCoroutine(textureCallback, tex));
        }

        protected virtual IEnumerator TakeScreenshotCoroutine(Action<Texture2D> resultTexture, Texture2D tex)
        {
            // ReadPixels copies from the frame being rendered, so it has to wait until rendering
            // of the current frame has finished.
            yield return new WaitForEndOfFrame();

            // The rectangle is centred on the screen: for example, a 1920x1080 screen with a
            // 256x128 preview gives a rectangle starting at (832, 476).
            tex.ReadPixels(new Rect(Screen.width / 2 - SnappyMapEditor.Instance.mapPreviewImageWidth / 2, Screen.height / 2 - SnappyMapEditor.Instance.mapPreviewImageHeight / 2, SnappyMapEditor.Instance.mapPreviewImageWidth, SnappyMapEditor.Instance.mapPreviewImageHeight), 0, 0);
            tex.Apply();

            for (int x = 0; x < SnappyMapEditor.Instance.mapPreviewImageWidth; x++)
            {
                for (int y = 0; y < SnappyMapEditor.Instance.mapPreviewImageHeight; y++)
                {
                    // Forces every pixel's alpha to 1 while keeping its colour, so the preview is
                    // fully opaque whatever alpha the frame held.
                    tex.SetPixel(x, y, new Color(tex.GetPixel(x, y).r, tex.GetPixel(x, y).g, tex.GetPixel(x, y).b, 1));
                }
            }

            tex.Apply();

            // The texture reaches the caller only through this callback, after both Apply calls.
            resultTexture(tex);
        }

        //Saves map to filename.
        protected virtual void SaveMapToXML(MapAttributes attributes)
        {
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.NewLineOnAttributes = true;
            xmlSettings.Indent = true;

            XmlWriter writer;
            // In the editor the file goes into the editor map folder under the data path; in a
            // build the build map folder is created there if absent. The file name is the trimmed
            // map name plus the map extension, so saving under an existing name overwrites that
            // file.
            if (Application.isEditor)
                writer = XmlWriter.Create(Application.dataPath + SnappyMapEditor.Instance.mapDirectoryEditor.Substring(6) + "/" + attributes.mapName.Trim() + SnappyMapEditor.Instance.mapFileExtension, xmlSettings);
            else
            {
                if (!Directory.Exists(Application.dataPath + SnappyMapEditor.Instance.mapDirectoryBuild))
                    Directory.CreateDirectory(Application.dataPath + SnappyMapEditor.Instance.mapDirectoryBuild);
                writer = XmlWriter.Create(Application.dataPath + SnappyMapEditor.Instance.mapDirectoryBuild + "/" + attributes.mapName.Trim() + SnappyMapEditor.Instance.mapFileExtension, xmlSettings);
            }

            writer.WriteStartDocument();

            // The layout written here must match what the loaders read: Map/MapInfo with MapName,
            // Author, Description, Size (Width, Height) and PreviewImage (Width, Height, Data),
            // then Map/GameObjects with one Prefab per object holding Name, Pos (X, Y, Z) and Rot
            // (X, Y, Z).
            writer.WriteStartElement("Map");

            writer.WriteStartElement("MapInfo");

            writer.WriteStartElement("MapName");
            writer.WriteString(attributes.mapName.Trim());
            writer.WriteEndElement();

            writer.WriteStartElement("Author");
            writer.WriteString(attributes.mapAuthor);
            writer.WriteEndElement();

            writer.WriteStartElement("Description");
            writer.WriteString(attributes.mapDescription);
            writer.WriteEndElement();

            writer.WriteStartElement("Size");

            writer.WriteStartElement("Width");
            // WriteValue formats floats independently of culture, which matches the invariant
            // parsing used on load; Size is read back with int.Parse, so map sizes must be whole
            // numbers for the map to load.
            writer.WriteValue(attributes.mapSize.x);
            writer.WriteEndElement();

            writer.WriteStartElement("Height");
            writer.WriteValue(attributes.mapSize.y);
            writer.WriteEndElement();

            writer.WriteEndElement();

            // LoadMapAttributes requires the preview image's Width and Height.
            writer.WriteStartElement("PreviewImage");

            writer.WriteStartElement("Width");
            // The configured preview size is written, not the texture's own size, and
            // LoadMapAttributes uses these values to create the texture before loading the data.
            writer.WriteValue(SnappyMapEditor.Instance.mapPreviewImageWidth);
            writer.WriteEndElement();

            writer.WriteStartElement("Height");
            writer.WriteValue(SnappyMapEditor.Instance.mapPreviewImageHeight);
            writer.WriteEndElement();

            writer.WriteStartElement("Data");
            // The preview is encoded to PNG and then to Base64, which the loader reverses with
            // FromBase64String and LoadImage.
            writer.WriteString(MapAttributes.ConvertImageToString(attributes.mapPreviewImage));
            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.WriteStartElement("GameObjects");

            // Every direct child of MapRoot is saved with its name, world position and rotation;
            // deeper children are not written as separate entries.
            for (int i = 0; i < GetMapRoot().transform.childCount; i++)
            {
                GameObject curChild = GetMapRoot().transform.GetChild(i).gameObject;
                writer.WriteStartElement("Prefab");

                writer.WriteStartElement("Name");
                // The name is saved as it is, so it must carry the group prefix that
                // LoadMapObjects splits off to find the prefab.
                writer.WriteString(curChild.name);
                writer.WriteEndElement();

                writer.WriteStartElement("Pos");

                writer.WriteStartElement("X");
                writer.WriteValue(curChild.transform.position.x);
                writer.WriteEndElement();

                writer.WriteStartElement("Y");
                writer.WriteValue(curChild.transform.position.y);
                writer.WriteEndElement();

                writer.WriteStartElement("Z");
                writer.WriteValue(curChild.transform.position.z);
                writer.WriteEndElement();

                writer.WriteEndElement();

                writer.WriteStartElement("Rot");

                writer.WriteStartElement("X");
                // Rotations are rounded to whole degrees, so fractional angles are lost on save.
                writer.WriteValue(Mathf.RoundToInt(curChild.transform.eulerAngles.x));
                writer.WriteEndElement();

                writer.WriteStartElement("Y");
                writer.WriteValue(Mathf.RoundToInt(curChild.transform.eulerAngles.y));
                writer.WriteEndElement();

                writer.WriteStartElement("Z");
                writer.WriteValue(Mathf.RoundToInt(curChild.transform.eulerAngles.z));
                writer.WriteEndElement();

                writer.WriteEndElement();

                writer.WriteEndElement();
            }

            writer.WriteEndElement();

            writer.WriteEndDocument();
            // Close flushes the written XML to the file.
            writer.Close();
        }

        //Loads map attributes from the XML string
        protected virtual void LoadMapAttributes(Map map, string name = null, Action<Map> success = null, Action<string> error = null)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver keeps the parser from fetching external resources that the XML
                // refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(map.GetXMLData());

                XmlNode mapInfo = xmlDoc.SelectSingleNode("Map/MapInfo");
            
				//Get Map Name
				string mapName = name;

                //Retrieve map size
                XmlNode mapSize = xmlDoc.SelectSingleNode("Map/MapInfo/Size");
                // A missing Size, Width or Height element, or a fractional value, throws here, and
                // the catch below reports the map as unloadable.
                Vector2 size = new Vector2(int.Parse(mapSize.SelectSingleNode("Width").InnerText), int.Parse(mapSize.SelectSingleNode("Height").InnerText));

                //Get map preview image
                XmlNode mapPreviewImage = xmlDoc.SelectSingleNode("Map/MapInfo/PreviewImage");
                // A PreviewImage element with Width and Height is required; without it this throws.
                int width = int.Parse(mapPreviewImage.SelectSingleNode("Width").InnerText);
                int height = int.Parse(mapPreviewImage.SelectSingleNode("Height").InnerText);

                //Set map map attributes
                MapAttributes attributes = new MapAttributes();
                // The name argument, not the saved MapName element, becomes the map's name, so
                // renaming the file or asset renames the map.
                attributes.mapName = mapName;
                attributes.mapSize = size;
                // Author, description and preview data are read where the map holds them.
                XmlNode mapAuthor = mapInfo.SelectSingleNode("Author");
                if (mapAuthor != null)
                    attributes.mapAuthor = mapAuthor.InnerText;
                XmlNode mapDescription = mapInfo.SelectSingleNode("Description");
                if (mapDescription != null)
                    attributes.mapDescription = mapDescription.InnerText;
                XmlNode previewData = mapPreviewImage.SelectSingleNode("Data");
                if (previewData != null)
                {
                    // The texture is created at the stored size, and LoadImage then resizes it to
                    // match the decoded image.
                    attributes.mapPreviewImage = new Texture2D(width, height);
                    attributes.mapPreviewImage.LoadImage(Convert.FromBase64String(previewData.InnerText));
                }
                map.SetMapAttributes(attributes);
                // success is invoked without a null check, so a caller must give one.
                success(map);
            }
            catch (Exception e)
            {
                // A map that cannot be read is reported, and the other maps still load.
                error("Unable to load map " + name + ": " + e.Message);
            }
        }

        //Loads gameobjects from nodes
        protected virtual IEnumerator LoadMapObjects(Map map, bool useLoadBalancing, Action<bool, string> mapLoadedCallback)
        {
            //Reset size of grid to match the map size
            if (Grid.Instance != null)
                Grid.Instance.SetGridSize((int)map.GetMapSize().x, (int)map.GetMapSize().y);

            // The map's XML text is parsed again here; only the Prefab elements are used, in
            // document order.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(map.GetXMLData());
            XmlNodeList prefabs = xmlDoc.SelectNodes("Map/GameObjects/Prefab");

            // Set on the first bad entry. The loop then stops, the failure callback has already
            // been invoked once and the success callback is skipped; objects placed before the
            // failure stay under MapRoot.
            bool error = false;

            // startTime measures the whole load for the success message, while timeDifference
            // marks the start of the current frame's slice of work.
            float startTime = Time.realtimeSinceStartup;

            float timeDifference = Time.realtimeSinceStartup;

            foreach (XmlNode prefab in prefabs)
            {
                //Load balances the loading of the scene so that the frame rate doesnt completely drop to 0 during loading.
                if (useLoadBalancing && Time.realtimeSinceStartup - timeDifference > SnappyMapEditor.Instance.loadingMaxFrameTime / 1000)
                {
                    // Once a slice has run longer than loadingMaxFrameTime divided by 1000,
                    // compared against elapsed seconds, the loop yields until the end of the
                    // frame; without load balancing the whole loop runs in a single frame.
                    yield return new WaitForEndOfFrame();
                    timeDifference = Time.realtimeSinceStartup;
                }

                //Retreives prefab name
                string name = prefab.SelectSingleNode("Name").InnerText;

                //Retrieves x and y coordinates of prefab
                XmlNode posNode = prefab.SelectSingleNode("Pos");
                float zPos = 0f;

                // Each coordinate is parsed with the invariant culture, matching how SaveMapToXML
                // wrote it, so a comma-decimal locale does not break loading; any value that will
                // not parse stops the load with a position error.
                float xPos;
                //Try to parse float
                if (!float.TryParse(posNode.SelectSingleNode("X").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out xPos))
                {
                    //Invalid value
                    if (mapLoadedCallback != null)
                        mapLoadedCallback(false, "Invalid position value, " + name);
                    error = true;
                    break;
                }

                float yPos;
                //Try to parse float
                if (!float.TryParse(posNode.SelectSingleNode("Y").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out yPos))
                {
                    //Invalid value
                    if (mapLoadedCallback != null)
                        mapLoadedCallback(false, "Invalid position value, " + name);
                    error = true;
                    break;
                }

                //Try to parse float
                if (!float.TryParse(posNode.SelectSingleNode("Z").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out zPos))
                {
                    //Invalid value
                    if (mapLoadedCallback != null)
                        mapLoadedCallback(false, "Invalid position value, " + name);
                    error = true;
                    break;
                }


                //Retrieves x and y rotations of prefab
                XmlNode rotNode = prefab.SelectSingleNode("Rot");
                float zRot = 0f;

                // Rotations use the same parsing. Saved rotations are whole degrees, but
                // fractional values in hand-edited files also parse.
                float xRot;
                //Try to parse float
                if (!float.TryParse(rotNode.SelectSingleNode("X").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot))
                {
                    //Invalid value
                    if (mapLoadedCallback != null)
                        mapLoadedCallback(false, "Invalid rotation value, " + name);
                    error = true;
                    break;
                }

                float yRot;
                //Try to parse float
                if (!float.TryParse(rotNode.SelectSingleNode("Y").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot))
                {
                    //Invalid value
                    if(mapLoadedCallback != null)
                        mapLoadedCallback(false, "Invalid rotation value, " + name);
                    error = true;
                    break;
                }

                //Try to parse float
                if (!float.TryParse(rotNode.SelectSingleNode("Z").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot))
                {
                    //Invalid value
                    if (mapLoadedCallback != null)
                        mapLoadedCallback(false, "Invalid rotation value, " + name);
                    error = true;
                    break;
                }

                //Set so that map editor can get proper game prefab 
                GameObject prefabToInstantiate = null;

                // The stored name is split at its first underscore: 'Walls_Stone' asks the prefab
                // manager for 'Stone' in group 'Walls', and a name with no underscore gives a null
                // group.
                prefabToInstantiate = SnappyMapEditor.Instance.prefabManager.GetMapEditorPrefab(PrefabGroup.GetPrefabGroupFromGameObject(name), PrefabGroup.GetGameObjectNameWithoutPrefabGroup(name));

                // A prefab the manager cannot supply stops the whole load rather than skipping
                // only that entry.
                if (prefabToInstantiate == null)
                {
                    if (mapLoadedCallback != null)
                        mapLoadedCallback(false, "Unable to find specified prefab, " + name);
                    error = true;
                    break;
                }

                GameObject instantiated = ExtensionMethods.Instantiate(prefabToInstantiate, new Vector3(xPos, yPos, zPos), new Vector3(xRot, yRot, zRot));

                // Re-applies the group prefix from the saved name, so saving again writes the same
                // group; when the saved name had no group, the null group concatenates as empty
                // and the name starts with the divider.
                instantiated.name = PrefabGroup.GetGameObjectNameWithPrefabGroup(PrefabGroup.GetPrefabGroupFromGameObject(name), instantiated.name);

                // Parenting the object under MapRoot is what lets ClearMap and SaveMapToXML find
                // it.
                instantiated.transform.parent = GetMapRoot().transform;
            }

            // Reached only when the loop finishes without a break, so success is reported once and
            // never after a failure.
            if (mapLoadedCallback != null && !error)
                mapLoadedCallback(true, "Load time " + (Time.realtimeSinceStartup - startTime) + " seconds");
        }
    }
}
