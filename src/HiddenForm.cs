using System.Windows.Forms;


namespace MateOn
{
	/// <summary>
	/// Summary description for HiddenForm.
	/// </summary>
	public class HiddenForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Has no controls, handlers or setup of its own.
		/// </summary>
		public HiddenForm()
		{

		}
	}


}
