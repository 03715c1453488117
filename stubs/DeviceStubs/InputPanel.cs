// Stand-in for the handheld's Microsoft.WindowsCE.Forms library: only the members MateOn calls.
// There is no soft keyboard here, so it never comes up: Enabled reads false, and setting it only
// raises EnabledChanged, so the forms lay themselves out as with the keyboard down. VisibleDesktop
// is the active form's client area, since forms are windows rather than the whole screen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return false; }
            set
            {
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        public Rectangle VisibleDesktop
        {
            get
            {
                Form form = Form.ActiveForm;
                return form != null ? form.ClientRectangle : Screen.PrimaryScreen.WorkingArea;
            }
        }
    }

    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public IntPtr Result;

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            Message m = new Message();
            m.HWnd = hWnd;
            m.Msg = msg;
            m.WParam = wparam;
            m.LParam = lparam;
            return m;
        }
    }

    public class MessageWindow
    {
        // No window messages reach the handheld's controls here; the message is left unanswered.
        public static void SendMessage(ref Message m)
        {
            m.Result = IntPtr.Zero;
        }
    }
}
