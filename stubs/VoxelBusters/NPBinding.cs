// Stand-in for VoxelBusters Native Plugins' NPBinding.UI: the device's alert dialog prints its title and message.
using UnityEngine;

public class NPBinding
{
    static readonly VoxelBusters.NativePlugins.UI ui = new VoxelBusters.NativePlugins.UI();

    public static VoxelBusters.NativePlugins.UI UI { get { return ui; } }
}

namespace VoxelBusters.NativePlugins
{
    public class UI
    {
        public delegate void AlertDialogCompletion(string buttonPressed);

        // No user here: the dialog is answered with its only button at once.
        public void ShowAlertDialogWithSingleButton(string title, string message, string button, AlertDialogCompletion onCompletion = null)
        {
            Debug.Log("[Alert] " + title + ": " + message + " [" + button + "]");
            if (onCompletion != null)
                onCompletion(button);
        }
    }
}
