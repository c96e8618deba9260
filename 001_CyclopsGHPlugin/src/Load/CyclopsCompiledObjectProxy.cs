using System;
using Grasshopper.Kernel;

namespace Cyclops.GH.Load
{
    /// <summary>
    /// Describes a Cyclops component or parameter to the component server, which creates new instances through it.
    /// </summary>
    public class CyclopsCompiledObjectProxy : IGH_ObjectProxy
    {
        private readonly IGH_DocumentObject _object;
        private readonly GH_AssemblyInfo _info;

        public CyclopsCompiledObjectProxy(IGH_DocumentObject obj, GH_AssemblyInfo info)
        {
            _object = obj;
            _info = info;
        }

        public Guid Guid => _object.ComponentGuid;

        public IGH_InstanceDescription Desc => _object;

        public GH_Exposure Exposure => _object.Exposure;

        public Guid LibraryGuid => _info.Id;

        public Type Type => _object.GetType();

        /// <summary>
        /// The sample instance only supplies the description; each new object comes from the type's
        /// public parameterless constructor, so every registered type needs one.
        /// </summary>
        public IGH_DocumentObject CreateInstance()
        {
            return (IGH_DocumentObject)Activator.CreateInstance(Type);
        }
    }
}
