/*
 * Keeps a version string on a Cyclops object parameter across saving, loading and placement in a
 * Grasshopper document. Saving writes the version ahead of the base parameter data, and loading
 * reads it back in the same order before the base data.
 */
using System;
using Cyclops.GH.Helpers;
using Cyclops.GH.Parameters;
using Cyclops.Objects.Generic;
using Grasshopper.Kernel;
using ResourceHandler = Cyclops.GH.Properties.Resources;

namespace Cyclops.GH.Components.Other
{
    public class CyclopsObjectParam : CyclopsPersistentParam<CyclopsObject>, IVersionedComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public string Version { get; set; }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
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
            // The base registration runs first, and then the version is stamped onto this
            // parameter.
            base.AddedToDocument(document);
            CyclopsVersion.SetVersion(this);
        }
    }
}
