/*
 * Central editor singleton that holds the prefab groups, managers, placement controllers,
 * directories and layer names other components read, and tracks whether the editor is in edit or
 * play mode. SetPlacementMethod resets both placement controllers to viewing, enables only the
 * chosen one and raises OnSwitchPlacementMethod. The two mode switches each raise OnModeChanged.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SME;

public class SnappyMapEditor : Singleton<SnappyMapEditor>
{
    // Main Managers
    public List<PrefabGroup> prefabGroups;
    public PrefabGroup currentPrefabGroup;
    public MapManager mapManager;
    public PrefabManager prefabManager;

    // Object Placement Controllers
    public SimpleObjectPlacementController simpleObjectPlacementController;
    public AdvancedObjectPlacementController advancedObjectPlacementController;

    // Directories
    public string mapDirectoryEditor = "Assets/MapEditor/SampleAssets/Resources/Maps";
    /// <summary>
    /// Path used for maps outside the editor, paired with the editor path above.
    /// </summary>
    public string mapDirectoryBuild = "/Resources/Maps";
    public string mapFileExtension = ".xml";
    public string resourcesDirectory = "Assets/MapEditor/SampleAssets/Resources";

    // Configuration
    public int mapMinSize = 0;
    public int mapMaxSize = 500;
    public int mapPreviewImageWidth = 512;
    public int mapPreviewImageHeight = 512;
    /// <summary>
    /// Milliseconds a frame may spend loading a map before a balanced load waits for the next frame.
    /// </summary>
    public int loadingMaxFrameTime = 1000;
    public string obstructionLayer = "SME_Obstruction";
    public string editingLayer = "SME_Editing";
    public string axisLayer = "SME_Axis";

    // Hidden vars
    [SerializeField]
    private PlacementMethod placementMethod;

    /// <summary>
    /// This is edit, the enum's first value, until SwitchToPlayMode is called; PlayScene calls it
    /// in its Start.
    /// </summary>
    private Mode currentMode;

    public event System.Action OnModeChanged;
    public event System.Action OnSwitchPlacementMethod;

    public enum Mode
    {
        edit,
        play
    }

    public enum PlacementMethod
    {
        Simple,
        Advanced
    }

    private void Start()
    {
        // Applies the serialized choice at start, which also puts both controllers into viewing.
        SetPlacementMethod(placementMethod);
    }

    public virtual void SetPlacementMethod(PlacementMethod pm)
    {
        placementMethod = pm;
        // Resetting both controllers to viewing first runs their state cleanup; the simple
        // controller, for example, drops its ghost and restores a picked-up piece.
        simpleObjectPlacementController.SetState(SimpleObjectPlacementController.State.viewing);
        advancedObjectPlacementController.SetState(AdvancedObjectPlacementController.State.viewing);

        switch (pm)
        {
            case PlacementMethod.Simple:
                // Only the enabled controller is subscribed to input; the simple controller
                // subscribes in OnEnable and unsubscribes in OnDisable.
                advancedObjectPlacementController.enabled = false;
                simpleObjectPlacementController.enabled = true;
                break;
            case PlacementMethod.Advanced:
                simpleObjectPlacementController.enabled = false;
                advancedObjectPlacementController.enabled = true;
                break;
        }

        // The event is raised only when it has subscribers, since invoking a null delegate would
        // throw.
        if (OnSwitchPlacementMethod != null)
        {
            OnSwitchPlacementMethod();
        }
    }

    public PlacementMethod GetPlacementMethod()
    {
        return placementMethod;
    }

    /// <summary>
    /// A switch only sets the flag and raises OnModeChanged. Components that read the mode once in
    /// Awake or Start, such as ToggleChildren and ObstructionRenderer, are not updated.
    /// </summary>
    public void SwitchToPlayMode()
    {
        currentMode = Mode.play;

        if (OnModeChanged != null)
        {
            OnModeChanged();
        }
    }

    public void SwitchToEditMode()
    {
        currentMode = Mode.edit;

        if (OnModeChanged != null)
        {
            OnModeChanged();
        }
    }

    public bool IsInEditMode()
    {
        if (currentMode == Mode.edit)
        {
            return true;
        }

        return false;
    }

    public bool IsInPlayMode()
    {
        if (currentMode == Mode.play)
        {
            return true;
        }

        return false;
    }
}
