/*
 * Declares a form whose constructor does nothing and sets up no controls.
 */
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace MateOn
{
    public class ProgramInfoForm : Form
    {
        public ProgramInfoForm()
        {
        }
    }
}
