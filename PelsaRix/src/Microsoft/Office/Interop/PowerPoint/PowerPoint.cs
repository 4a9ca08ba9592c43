// 
// This file was automatically generated the PIA Redeploy add-in. Any changes made to this file will be lost when the 
// primary interop assembly is redeployed. 
// 

#pragma warning disable 1591

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// COM interface for a PowerPoint document window, identified by the GUID above. ComImport with
    /// TypeIdentifier lets the runtime treat it as equivalent to the interop type of the same
    /// identity, so only the members declared here can be called. DefaultMember makes Caption the
    /// default member.
    /// </summary>
    [System.Runtime.InteropServices.Guid("91493457-5A91-11CF-8700-00AA0060263B")]
    [System.Reflection.DefaultMemberAttribute("Caption")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface DocumentWindow
    {
        /// <summary>
        /// Caption is read-only here and uses DISPID 0, the COM default value, which matches the
        /// DefaultMember attribute on the interface.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        string Caption
        {
            // InternalCall hands the getter to the runtime's COM dispatch, and the BStr marshaling
            // turns the returned COM string into a .NET string.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [System.Runtime.InteropServices.DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Close is invoked through DISPID 2019. The number is how the COM object identifies the
        /// method, so changing it breaks the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2019)]
        void Close();
    }

    /// 
    /// Event delegate declaration section 
    /// 
    [System.Runtime.InteropServices.TypeIdentifierAttribute("91493440-5a91-11cf-8700-00aa0060263b", "Microsoft.Office.Interop.PowerPoint.EApplication_WindowActivateEventHandler")]
    public delegate void EApplication_WindowActivateEventHandler([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] Presentation Pres, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] DocumentWindow Wn);
}

#pragma warning restore 1591
