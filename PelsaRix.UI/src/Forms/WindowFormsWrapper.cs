/*
 * Wraps a raw window handle as a Windows Forms IWin32Window so that handle can be passed wherever
 * Windows Forms expects an owner window.
 */
using System;
using System.Diagnostics;
using WinForm = System.Windows.Forms;

namespace PelsaRix.UI.Forms
{
    public class WindowFormsWrapper : WinForm.IWin32Window
    {
        private IntPtr handle;

        public WindowFormsWrapper(IntPtr handle)
        {
            this.handle = handle;
        }               
        public IntPtr Handle
        {
            get
            {
                return handle;
            }
        }
    }
}
