/*
 * Holds one private integer and a static helper that shows text in a message box.
 */
namespace WindowsApplication {
	[EventAbstractionAPI.ApplicationObjectModel.Model]
	public class ModelClass {

		[EventAbstractionAPI.ApplicationObjectModel.Model]
		int i;

		public static void ShowMsg(string msg)
		{
			// Modal call that waits for the user; the returned result is ignored.
			System.Windows.Forms.MessageBox.Show(msg);
		}
	}
}
