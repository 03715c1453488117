/*
 * Declares a form whose constructor does nothing and sets up no controls.
 */
namespace MateOn
{
    public class FileTransferFormSP : System.Windows.Forms.Form
    {
        public FileTransferFormSP()
        {
        }
    }
}
