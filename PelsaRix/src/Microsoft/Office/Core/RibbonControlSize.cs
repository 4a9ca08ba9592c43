// 
// This file was automatically generated the PIA Redeploy add-in. Any changes made to this file will be lost when the 
// primary interop assembly is redeployed. 
// 

#pragma warning disable 1591

namespace Microsoft.Office.Core
{


    #region Enumerations

    /// <summary>
    /// The scope GUID and name make this embedded copy equivalent to the Office type library enum.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.RibbonControlSize")]
    public enum RibbonControlSize
    {
        /// <summary>
        /// Values must match the type library's.
        /// </summary>
        RibbonControlSizeRegular = 0,
        RibbonControlSizeLarge = 1,
    }
    #endregion

}

#pragma warning restore 1591
