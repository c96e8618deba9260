/*
 * Turns an image resource name into a Bitmap by looking first in the resources of the
 * Cyclops.Adapter assembly and then in those of CyclopsPlus.Adapter. Both assemblies are reached
 * by reflection through each one's static ResourceManager property. Each manager is cached in a
 * static field after its first successful lookup. A separate method picks a documentation link
 * from the user type.
 */
using System;
using Cyclops.Properties;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.IO;

namespace Cyclops.Helpers
{
    public static class ResourceHelpers
    {
        /// <summary>
        /// Stays null if loading fails, so the next call tries again.
        /// </summary>
        private static ResourceManager _cyclopsResourceManager;
        private static ResourceManager _cyclopsPlusResourceManager;
        /// <summary>
        /// Returns null if neither assembly has the name, or if any step throws, such as a failed
        /// load, a missing type, or a resource that is not a byte array.
        /// </summary>
        public static Bitmap GetResource(string name)
        {
            try
            {
                try
                {

                    if (_cyclopsResourceManager == null)
                    {
                        Assembly cyclopsAdapter = Assembly.Load("Cyclops.Adapter");
                        Type resources = cyclopsAdapter.GetType("Cyclops.Properties.Resources");
                        _cyclopsResourceManager = (ResourceManager)resources.GetProperty("ResourceManager").GetValue(null);
                    }
                    byte[] image = (byte[])_cyclopsResourceManager.GetObject(name);
                    if (image == null)
                    {
                        // The second assembly is loaded only when the first has no entry under
                        // this name.
                        if (_cyclopsPlusResourceManager == null)
                        {
                            Assembly cyclopsPlusAdapter = Assembly.Load("CyclopsPlus.Adapter");
                            Type resources = cyclopsPlusAdapter.GetType("CyclopsPlus.Properties.Resources");
                            _cyclopsPlusResourceManager = (ResourceManager)resources.GetProperty("ResourceManager").GetValue(null);
                        }
                        image = (byte[])_cyclopsPlusResourceManager.GetObject(name);
                    }


                    if (image == null)
                    {
                        return null;
                    }
                    // The bitmap reads its stream for as long as it lives, so the stream stays open with it.
                    return new Bitmap(new MemoryStream(image));
                }
                catch (Exception)
                {
                }
                return null;
            }
            catch(Exception)
            {
                return null;
            }
        }


        public static string GetDocumentationURL()
        {
            // Free users get the Plus documentation link, and every other user type gets the
            // standard one.
            if (UserInfo.Type == UserType.Free)
            {
                return Resources.PlusDocumentationURL;
            }
            return Resources.DocumentationURL;
        }





    }
}
