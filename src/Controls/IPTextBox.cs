/*
 * A TextBox whose native window is created from the Windows "SysIPAddress32" class, so it shows
 * the four-field address editor; ResizeRedraw repaints it on each resize.
 */
using System;
using System.Windows.Forms;

namespace SelvaTro.Controls
{
    class IPTextBox : TextBox
    {
        public IPTextBox()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.UpdateStyles();
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams myParams = base.CreateParams;
                myParams.ClassName = "SysIPAddress32";
                return myParams;
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
        }
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }
    }
}
