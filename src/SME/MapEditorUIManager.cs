/*
 * Runs the map editor's UI. It switches between the editor's panels, and it forwards mode buttons
 * and InputManager events to the simple or the advanced object placement controller, depending on
 * the current placement method. It also runs the new, save and load map flows. Most panel changes
 * call DisableAllPanels first, then open one panel or restore the defaults with
 * EnableDefaultPanels. Update keeps the new-map size fields in step with their sliders, highlights
 * the button for the active controller state, and takes the preview capture on Space.
 * currentMapAttributes carries the name, author, description, preview and size of the edited map
 * between creating, loading and saving.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace SME
{
    public class MapEditorUIManager : Singleton<MapEditorUIManager>
    {
        [Header("Panels")]
        public GameObject objectsPanel;
        public GameObject prefabGroupsPanel;
        public GameObject optionsPanelSimple;
        public GameObject optionsPanelAdvanced;
        public GameObject settingsPanel;
        public GameObject saveMapPanel;
        public GameObject loadMapPanel;
        public GameObject newMapPanel;
        public GameObject mapPreviewImagePanel;
        public GameObject settingsButton;
        public GameObject controlsPanel;

        [Header("New Map Widgets")]
        public InputField widthValueLabel;
        public Slider widthSlider;
        public InputField heightValueLabel;
        public Slider heightSlider;

        [Header("Save Map Widgets")]
        public InputField mapNameInput;
        public InputField mapDescriptionInput;
        public InputField mapAuthorInput;
        public Text invalidMapLabel;
        public RawImage savePreviewImage;
        public Button saveMapButton;
        public RectTransform topBorder;
        public RectTransform bottomBorder;
        public RectTransform leftBorder;
        public RectTransform rightBorder;

        [Header("Load Map Widgets")]
        public RawImage loadPreviewImage;
        public Text loadMapName;
        public Text loadMapAuthor;
        public Text loadMapDescription;

        [Header("Settings Widgets")]
        public Toggle simpleMode;
        public Toggle advancedMode;

        [Header("Simple Options Widgets")]
        public Toggle viewButton;
        public Toggle editButton;
        public Toggle deleteButton;

        [Header("Advanced Options Widgets")]
        public Toggle view;
        public Toggle move;
        public Toggle rotate;
        public Toggle delete;

        /// <summary>
        /// The colours each mode toggle had at Start. Update restores them when that mode is
        /// inactive and copies them to build the highlighted version.
        /// </summary>
        protected ColorBlock viewButtonColorBlock;
        protected ColorBlock editButtonColorBlock;
        protected ColorBlock deleteButtonColorBlock;
        protected ColorBlock viewColorBlock;
        protected ColorBlock moveColorBlock;
        protected ColorBlock rotateColorBlock;
        protected ColorBlock deleteColorBlock;
        /// <summary>
        /// Scratch copy used by Update. ColorBlock is a struct, so changing this copy leaves the
        /// cached blocks untouched.
        /// </summary>
        protected ColorBlock selectedColorBlock;

        /// <summary>
        /// Set by SetMapPreviewImage and cleared after the capture or by ToggleSettingsPanel. Space
        /// takes the preview only while this is true.
        /// </summary>
        protected bool isTakingMapPreview = false;
        /// <summary>
        /// A fresh instance is made on Start and in CreateNewMap, the values come from the stored
        /// map record in LoadMap, and SaveMap fills them in. SaveMapPanel reads the name to prefill
        /// the name field.
        /// </summary>
        protected MapAttributes currentMapAttributes;
        /// <summary>
        /// Set only by ConfirmLoadMap, and reset to empty by LoadMap once the load has been
        /// started.
        /// </summary>
        protected string selectedMapName = string.Empty;

        /// <summary>
        /// Opens the settings panel first, so the editor starts there instead of on the default
        /// panels. The colour blocks must be cached here before Update's first highlight pass reads
        /// them.
        /// </summary>
        protected virtual void Start()
        {
            Settings();

            currentMapAttributes = new MapAttributes();

            viewButtonColorBlock = viewButton.colors;
            editButtonColorBlock = editButton.colors;
            deleteButtonColorBlock = deleteButton.colors;
            viewColorBlock = view.colors;
            moveColorBlock = move.colors;
            rotateColorBlock = rotate.colors;
            deleteColorBlock = delete.colors;

            // Gives selection focus to the mode toggle that matches the placement method the
            // editor already has.
            if (SnappyMapEditor.Instance.GetPlacementMethod() == SnappyMapEditor.PlacementMethod.Simple)
            {
                simpleMode.Select();
            }
            else if (SnappyMapEditor.Instance.GetPlacementMethod() == SnappyMapEditor.PlacementMethod.Advanced)
            {
                advancedMode.Select();
            }
        }

        /// <summary>
        /// Each subscription here has a matching removal in OnDisable. Keeping the two lists in
        /// step stops a disabled manager from receiving events and stops handlers being added twice
        /// when it is re-enabled.
        /// </summary>
        protected virtual void OnEnable()
        {
            InputManager.settingsMenuToggleEvent += ToggleSettingsPanel;
            InputManager.viewModeEvent += HandleViewModeEvent;
            InputManager.editModeEvent += HandleEditModeEvent;
            InputManager.deleteModeEvent += HandleDeleteModeEvent;
            InputManager.moveModeEvent += HandleMoveModeEvent;
            InputManager.rotateModeEvent += HandleRotateModeEvent;
            InputManager.focusOnObjectEvent += HandleFocusOnObjectEvent;
        }

        protected virtual void OnDisable()
        {
            InputManager.settingsMenuToggleEvent -= ToggleSettingsPanel;
            InputManager.viewModeEvent -= HandleViewModeEvent;
            InputManager.editModeEvent -= HandleEditModeEvent;
            InputManager.deleteModeEvent -= HandleDeleteModeEvent;
            InputManager.moveModeEvent -= HandleMoveModeEvent;
            InputManager.rotateModeEvent -= HandleRotateModeEvent;
            InputManager.focusOnObjectEvent -= HandleFocusOnObjectEvent;
        }

        protected virtual void Update()
        {
            // While a size field has focus, a valid number typed into it is clamped into the
            // slider range. Otherwise the field is overwritten with the slider value. With limits
            // 10 and 100, typing 250 sets the slider to 100, and the field shows "100" once focus
            // leaves. Text that does not parse leaves the slider unchanged.
            if (newMapPanel.activeInHierarchy)
            {
                if (widthValueLabel.isFocused)
                {
                    int width;
                    if (int.TryParse(widthValueLabel.text, out width))
                    {
                        widthSlider.value = Mathf.Clamp(width, SnappyMapEditor.Instance.mapMinSize, SnappyMapEditor.Instance.mapMaxSize);
                    }
                }
                else
                {
                    widthValueLabel.text = ((int)widthSlider.value).ToString();
                }

                if (heightValueLabel.isFocused)
                {
                    int height;
                    if (int.TryParse(heightValueLabel.text, out height))
                    {
                        heightSlider.value = Mathf.Clamp(height, SnappyMapEditor.Instance.mapMinSize, SnappyMapEditor.Instance.mapMaxSize);
                    }
                }
                else
                {
                    heightValueLabel.text = ((int)heightSlider.value).ToString();
                }
            }

            // For the active controller, the button for the current state gets a copy of its
            // colours with normalColor set to its highlighted colour. The other buttons get their
            // cached colours back, so the lit button follows the state each frame.
            if (optionsPanelSimple.activeInHierarchy)
            {
                if (SnappyMapEditor.Instance.simpleObjectPlacementController.GetState() == SimpleObjectPlacementController.State.viewing)
                {
                    selectedColorBlock = viewButtonColorBlock;
                    selectedColorBlock.normalColor = viewButtonColorBlock.highlightedColor;
                    viewButton.colors = selectedColorBlock;
                }
                else
                {
                    viewButton.colors = viewButtonColorBlock;
                }

                if (SnappyMapEditor.Instance.simpleObjectPlacementController.GetState() == SimpleObjectPlacementController.State.deleting)
                {
                    selectedColorBlock = deleteButtonColorBlock;
                    selectedColorBlock.normalColor = deleteButtonColorBlock.highlightedColor;
                    deleteButton.colors = selectedColorBlock;
                }
                else
                {
                    deleteButton.colors = deleteButtonColorBlock;
                }

                // Both editing and placing light the edit button; HandleObjectSelection puts the
                // simple controller into placing.
                if (SnappyMapEditor.Instance.simpleObjectPlacementController.GetState() == SimpleObjectPlacementController.State.editing ||
                    SnappyMapEditor.Instance.simpleObjectPlacementController.GetState() == SimpleObjectPlacementController.State.placing)
                {
                    selectedColorBlock = editButtonColorBlock;
                    selectedColorBlock.normalColor = editButtonColorBlock.highlightedColor;
                    editButton.colors = selectedColorBlock;
                }
                else
                {
                    editButton.colors = editButtonColorBlock;
                }
            }

            if (optionsPanelAdvanced.activeInHierarchy)
            {
                if (SnappyMapEditor.Instance.advancedObjectPlacementController.GetState() == AdvancedObjectPlacementController.State.viewing)
                {
                    selectedColorBlock = viewColorBlock;
                    selectedColorBlock.normalColor = viewColorBlock.highlightedColor;
                    view.colors = selectedColorBlock;
                }
                else
                {
                    view.colors = viewColorBlock;
                }

                if (SnappyMapEditor.Instance.advancedObjectPlacementController.GetState() == AdvancedObjectPlacementController.State.deleting)
                {
                    selectedColorBlock = deleteColorBlock;
                    selectedColorBlock.normalColor = deleteColorBlock.highlightedColor;
                    delete.colors = selectedColorBlock;
                }
                else
                {
                    delete.colors = deleteColorBlock;
                }

                if (SnappyMapEditor.Instance.advancedObjectPlacementController.GetState() == AdvancedObjectPlacementController.State.moving)
                {
                    selectedColorBlock = moveColorBlock;
                    selectedColorBlock.normalColor = moveColorBlock.highlightedColor;
                    move.colors = selectedColorBlock;
                }
                else
                {
                    move.colors = moveColorBlock;
                }

                if (SnappyMapEditor.Instance.advancedObjectPlacementController.GetState() == AdvancedObjectPlacementController.State.rotating)
                {
                    selectedColorBlock = rotateColorBlock;
                    selectedColorBlock.normalColor = rotateColorBlock.highlightedColor;
                    rotate.colors = selectedColorBlock;
                }
                else
                {
                    rotate.colors = rotateColorBlock;
                }
            }

            // Hides the framing panel, then asks the map manager to capture a preview and to hand
            // the texture to AssignMapPreviewImage.
            if (Input.GetKeyDown(KeyCode.Space) && isTakingMapPreview)
            {
                Debug.Log("Map Preview Image Set!");
                mapPreviewImagePanel.SetActive(false);
                SnappyMapEditor.Instance.mapManager.TakeMapPreviewImage(AssignMapPreviewImage);
            }
        }

        /// <summary>
        /// Turns off every panel except controlsPanel, which only ShowControls and HideControls
        /// change.
        /// </summary>
        protected virtual void DisableAllPanels()
        {
            objectsPanel.SetActive(false);
            prefabGroupsPanel.SetActive(false);
            optionsPanelSimple.SetActive(false);
            optionsPanelAdvanced.SetActive(false);
            settingsPanel.SetActive(false);
            saveMapPanel.SetActive(false);
            loadMapPanel.SetActive(false);
            newMapPanel.SetActive(false);
            mapPreviewImagePanel.SetActive(false);
            settingsButton.SetActive(false);
        }

        /// <summary>
        /// Restores the editing layout: the objects panel, the settings button, and the options
        /// panel for the current placement method. Any method other than Simple gets the advanced
        /// options panel.
        /// </summary>
        protected virtual void EnableDefaultPanels()
        {
            objectsPanel.SetActive(true);
            if (SnappyMapEditor.Instance.GetPlacementMethod() == SnappyMapEditor.PlacementMethod.Simple)
            {
                optionsPanelSimple.SetActive(true);
            }
            else
            {
                optionsPanelAdvanced.SetActive(true);
            }
            settingsButton.SetActive(true);
        }

        /// <summary>
        /// This and the other mode handlers act only on ButtonStatus.Down and ignore every other
        /// status.
        /// </summary>
        protected virtual void HandleViewModeEvent(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down)
            {
                ViewMode();
            }
        }

        protected virtual void HandleEditModeEvent(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down)
            {
                EditMode();
            }
        }

        protected virtual void HandleDeleteModeEvent(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down)
            {
                DeleteMode();
            }
        }

        protected virtual void HandleMoveModeEvent(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down)
            {
                MoveMode();
            }
        }

        protected virtual void HandleRotateModeEvent(InputManager.ButtonStatus status)
        {
            if (status == InputManager.ButtonStatus.Down)
            {
                RotateMode();
            }
        }

        /// <summary>
        /// Does not consult status. It acts only in Advanced mode when the controller has a current
        /// object, and points the camera at that object's position.
        /// </summary>
        protected virtual void HandleFocusOnObjectEvent(InputManager.ButtonStatus status)
        {
            if (SnappyMapEditor.Instance.GetPlacementMethod() == SnappyMapEditor.PlacementMethod.Advanced)
            {
                if (SnappyMapEditor.Instance.advancedObjectPlacementController.GetCurrentObject() != null)
                {
                    MapEditorCamera.Instance.LookAt(SnappyMapEditor.Instance.advancedObjectPlacementController.GetCurrentObject().transform.position);
                }
            }
        }

        /// <summary>
        /// Called by ObjectIcon with a prefab name. The active controller is put into placing
        /// (Simple) or moving (Advanced), and then asked to create that object.
        /// </summary>
        public virtual void HandleObjectSelection(string objectName)
        {
            switch (SnappyMapEditor.Instance.GetPlacementMethod())
            {
                case SnappyMapEditor.PlacementMethod.Simple:
                    SnappyMapEditor.Instance.simpleObjectPlacementController.SetState(SimpleObjectPlacementController.State.placing);
                    SnappyMapEditor.Instance.simpleObjectPlacementController.CreateObject(objectName);
                    break;
                case SnappyMapEditor.PlacementMethod.Advanced:
                    SnappyMapEditor.Instance.advancedObjectPlacementController.SetState(AdvancedObjectPlacementController.State.moving);
                    SnappyMapEditor.Instance.advancedObjectPlacementController.CreateObject(objectName);
                    break;
            }
        }

        public virtual void ViewMode()
        {
            switch (SnappyMapEditor.Instance.GetPlacementMethod())
            {
                case SnappyMapEditor.PlacementMethod.Simple:
                    SnappyMapEditor.Instance.simpleObjectPlacementController.SetState(SimpleObjectPlacementController.State.viewing);
                    break;
                case SnappyMapEditor.PlacementMethod.Advanced:
                    SnappyMapEditor.Instance.advancedObjectPlacementController.SetState(AdvancedObjectPlacementController.State.viewing);
                    break;
            }
        }

        /// <summary>
        /// EditMode uses only the simple controller, and MoveMode and RotateMode only the advanced
        /// one; none of them checks the placement method.
        /// </summary>
        public virtual void EditMode()
        {
            SnappyMapEditor.Instance.simpleObjectPlacementController.SetState(SimpleObjectPlacementController.State.editing);
        }

        public virtual void DeleteMode()
        {
            switch (SnappyMapEditor.Instance.GetPlacementMethod())
            {
                case SnappyMapEditor.PlacementMethod.Simple:
                    SnappyMapEditor.Instance.simpleObjectPlacementController.SetState(SimpleObjectPlacementController.State.deleting);
                    break;
                case SnappyMapEditor.PlacementMethod.Advanced:
                    SnappyMapEditor.Instance.advancedObjectPlacementController.SetState(AdvancedObjectPlacementController.State.deleting);
                    break;
            }
        }

        public virtual void MoveMode()
        {
            SnappyMapEditor.Instance.advancedObjectPlacementController.SetState(AdvancedObjectPlacementController.State.moving);
        }

        public virtual void RotateMode()
        {
            SnappyMapEditor.Instance.advancedObjectPlacementController.SetState(AdvancedObjectPlacementController.State.rotating);
        }

        /// <summary>
        /// This and SwitchToAdvancedMode only change the placement method. Panels are not rebuilt
        /// here; EnableDefaultPanels reads the new method the next time it runs.
        /// </summary>
        public virtual void SwitchToSimpleMode()
        {
            SnappyMapEditor.Instance.SetPlacementMethod(SnappyMapEditor.PlacementMethod.Simple);
        }

        public virtual void SwitchToAdvancedMode()
        {
            SnappyMapEditor.Instance.SetPlacementMethod(SnappyMapEditor.PlacementMethod.Advanced);
        }

        /// <summary>
        /// The panel openers call ViewMode first, so the active controller is switched to viewing
        /// before its panels are hidden.
        /// </summary>
        public virtual void PrefabGroupsPanel()
        {
            ViewMode();
            DisableAllPanels();
            prefabGroupsPanel.SetActive(true);
        }

        public virtual void CancelPrefabGroup()
        {
            DisableAllPanels();
            EnableDefaultPanels();
        }

        public virtual void ConfirmPrefabGroup()
        {
            DisableAllPanels();
            EnableDefaultPanels();
        }

        /// <summary>
        /// The slider bounds come from the editor's size limits, the same limits Update clamps
        /// typed values to.
        /// </summary>
        public virtual void NewMapPanel()
        {
            ViewMode();
            DisableAllPanels();

            widthSlider.minValue = SnappyMapEditor.Instance.mapMinSize;
            widthSlider.maxValue = SnappyMapEditor.Instance.mapMaxSize;

            heightSlider.minValue = SnappyMapEditor.Instance.mapMinSize;
            heightSlider.maxValue = SnappyMapEditor.Instance.mapMaxSize;

            newMapPanel.SetActive(true);
        }

        /// <summary>
        /// Reopening the panel clears an earlier invalid-map warning and re-enables the save button
        /// that SaveMap turned off. A blank current name leaves whatever the name field already
        /// holds.
        /// </summary>
        public virtual void SaveMapPanel()
        {
            if (currentMapAttributes.mapName != string.Empty)
            {
                mapNameInput.text = currentMapAttributes.mapName;
            }
            invalidMapLabel.enabled = false;
            saveMapButton.interactable = true;

            ViewMode();
            DisableAllPanels();
            saveMapPanel.SetActive(true);
        }

        public virtual void LoadMapPanel()
        {
            ViewMode();
            DisableAllPanels();
            loadMapPanel.SetActive(true);
        }

        /// <summary>
        /// The slider values are truncated to int for the grid size. The map is cleared and the
        /// camera bounds follow the new grid. Fresh attributes keep the next save from prefilling
        /// the old map's name.
        /// </summary>
        public virtual void CreateNewMap()
        {
            Grid.Instance.SetGridSize((int)widthSlider.value, (int)heightSlider.value);
            Grid.Instance.ShowGrid();
            SnappyMapEditor.Instance.mapManager.ClearMap();
            MapEditorCamera.Instance.UseGridSizeForBounds();

            currentMapAttributes = new MapAttributes();

            DisableAllPanels();
            EnableDefaultPanels();
        }

        /// <summary>
        /// Returns to the settings panel rather than to the default panels.
        /// </summary>
        public virtual void CancelNewMap()
        {
            newMapPanel.SetActive(false);
            settingsPanel.SetActive(true);
        }

        /// <summary>
        /// Returns without any message when a text field is empty or no preview has been captured.
        /// </summary>
        public virtual void SaveMap()
        {
            if (mapNameInput.text == string.Empty || mapAuthorInput.text == string.Empty || mapDescriptionInput.text == string.Empty || savePreviewImage.texture == null)
            {
                return;
            }

            // On success, the text fields, the preview and the current grid size are stored in
            // currentMapAttributes before saving, and then the default panels come back.
            if (SnappyMapEditor.Instance.mapManager.IsMapValid())
            {
                currentMapAttributes.mapName = mapNameInput.text;
                currentMapAttributes.mapAuthor = mapAuthorInput.text;
                currentMapAttributes.mapDescription = mapDescriptionInput.text;
                currentMapAttributes.mapPreviewImage = (Texture2D)savePreviewImage.texture;
                currentMapAttributes.mapSize = Grid.Instance.GetGridSize();

                SnappyMapEditor.Instance.mapManager.SaveMap(currentMapAttributes);

                DisableAllPanels();
                EnableDefaultPanels();
            }
            else
            {
                // Relies on GetInvalidObjects holding at least one object whenever IsMapValid is
                // false. The camera moves to the first one, and the save button stays off until
                // SaveMapPanel runs again.
                MapEditorCamera.Instance.LookAt(SnappyMapEditor.Instance.mapManager.GetInvalidObjects()[0].transform.position);
                invalidMapLabel.enabled = true;
                saveMapButton.interactable = false;
            }
        }

        public virtual void CancelSaveMap()
        {
            DisableAllPanels();
            EnableDefaultPanels();
        }

        public virtual void SetMapPreviewImage()
        {
            DisableAllPanels();
            mapPreviewImagePanel.SetActive(true);

            // Each border covers half the screen minus half the preview size, leaving a centred
            // window of the preview's size. With a screen height of 1080 and a preview height of
            // 300, the top and bottom borders are each 540 - 150 = 390 tall, leaving 300 between
            // them.
            topBorder.sizeDelta = new Vector2(9000, Screen.height / 2 - (SnappyMapEditor.Instance.mapPreviewImageHeight / 2));
            bottomBorder.sizeDelta = new Vector2(9000, Screen.height / 2 - (SnappyMapEditor.Instance.mapPreviewImageHeight / 2));
            leftBorder.sizeDelta = new Vector2(Screen.width / 2 - (SnappyMapEditor.Instance.mapPreviewImageWidth / 2), 9000);
            rightBorder.sizeDelta = new Vector2(Screen.width / 2 - (SnappyMapEditor.Instance.mapPreviewImageWidth / 2), 9000);

            isTakingMapPreview = true;
        }

        /// <summary>
        /// Callback that Update passes to TakeMapPreviewImage.
        /// </summary>
        protected virtual void AssignMapPreviewImage(Texture2D tex)
        {
            // Reopening the save panel ends preview mode and shows the captured texture.
            savePreviewImage.texture = tex;
            SaveMapPanel();
            isTakingMapPreview = false;
        }

        /// <summary>
        /// Does nothing unless a map name was chosen. The attributes are read from the stored map
        /// record right after LoadMap is called. OnMapLoaded handles the grid display and camera
        /// bounds when the map manager reports back.
        /// </summary>
        public virtual void LoadMap()
        {
            if (!selectedMapName.Equals(string.Empty))
            {
                SnappyMapEditor.Instance.mapManager.ClearMap();
                SnappyMapEditor.Instance.mapManager.LoadMap(selectedMapName, true, OnMapLoaded);
                currentMapAttributes = SnappyMapEditor.Instance.mapManager.GetMap(selectedMapName).GetMapAttributes();
                selectedMapName = string.Empty;

                DisableAllPanels();
                EnableDefaultPanels();
            }
        }

        /// <summary>
        /// Runs whether or not the load succeeded; the result appears only in the log.
        /// </summary>
        protected virtual void OnMapLoaded(bool success, string msg)
        {
            Debug.Log("Map loaded: " + success + "   " + msg);
            Grid.Instance.ShowGrid();
            MapEditorCamera.Instance.UseGridSizeForBounds();
        }

        public virtual void CancelLoadMap()
        {
            DisableAllPanels();
            EnableDefaultPanels();
        }

        /// <summary>
        /// Called by LoadMapList whenever a different toggle becomes on. It fills the load panel's
        /// preview widgets from the stored attributes without loading anything.
        /// </summary>
        public virtual void SelectMap(string mapName)
        {
            MapAttributes mapAttributes = SnappyMapEditor.Instance.mapManager.GetMap(mapName).GetMapAttributes();
            loadMapName.text = mapAttributes.mapName;
            loadMapAuthor.text = mapAttributes.mapAuthor;
            loadMapDescription.text = mapAttributes.mapDescription;
            loadPreviewImage.texture = mapAttributes.mapPreviewImage;
        }

        /// <summary>
        /// Sets the name that LoadMap checks, so the load starts at once.
        /// </summary>
        public virtual void ConfirmLoadMap(string mapName)
        {
            selectedMapName = mapName;
            LoadMap();
        }

        public virtual void Settings()
        {
            DisableAllPanels();
            settingsPanel.SetActive(true);
        }

        /// <summary>
        /// Hides all panels before switching to the main menu scene.
        /// </summary>
        public virtual void MainMenu()
        {
            DisableAllPanels();
            Application.LoadLevel("SME_MainMenu");
        }

        public virtual void CancelSettings()
        {
            DisableAllPanels();
            EnableDefaultPanels();
        }

        /// <summary>
        /// Clears preview mode for any status, so pressing the settings key while framing a preview
        /// stops Space from capturing. On Down, it closes the settings panel back to the defaults,
        /// or switches to viewing and opens it.
        /// </summary>
        public virtual void ToggleSettingsPanel(InputManager.ButtonStatus status)
        {
            isTakingMapPreview = false;
            if (status == InputManager.ButtonStatus.Down)
            {
                if (settingsPanel.activeInHierarchy)
                {
                    DisableAllPanels();
                    EnableDefaultPanels();
                }
                else
                {
                    ViewMode();
                    DisableAllPanels();
                    settingsPanel.SetActive(true);
                }
            }
        }

        /// <summary>
        /// DisableAllPanels leaves controlsPanel alone, so it keeps its state across other panel
        /// changes.
        /// </summary>
        public virtual void ShowControls()
        {
            controlsPanel.SetActive(true);
        }

        public virtual void HideControls()
        {
            controlsPanel.SetActive(false);
        }
    }
}
