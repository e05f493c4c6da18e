/*
 * Loads the program's fonts by passing this class's resource manager and a FontResources id to the
 * host's resource loader.
 */
using System.Resources;
using Microsoft.SPOT;

namespace PhotoFrameSampleAppli
{
    /// <summary>
    /// The program's resources, loaded through the host's resource loader.
    /// </summary>
    internal class Resources
    {
        private static readonly ResourceManager manager = new ResourceManager("PhotoFrameSampleAppli.Resources", typeof(Resources).Assembly);

        internal enum FontResources
        {
            small,
            NinaB
        }

        internal static Font GetFont(FontResources id)
        {
            // The loader goes by the enum's type name, so both members give the same fixed-height
            // Font, and the manager is never read.
            return (Font)ResourceUtility.GetObject(manager, id);
        }
    }
}
