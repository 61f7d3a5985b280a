using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using BrariRen.Licensing;
using BrariRen.PrintForm;

namespace Tests
{
	/// <summary>
	/// Gets the tests behind the licence check: puts an ELNEROLicense for PrintForm into the
	/// internal RuntimeLicenseCache, as a licence validated in this process would be.
	/// </summary>
	static class Licensed
	{
		internal static Hashtable Cache()
		{
			FieldInfo entries = typeof(PrintForm).Assembly.GetType("RuntimeLicenseCache")
				.GetField("Entries", BindingFlags.Static | BindingFlags.NonPublic);
			if (entries.GetValue(null) == null)
			{
				entries.SetValue(null, new Hashtable());
			}
			return (Hashtable) entries.GetValue(null);
		}

		internal static PrintForm PrintForm()
		{
			Cache()[typeof(PrintForm)] = new ELNEROLicense("test", ELNEROLicenseType.Full);
			return new PrintForm();
		}

		// shows a form at the screen's top-left and lets it paint
		internal static Form Show(Form form)
		{
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new System.Drawing.Point(0, 0);
			form.Show();
			for (int i = 0; i < 5; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
			return form;
		}

		internal static Panel Panel(int x, int y, int width, int height, System.Drawing.Color color)
		{
			Panel panel = new Panel();
			panel.Bounds = new System.Drawing.Rectangle(x, y, width, height);
			panel.BackColor = color;
			return panel;
		}
	}
}
