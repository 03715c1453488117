/*
 * An empty form; its constructor does nothing, not even building controls.
 */
using System.Windows.Forms;

using WMPLib;
using Microsoft.WindowsCE.Forms;
using MateOn.Entity;

namespace MateOn {
    public class SMSSendFormSP : Form {
        public SMSSendFormSP() {
        }
    } 
}
