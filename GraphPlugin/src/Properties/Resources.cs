using System.Drawing;
using System.Resources;

namespace GraphPlugin.Properties
{
    /// <summary>The images of the connect button (blank placeholders).</summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        private static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new ResourceManager("GraphPlugin.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        internal static Bitmap connect
        {
            get { return (Bitmap)ResourceManager.GetObject("connect"); }
        }

        internal static Bitmap disconnect
        {
            get { return (Bitmap)ResourceManager.GetObject("disconnect"); }
        }
    }
}
