/*
 * Supplies Grasshopper with the Cyclops assembly's identity and metadata. A static constructor
 * fills the shared fields once, reading product name, file version, description and company from
 * the executing assembly's attributes. The overridden properties only return those fields.
 * StaticId and StaticVersion are public so other code can read them without an instance.
 */
using System;
using System.Drawing;
using System.Reflection;
using Cyclops.Helpers;
using Grasshopper.Kernel;

namespace Cyclops.GH.Properties
{
    public class CyclopsInfo : GH_AssemblyInfo
    {
        private static string _name;
        private static string _description;
        private static string _authorName;
        public static Guid StaticId;
        public static string StaticVersion;

        static CyclopsInfo()
        {
            StaticId = new Guid("e5aac671-9d5b-43f6-9a6c-d0178f4ec1c0");
            // This default is kept when the assembly carries no file-version attribute. When the
            // attribute exists, its value replaces the default, even if that value is null.
            StaticVersion = "0.0.0.DevBuild";

            Assembly assembly = Assembly.GetExecutingAssembly();
            object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (attributes.Length > 0)
            {
                // Name, description and author stay null when the matching attribute is absent.
                _name = (attributes[0] as AssemblyProductAttribute)?.Product;
            }
            attributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
            if (attributes.Length > 0)
            {
                StaticVersion = (attributes[0] as AssemblyFileVersionAttribute)?.Version;
            }
            attributes = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            if (attributes.Length > 0)
            {
                _description = (attributes[0] as AssemblyDescriptionAttribute)?.Description;
            }
            attributes = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            if (attributes.Length > 0)
            {
                _authorName = (attributes[0] as AssemblyCompanyAttribute)?.Company;
            }
        }

        public sealed override string Name => _name;

        public override Bitmap Icon => ResourceHelpers.GetResource("Cyclops_Logo_24px");

        public override string Description => _description;

        public override Guid Id => StaticId;

        public override string AuthorName => _authorName;

        public override string Version => StaticVersion;
    }
}
