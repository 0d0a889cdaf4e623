/*
 * Shows error messages to the user: MSG and CustomizeTaskDialog go through Revit's TaskDialog with
 * the shared error title, while NativeMSG uses a plain WinForms MessageBox that joins the heading
 * and body with a blank line.
 */
using System.Globalization;
using System.Windows.Forms;

namespace Autodesk.RaaS.RevitAddin
{
	internal static class MSG
	{
		public static void ShowSaveProjectMsg()
		{
			CustomizeTaskDialog.LaunchTaskDialog(Properties.Resources.STR_ERROR_TITLE, Properties.Resources.STR_WT_SAVE, null );
		}

		public static void ShowErrorMessage(string instruction, string expandtext = null)
		{
			CustomizeTaskDialog.LaunchTaskDialog(Properties.Resources.STR_ERROR_TITLE, instruction, expandtext);
		}

		public static void ShowConnectionFailure() 
		{
			// The help link carries the web site from Config.WebSiteUrl and a language code from
			// Config.GetLanguage, formatted with the invariant culture so the URL text does not
			// vary with the user's locale.
			string site = string.Format(CultureInfo.InvariantCulture, @"{0}/redirect.aspx?id=cldhelp&lang={1}", Config.WebSiteUrl, Config.GetLanguage());

			string text = Properties.Resources.STR_ERROR_CONNECT_DETAIL + "\n" + string.Format(CultureInfo.InvariantCulture, "<a href=\"{0}/\">", site) + Properties.Resources.STR_ERROR_CONNECT_MORE + "</a>";

			CustomizeTaskDialog.LaunchTaskDialog(Properties.Resources.STR_ERROR_TITLE, Properties.Resources.STR_ERROR_CONNECT, text);
		}
	}

	internal static class CustomizeTaskDialog
	{
		public static void LaunchTaskDialog(string title, string instruction, string expandedtext)
		{
			using (Autodesk.Revit.UI.TaskDialog dlg = new Autodesk.Revit.UI.TaskDialog(title))
			{
				dlg.MainInstruction = instruction;
				dlg.MainContent = expandedtext;
				// Turning off the automatic prefix keeps the caller's title exactly as passed.
				dlg.TitleAutoPrefix = false;
				dlg.CommonButtons = Autodesk.Revit.UI.TaskDialogCommonButtons.Close;

				dlg.Show();
			}
		}
	}

	public class NativeMSG
	{
		public static void ShowErrorMsg(string msg = null)
		{
			string body = Properties.Resources.STR_ERROR_BODY;

			// msg is appended directly to the resource body with no separator between them.
			if(msg != null)
				body += msg;

			LaunchTaskDialog(Properties.Resources.STR_ERROR_TITLE, Properties.Resources.STR_ERROR_HEAD, body);
		}

		public static void ShowErrorMsg(string body, string msg)
		{
			if (msg != null)
				body += msg;

			LaunchTaskDialog(Properties.Resources.STR_ERROR_TITLE, Properties.Resources.STR_ERROR_HEAD, body);
		}

		public static void LaunchTaskDialog(string title, string instruction, string expandedtext)
		{
			MessageBox.Show(instruction + "\n\n" + expandedtext, title);
		}
	}
}
