using Cyclops.Objects.Generic;

namespace Cyclops.Objects.Material
{
    /// <summary>
    /// A Material Modifier object allows for pre-programmed changes to a material to be applied, which
    /// could potentially change any or all parameters of the material, as well as connect/disconnect textures.
    /// </summary>
    public abstract class Modifier: CyclopsObject
    {
        /// <summary>
        /// Apply this material modifier to a given material, modifying it.
        /// </summary>
        /// <param name="material">The material to modify.</param>
        public abstract void ApplyModifier(Material material);
    }
}
