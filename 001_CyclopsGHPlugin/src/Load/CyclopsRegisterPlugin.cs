/*
 * Registers everything Cyclops adds to Grasshopper and builds its menu entries. LoadPlugin hooks
 * shutdown cleanup, registers components and proxies, maps data types to display factories,
 * registers a result filter and enum types, and subscribes AddMenuItems to the menu-collection
 * event. AddMenuItems later builds the Help, About, Check for Updates and Tutorial Files items.
 * Their click handlers open documentation, an info window or the Package Manager, and each shows a
 * message box if it throws.
 */
using System;
using System.IO;
using Rhino;
using System.Diagnostics;
using Cyclops.Objects.Generic;
using Cyclops.GH.Properties;
using Grasshopper.Kernel;
using Cyclops.GH.Components.Templates;
using Grasshopper;
using Cyclops.GH.Components.Other;
using Cyclops.GH.Display;
using Cyclops.GH.Goos;
using Cyclops.Helpers;
using Cyclops.Instructions.Environment;
using Cyclops.Native;
using Cyclops.Objects.Sampling;
using Cyclops.Objects.Environment;
using Cyclops.Objects.Geometry;
using Cyclops.Objects.Result;
using Grasshopper.Kernel.Data;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace Cyclops.GH.Load
{
    public class CyclopsRegisterPlugin
    {
        /// <summary>
        /// The event-handler signature lets this method be attached to an event as well as called
        /// directly with no arguments. All registration sits in one try block. An exception stops
        /// the remaining steps, leaves earlier registrations in place, and is only reported to the
        /// Rhino command line.
        /// </summary>
        public static void LoadPlugin(object sender = null, EventArgs eventArgs = null)
        {
            try
            {
                // Subscribes the core's destructor handler to Rhino's Closing event so it runs at
                // application shutdown.
                RhinoApp.Closing += Core.CyclopsCore_Destructor;

                // One assembly-info instance is shared by the component registration and every
                // proxy below, so all of them report the same Cyclops assembly identity.
                GH_AssemblyInfo assemblyInfo = new CyclopsInfo();

                RegisterPlugin.RegisterComponents(typeof(CyclopsObject).Assembly, assemblyInfo);

                // These objects are added through proxies built from prototype instances,
                // separately from the assembly-wide registration above.
                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new GeneratedPropertyNames(), assemblyInfo));

                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new EnumComponent(), assemblyInfo));

                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new FilterResults(), assemblyInfo));

                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new CyclopsObjectParam(), assemblyInfo));

                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new FilterSunlightObstructionResults(), assemblyInfo));

                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new GetCleanMesh(), assemblyInfo));

                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new GetPropertyValue(), assemblyInfo));

                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new InteractiveGradient(), assemblyInfo));

                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new Scene(), assemblyInfo));

                Instances.ComponentServer.AddProxy(new CyclopsCompiledObjectProxy(new SetCustomData(), assemblyInfo));

                // Each converter maps a type to a factory that produces its display object.
                // Single-object types come first, then Grasshopper data trees of wrapped objects,
                // which get their own param-level display classes.
                ConvertBase.RegisterConverter<AnalysisPoint>(obj => new AnalysisPointDisplay(obj));
                ConvertBase.RegisterConverter<SunRig>(obj => new SunRigDisplay(obj));
                ConvertBase.RegisterConverter<GeometryGroup>(obj => new GeometryGroupDisplay(obj));
                ConvertBase.RegisterConverter<Geometry>(obj => new GeometryDisplay(obj));
                ConvertBase.RegisterConverter<Hemisphere>(obj => new HemisphereDisplay(obj));
                ConvertBase.RegisterConverter<Text3d>(obj => new Text3dDisplay(obj));

                ConvertBase.RegisterConverter<GH_Structure<CyclopsGhGoo<AnalysisPoint>>>(obj => new AnalysisPointParamDisplay(obj));
                ConvertBase.RegisterConverter<GH_Structure<CyclopsGhGoo<GeometryGroup>>>(obj => new GeometryGroupParamDisplay(obj));
                ConvertBase.RegisterConverter<GH_Structure<CyclopsGhGoo<Geometry>>>(obj => new GeometryParamDisplay(obj));

                // For the two sun analysis components, the display is built from the component's
                // input parameters rather than from the component itself.
                ConvertBase.RegisterConverter<MethodBasedComponent<SunlightHourAnalysis>>(obj => SunRigAnalysisDisplay.CreateSunRigDisplay(obj.Params.Input));
                ConvertBase.RegisterConverter<MethodBasedComponent<SunlightObstructionAnalysis>>(obj => SunRigAnalysisDisplay.CreateSunRigDisplay(obj.Params.Input));

                // Associates the sunlight obstruction result type with a factory for its
                // specialised filter component.
                FilterResults.RegisterResultType<SunlightObstructionResult>(() => new FilterSunlightObstructionResults());

                // Each call registers one enum type with EnumComponent, so a new enum must be
                // added here to be registered by this method.
                EnumComponent.RegisterEnumType<Objects.Enums.ColourSpace>();
                EnumComponent.RegisterEnumType<Objects.Enums.HemisphereProjection>();
                EnumComponent.RegisterEnumType<Objects.Enums.Interpolation>();
                EnumComponent.RegisterEnumType<Objects.Enums.IntersectionType>();
                EnumComponent.RegisterEnumType<Objects.Enums.SkyType>();
                EnumComponent.RegisterEnumType<Objects.Enums.FixedLuminanceSkyType>();
                EnumComponent.RegisterEnumType<Objects.Enums.Subdivision>();
                EnumComponent.RegisterEnumType<Objects.Enums.LuminousEfficacyModel>();
                EnumComponent.RegisterEnumType<Objects.Enums.LuminanceDistributionModel>();
                EnumComponent.RegisterEnumType<Objects.Enums.LuminanceComponents>();
                EnumComponent.RegisterEnumType<Objects.Enums.RenderQuality>();
                EnumComponent.RegisterEnumType<Objects.Enums.AnalysisQuality>();

                // AddMenuItems runs later, when the menu-collection event fires, not during this
                // load.
                PluginLoad.CollectMenuItems += AddMenuItems;
                Instances.ComponentServer.AddCategoryIcon("Cyclops", ResourceHelpers.GetResource("Cyclops_Logo_16px"));
                Instances.ComponentServer.AddCategorySymbolName("Cyclops", 'C');
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine($"Cyclops: Failed in Plugin Load. Error details: {e.Message}");
            }
        }

        /// <summary>
        /// Shell execution hands the documentation address to the operating system's default
        /// handler. Any failure is shown to the user in a message box instead of propagating.
        /// </summary>
        private static void HandleHelpClickEvent(object sender, EventArgs args)
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = ResourceHelpers.GetDocumentationURL(),
                    UseShellExecute = true
                });
            }
            catch (Exception e)
            {
                MessageBox.Show(RhinoEtoApp.MainWindow,
                    e.Message,
                    "Cyclops Documentation Error",
                    MessageBoxButtons.OK,
                    MessageBoxType.Information);
            }
        }

        /// <summary>
        /// Runs the same Package Manager search that the beta-expiry prompt offers at load time.
        /// </summary>
        private static void HandleCheckUpdateClickEvent(object sender, EventArgs args)
        {
            try
            {
                RhinoApp.RunScript("-PackageManager Search Cyclops", false);
            }
            catch (Exception e)
            {
                MessageBox.Show(RhinoEtoApp.MainWindow,
                    e.Message,
                    "Cyclops Check for Updates Error",
                    MessageBoxButtons.OK,
                    MessageBoxType.Information);
            }
        }

        private static void HandleAboutClickEvent(object sender, EventArgs args)
        {
            try
            {
                bool isPlus = UserInfo.Type == UserType.Plus;

                using (InfoWindow window = new InfoWindow("About Cyclops", "System Details", null, 500, 265))
                {
                    window.ShowModal();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(RhinoEtoApp.MainWindow,
                    e.Message,
                    "Cyclops Info Window Error",
                    MessageBoxButtons.OK,
                    MessageBoxType.Information);
            }
        }

        /// <summary>
        /// The Help item is always added. The remaining items need the on-disk location of the
        /// Cyclops assembly, found through CyclopsInfo.StaticId, and are skipped if it can't be
        /// resolved.
        /// </summary>
        private static void AddMenuItems(object sender, EventArgs args)
        {
            var helpTsmi = new System.Windows.Forms.ToolStripMenuItem
            {
                Text = @"Documentation...",
                Image = ResourceHelpers.GetResource("Menu_Help"),
                ToolTipText = "Open the Cyclops documentation.",
            };

            helpTsmi.Click += HandleHelpClickEvent;
            PluginLoad.MenuItems.Add("Help", helpTsmi);

            var assembly = Instances.ComponentServer.FindAssembly(CyclopsInfo.StaticId);
            if (assembly == null || assembly.Location == null) return;

            var aboutTsmi = new System.Windows.Forms.ToolStripMenuItem
            {
                Text = @"About...",
                Image = ResourceHelpers.GetResource("Menu_Documentation"),
                ToolTipText = "Open Cyclops System Information window",
            };

            aboutTsmi.Click += HandleAboutClickEvent;
            PluginLoad.MenuItems.Add("About", aboutTsmi);

            var checkUpdateTsmi = new System.Windows.Forms.ToolStripMenuItem
            {
                Text = @"Check for Updates...",
                Image = ResourceHelpers.GetResource("Check_Updates"),
                ToolTipText = "Check if Cyclops update is available",
            };

            checkUpdateTsmi.Click += HandleCheckUpdateClickEvent;
            PluginLoad.MenuItems.Add("Check for Updates", checkUpdateTsmi);

            // The TutorialFiles folder is looked for beside the plugin assembly, and the menu item
            // is only created when that folder exists.
            string tutorialFilesPath = Path.Combine(Path.GetDirectoryName(assembly.Location), "TutorialFiles");
            if (Directory.Exists(tutorialFilesPath))
            {
                // A Tutorial Files entry may already exist under this key. In that case the folder
                // is appended to the existing item instead of adding a second entry.
                if (!PluginLoad.MenuItems.TryGetValue("Tutorial Files", out System.Windows.Forms.ToolStripMenuItem tsmi))
                {
                    PluginLoad.MenuItems.Add("Tutorial Files", new GhFilesToolStripMenuItem(tutorialFilesPath)
                    {
                        Text = "Tutorial Files",
                        Image = ResourceHelpers.GetResource("Menu_TutorialFiles"),
                    });
                }
                else
                {
                    (tsmi as GhFilesToolStripMenuItem).AppendMenuItem(tutorialFilesPath);
                }
            }

        }
    }
}
