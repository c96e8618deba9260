// Stand-in for the Rhino host's RhinoCommon assembly: only the types and members Cyclops calls; nothing renders.
using System;
using System.Collections.Generic;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public static class RhinoApp
    {
        public static Version Version { get; } = new Version(8, 0);

        public static event EventHandler Closing;

        public static void WriteLine(string message) => Console.WriteLine(message);

        // There is no command line: the scripts the plug-in asked to run are kept, none runs.
        public static List<string> Scripts { get; } = new List<string>();

        public static bool RunScript(string script, bool echo)
        {
            Scripts.Add(script);
            return false;
        }
    }

    public class RhinoDoc
    {
        public ObjectTable Objects { get; } = new ObjectTable();
        public GroupTable Groups { get; } = new GroupTable();
    }
}

namespace Rhino.UI
{
    public static class RhinoEtoApp
    {
        // No host window: dialogs open without a parent.
        public static Eto.Forms.Window MainWindow => null;
    }
}
