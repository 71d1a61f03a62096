/*
 * Implements the 2D map manager. It creates a hidden grid when none exists, judges map validity
 * from every PlacementObstruction2D in the scene, and rebuilds a saved map from XML.
 * LoadMapObjects resizes the grid to the map, then reads the name, position and rotation of each
 * Prefab node. It looks each prefab up through the prefab manager, instantiates it under the map
 * root and strips its editing components. Loading can spread over several frames. The callback
 * receives either one failure message for the first bad entry or one success message with the
 * elapsed time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace SME {

	[ExecuteInEditMode]
	public class MapManager2D : MapManager {
		protected override void Start() {
			// A grid is only created when a prefab is assigned and no Grid2D singleton exists, so
			// a scene that already has a grid keeps it.
			if (gridPrefab != null && Grid2D.Instance == null) {
				gridInstance = gridPrefab.Instantiate(Vector3.zero, Quaternion.identity);
				gridInstance.transform.parent = transform;
				gridInstance.GetComponent<Grid2D>().HideGrid();
			}
			// ExecuteInEditMode makes Start run in the editor as well, but maps are only loaded
			// while playing.
			if (Application.isPlaying) {
				LoadMaps();
			}
		}
		
		public override bool IsMapValid() {
			
			// A single obstruction that cannot be built makes the whole map invalid; a scene with
			// no obstructions is valid.
			PlacementObstruction2D[] obstructions = FindObjectsOfType<PlacementObstruction2D>();
			foreach (PlacementObstruction2D obstruction in obstructions) {
				if (!obstruction.canBuild) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Uses the same test as IsMapValid but collects every offending object instead of stopping
		/// at the first.
		/// </summary>
		public override GameObject[] GetInvalidObjects() {
			List<GameObject> invalidObjects = new List<GameObject>();
			PlacementObstruction2D[] obstructions = FindObjectsOfType<PlacementObstruction2D>();
			foreach (PlacementObstruction2D obstruction in obstructions) {
				if (!obstruction.canBuild) {
					invalidObjects.Add(obstruction.gameObject);
				}
			}
			return invalidObjects.ToArray();
		}
		
		protected override IEnumerator LoadMapObjects(Map map, bool useLoadBalancing, Action<bool, string> mapLoadedCallback) {
			// The map size is truncated to whole cells before the grid is resized.
			if (Grid2D.Instance != null)
				Grid2D.Instance.SetGridSize((int)map.GetMapSize().x, (int)map.GetMapSize().y);
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(map.GetXMLData());
			// Only Prefab elements under Map/GameObjects are read. An empty match skips the loop
			// and goes straight to the success callback.
			XmlNodeList prefabs = xmlDoc.SelectNodes ("Map/GameObjects/Prefab");
			bool error = false;
			float startTime = Time.realtimeSinceStartup;
			// timeDifference marks when the current frame's share of loading began; it resets
			// after each yield.
			float timeDifference = Time.realtimeSinceStartup;
			foreach (XmlNode prefab in prefabs)
			{
				// loadingMaxFrameTime is in milliseconds. With 10, the loader yields once 0.01 s
				// has passed since the last reset. The check comes before each prefab, so every
				// frame loads at least one.
				if(useLoadBalancing && (Time.realtimeSinceStartup - timeDifference) > (SnappyMapEditor.Instance.loadingMaxFrameTime / 1000f)) {
					yield return new WaitForEndOfFrame();
					timeDifference = Time.realtimeSinceStartup;
				}
				string name = prefab.SelectSingleNode("Name").InnerText;
				XmlNode posNode = prefab.SelectSingleNode ("Pos");
				float zPos = 0;
				float xPos;
				float yPos;
				// Values are parsed with the invariant culture, so decimals use a period whatever
				// the system locale. On any parse failure the callback gets the prefab name, error
				// is set and the loop stops; objects created before it stay in the scene.
				if(!float.TryParse(posNode.SelectSingleNode("X").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out xPos)) {
					if(mapLoadedCallback != null) {
						mapLoadedCallback(false, "Invalid position value, " + name);
					}
					error = true;
					break;
				}
				if(!float.TryParse(posNode.SelectSingleNode("Y").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out yPos)) {
					if(mapLoadedCallback != null) {
						mapLoadedCallback(false, "Invalid position value, " + name);
					}
					error = true;
					break;
				}
				if(!float.TryParse(posNode.SelectSingleNode("Z").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out zPos)) {
					if(mapLoadedCallback != null) {
						mapLoadedCallback (false, "Invalid position value, " + name);
					}
					error = true;
					break;
				}
				XmlNode rotNode = prefab.SelectSingleNode("Rot");
				float zRot = 0;
				float xRot;
				float yRot;
				if(!float.TryParse(rotNode.SelectSingleNode("X").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot)) {
					if(mapLoadedCallback != null) {
						mapLoadedCallback(false, "Invalid rotation value, " + name);
					}
					error = true;
					break;
				}
				if(!float.TryParse(rotNode.SelectSingleNode("Y").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot)) {
					if(mapLoadedCallback != null) {
						mapLoadedCallback(false, "Invalid rotation value, " + name);
					}
					error = true;
					break;
				}
				if(!float.TryParse(rotNode.SelectSingleNode("Z").InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot)) {
					if(mapLoadedCallback != null) {
						mapLoadedCallback(false, "Invalid rotation value, " + name);
					}
					error = true;
					break;
				}
				GameObject prefabToInstantiate = null;
				
				// The stored name carries its prefab group. It is split into group and bare name
				// for the lookup.
				prefabToInstantiate = SnappyMapEditor.Instance.prefabManager.GetMapEditorPrefab(PrefabGroup.GetPrefabGroupFromGameObject(name), PrefabGroup.GetGameObjectNameWithoutPrefabGroup(name));
				
				if(prefabToInstantiate == null) {
					if(mapLoadedCallback != null) {
						mapLoadedCallback(false, "Unable to find specified prefab, " + name);
					}
					error = true;
					break;
				}
				GameObject instantiated = prefabToInstantiate.Instantiate(new Vector3(xPos, yPos, zPos), new Vector3(xRot, yRot, zRot));
				// The instance is renamed with the group from the stored name, in the same
				// combined form that the lookup above splits.
				instantiated.name = PrefabGroup.GetGameObjectNameWithPrefabGroup(PrefabGroup.GetPrefabGroupFromGameObject(name), instantiated.name);
				instantiated.transform.parent = GetMapRoot().transform;
				// Loaded objects lose their Obstruction2D and BoxCollider2D, so placement triggers
				// and 2D raycasts no longer find them.
				Destroy(instantiated.GetComponent<Obstruction2D>());
				Destroy(instantiated.GetComponent<BoxCollider2D>());
			}
			// The success message is skipped after an error, so each load reports at most once.
			if (mapLoadedCallback != null && !error) {
				mapLoadedCallback(true, "Load time " + (Time.realtimeSinceStartup - startTime) + " seconds");
			}
		}
	}
}
