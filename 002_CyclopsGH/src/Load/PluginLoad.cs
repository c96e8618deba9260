using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Cyclops.Helpers;
using Grasshopper;
using Grasshopper.Kernel;

namespace Cyclops.GH.Load
{
    /// <summary>
    /// Loads Cyclops into Grasshopper, and Cyclops Plus when it is present, and adds the Cyclops menu to the editor.
    /// </summary>
    public abstract class PluginLoad : GH_AssemblyPriority
    {
        protected static string _cyclopsVersion;

        /// <summary>
        /// Assigned by Cyclops Plus to load itself after Cyclops.
        /// </summary>
        public static EventHandler LoadCyclopsPlus;

        public static readonly Dictionary<string, ToolStripMenuItem> MenuItems = new Dictionary<string, ToolStripMenuItem>();

        /// <summary>
        /// Raised when the editor is ready, for Cyclops and Cyclops Plus to add their items to <see cref="MenuItems"/>.
        /// </summary>
        public static event EventHandler CollectMenuItems;

        protected PluginLoad()
        {
            Instances.DocumentEditorCreated += AddCyclopsMenu;
        }

        public static string CyclopsVersion => _cyclopsVersion;

        public static bool CyclopsPlusLoaded { get; set; }

        /// <summary>
        /// Cyclops Plus must have the version of Cyclops.
        /// </summary>
        protected static bool CheckVersions()
        {
            return FileVersionInfo.GetVersionInfo(LoadCyclopsPlus.Method.Module.Assembly.Location).FileVersion == _cyclopsVersion;
        }

        /// <summary>
        /// Cyclops Plus is not for free users.
        /// </summary>
        protected static bool ValidCyclopsPlusLoad()
        {
            return UserInfo.Type != UserType.Free;
        }

        private static void AddCyclopsMenu(object sender, EventArgs e)
        {
            CollectMenuItems?.Invoke(null, EventArgs.Empty);
            if (MenuItems.Count == 0) return;

            var menu = new ToolStripMenuItem("Cyclops");
            foreach (var item in MenuItems.Values)
                menu.DropDownItems.Add(item);
            Instances.DocumentEditor.MainMenuStrip.Items.Add(menu);
        }
    }
}
