/*
 * Base Grasshopper component that the Cyclops components derive from. It fixes the ribbon category
 * and derives an icon key and a documentation address from the component name. It also hands each
 * instance to CyclopsVersion on write, read and document insertion, so a Version string travels
 * with it. Its context menu adds an enum-input generator only when some input implements
 * IEnumParam, shows the installed and component versions while Shift is held, and always ends with
 * a Documentation entry that opens the derived address.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Cyclops.GH.Helpers;
using Cyclops.GH.Parameters;
using Cyclops.Helpers;
using Cyclops.Properties;
using Grasshopper.Kernel;
using GHDocument = Grasshopper.Kernel.GH_Document;
using GH_IO.Serialization;
using System.Drawing;
using Cyclops.Attributes;
using Component = Cyclops.Attributes.ComponentAttribute;

namespace Cyclops.GH.Components.Templates
{
    public abstract class CyclopsComponent : GH_Component, IVersionedComponent
    {
        protected CyclopsComponent() { }

        protected CyclopsComponent(IGH_InstanceDescription desc) : base(desc.Name, desc.NickName, desc.Description, desc.Category, desc.SubCategory) { }

        protected CyclopsComponent(string name, string nickname, string description, string category, string subCategory) : base(name, nickname, description, category, subCategory) { }

        /// <summary>
        /// Spaces are stripped, so "Load Case" becomes "LoadCase"; the result is used for both the
        /// icon resource key and the documentation path, and derived classes may override it.
        /// </summary>
        protected virtual string URLName => Name.Replace(" ", "");

        protected override Bitmap Icon => ResourceHelpers.GetResource($"{Resources.PrefixConstructorIcon}{URLName}");

        /// <summary>
        /// Set the category
        /// </summary>
        public override string Category => "Cyclops";

        /// <summary>
        /// Derived classes set this to mark the component obsolete; it is false unless they do.
        /// </summary>
        protected bool _obsolete;
        public override bool Obsolete => _obsolete;

        private string AssemblyVersion => CyclopsVersion.AssemblyVersion;

        public string Version { get; set; }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Version data goes to CyclopsVersion before the base writes the component's own data;
            // Read keeps the same order so the two stay in step.
            CyclopsVersion.WriteVersion(this, writer);

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            CyclopsVersion.ReadVersion(this, reader);

            return base.Read(reader);
        }
        
        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            
            // Version is set only after the base call has attached the component to the document.
            CyclopsVersion.SetVersion(this);
        }
        
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            // The menu item appears only when at least one input's runtime type implements
            // IEnumParam; the click handler selects inputs with the same test.
            if (Params.Input.Any(x => typeof(IEnumParam).IsAssignableFrom(x.GetType())))
            {
                Menu_AppendSeparator(menu);
                Menu_AppendItem(menu, "Generate missing enum inputs", Menu_DoClick_GenerateEnumInput, ResourceHelpers.GetResource("Enum_16"));
            }
            
            Menu_AppendSeparator(menu);
            
            // The two version lines are shown only when Shift is held as the menu opens, and they
            // have no click handler.
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                Menu_AppendItem(menu, $"Installed Version: {AssemblyVersion}");
                Menu_AppendItem(menu, $"Component Version: {Version}");
            }
            
            Menu_AppendItem(menu, "Documentation...", Menu_DoClick_Documentation, ResourceHelpers.GetResource("Menu_Documentation_16"));
        }

        private void Menu_DoClick_Documentation(object sender, EventArgs e)
        {
            // The address is the documentation root, then the component URL segment, then URLName
            // and a trailing slash; UseShellExecute lets the shell open it with its default
            // handler.
            var startInfo = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = $"{ResourceHelpers.GetDocumentationURL()}{Resources.GrasshopperComponentURL}{URLName}/",
                UseShellExecute = true
            };

            System.Diagnostics.Process.Start(startInfo);
        }

        private void Menu_DoClick_GenerateEnumInput(object sender, EventArgs e)
        {
            foreach (var parameter in Params.Input.Where(x => typeof(IEnumParam).IsAssignableFrom(x.GetType())).Cast<IEnumParam>())
                parameter.GenerateInput();
        }
    }
}
