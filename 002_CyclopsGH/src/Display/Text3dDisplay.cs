/*
 * Previews one Cyclops 3D text converted to Rhino, and always reports valid.
 */
using Cyclops.Objects.Geometry;

namespace Cyclops.GH.Display
{
    public class Text3dDisplay : DisplayBase
    {
        public Text3dDisplay(Text3d text)
        {
            Texts.Add(Rhino3d.Convert.ToRhino(text));
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
