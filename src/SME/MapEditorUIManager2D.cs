/*
 * Adapts the map editor UI for 2D by overriding base handlers to use Grid2D and MapEditorCamera2D.
 * A new map takes its grid size from the width and height sliders. Saving needs a name, author,
 * description and preview image plus a valid map. Creating or loading a map resets the camera
 * bounds to the grid.
 */
using UnityEngine;

namespace SME
{
    //This class inherits MapEditorUIManager class. You can change some processes in order to use in 2D games.
    public class MapEditorUIManager2D : MapEditorUIManager
    {
        protected override void HandleFocusOnObjectEvent(InputManager.ButtonStatus status)
        {

            // Focus works only in advanced placement with a selected object; otherwise the button
            // does nothing.
            if( SnappyMapEditor.Instance.GetPlacementMethod() == SnappyMapEditor.PlacementMethod.Advanced)
            {
                if( SnappyMapEditor.Instance.advancedObjectPlacementController.GetCurrentObject() != null)
                {
                    MapEditorCamera2D.Instance.LookAt(SnappyMapEditor.Instance.advancedObjectPlacementController.GetCurrentObject().transform.position);   
                }

            }


        }

        public override void CreateNewMap()
        {
            Grid2D.Instance.ShowGrid();
            // Slider values are truncated to whole cells, e.g. 12.7 becomes 12.
            Grid2D.Instance.SetGridSize((int)widthSlider.value, (int)heightSlider.value);
            SnappyMapEditor.Instance.mapManager.ClearMap();

            // Runs after the grid is resized so the camera bounds match the new size.
            MapEditorCamera2D.Instance.UseGridSizeForBounds();

            // Fresh attributes, so the next save doesn't reuse the previous map's details.
            currentMapAttributes = new MapAttributes();

            DisableAllPanels();
            EnableDefaultPanels();
        }

        public override void SaveMap()
        {
            // An empty field or a missing preview ends the save with no message.
            if (mapNameInput.text == string.Empty || mapAuthorInput.text == string.Empty || mapDescriptionInput.text == string.Empty ||
                savePreviewImage.texture == null)
            {
                return;

            }
            if (SnappyMapEditor.Instance.mapManager.IsMapValid())
            {
                currentMapAttributes.mapName = mapNameInput.text;
                currentMapAttributes.mapAuthor = mapAuthorInput.text;
                currentMapAttributes.mapDescription = mapDescriptionInput.text;
                currentMapAttributes.mapPreviewImage = (Texture2D)savePreviewImage.texture;
                // The map size comes from the grid rather than the sliders, so it matches the grid
                // in use.
                currentMapAttributes.mapSize = Grid2D.Instance.GetGridSize();
                SnappyMapEditor.Instance.mapManager.SaveMap(currentMapAttributes);

                DisableAllPanels();
                EnableDefaultPanels();
            }
            else
            {

                // An invalid map is not saved: the camera jumps to the first invalid object, the
                // warning label shows and the save button is disabled.
                MapEditorCamera2D.Instance.LookAt(SnappyMapEditor.Instance.mapManager.GetInvalidObjects()[0].transform.position);

                invalidMapLabel.enabled = true;
                saveMapButton.interactable = false;
            }
        }

        protected override void OnMapLoaded(bool success, string msg)
        {
            Debug.Log("Map loaded: " + success + "   " + msg);
            // Runs the same way whether the load succeeded or not.
            Grid2D.Instance.ShowGrid();
            MapEditorCamera2D.Instance.UseGridSizeForBounds();


        }

        public override void MainMenu()
        {
            DisableAllPanels();
            Application.LoadLevel("SME_MainMenu2D");
        }

    }
}
