namespace PelsaRix
{
    /// <summary>
    /// The part of the add-in that VSTO's designer generates: the host hands in its Application,
    /// the add-in hands back its ribbon, and Globals reaches both.
    /// </summary>
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal Microsoft.Office.Interop.PowerPoint.Application Application;

        public ThisAddIn(Microsoft.Office.Interop.PowerPoint.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
        }

        protected override Microsoft.Office.Tools.Ribbon.RibbonBase[] CreateRibbonObjects()
        {
            Globals.Ribbons.Ribbon1 = new Ribbon1();
            return new Microsoft.Office.Tools.Ribbon.RibbonBase[] { Globals.Ribbons.Ribbon1 };
        }
    }

    internal sealed partial class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.ApplicationFactory Factory { get; } = new Microsoft.Office.Tools.ApplicationFactory();

        internal static ThisRibbonCollection Ribbons { get; } = new ThisRibbonCollection();
    }

    internal sealed partial class ThisRibbonCollection
    {
        internal Ribbon1 Ribbon1 { get; set; }
    }
}
