namespace WindowsApplication1.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// The program's images, read from Resources.resx.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The base name must match the embedded resource, or each property throws on first use.
        /// </summary>
        private static readonly ResourceManager resourceMan = new ResourceManager("WindowsApplication1.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap LeftIcon { get { return (Bitmap)resourceMan.GetObject("LeftIcon"); } }

        internal static Bitmap Banner { get { return (Bitmap)resourceMan.GetObject("Banner"); } }

        internal static Bitmap StepEleven { get { return (Bitmap)resourceMan.GetObject("StepEleven"); } }
    }
}
