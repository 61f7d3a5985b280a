using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrariRen.Licensing;
using BrariRen.PrintForm;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
	public class LicensingTests
	{
		/// <summary>
		/// Stored keys are read from this key, one value per licensed type, named by the type's
		/// full name.
		/// </summary>
		const string KeyName = @"Software\BrariRen\Licenses";

		static object Stored()
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
			{
				return key == null ? null : key.GetValue(typeof(PrintForm).FullName);
			}
		}

		[Fact]
		public void NoPrintFormWithoutALicenceTheSourceGranted()
		{
			// With no cached licence, the constructor has to find one itself.
			Licensed.Cache().Remove(typeof(PrintForm));
			Assert.Throws<LicenseException>(() => new PrintForm());

			// a stored key is checked with the activation source, whose stand-in refuses it
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
			{
				key.SetValue(typeof(PrintForm).FullName, "STORED-KEY");
			}
			try
			{
				Assert.Throws<LicenseException>(() => new PrintForm(new Container()));
			}
			finally
			{
				// Deleted in finally so the refused key never reaches the next test.
				Registry.CurrentUser.DeleteSubKey(KeyName);
			}
			// A refused key must not leave a licence in the cache.
			Assert.False(Licensed.Cache().ContainsKey(typeof(PrintForm)));
		}

		[Fact]
		public void ContainerTakesThePrintFormAndDisposeReleasesTheLicence()
		{
			ELNEROLicense license = new ELNEROLicense("test", ELNEROLicenseType.Full);
			// A cached licence lets PrintForm be built without the activation source.
			Licensed.Cache()[typeof(PrintForm)] = license;
			Container container = new Container();
			PrintForm printForm = new PrintForm(container);
			Assert.Contains(printForm, container.Components.Cast<IComponent>());
			container.Dispose();
			// Disposing the container disposes the PrintForm, which clears the licence key.
			Assert.Null(license.LicenseKey);
		}

		[Fact]
		public void RegisterAnswersAnEmptyKeyAndShowsTheRefusal()
		{
			Licensed.Cache().Remove(typeof(PrintForm));
			string[] messages = new string[2];
			bool branded = false;
			int step = 0;
			// Main blocks until its dialog closes, so the timer drives the dialog from within that
			// message loop.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				Form dialog = null;
				foreach (Form form in Application.OpenForms)
				{
					dialog = form;
				}
				// Ticks before the dialog is visible change nothing, and step stays 0.
				if (dialog == null || !dialog.Visible)
				{
					return;
				}
				Control message = dialog.Controls.Find("message", true)[0];
				Button activate = (Button) dialog.Controls.Find("activate", true)[0];
				// First visible tick: press Activate with an empty key, then with ABCD-1234,
				// keeping each message.
				if (step == 0)
				{
					branded = dialog.Icon != null && dialog.BackColor.ToArgb() == System.Drawing.Color.White.ToArgb();
					activate.PerformClick();
					messages[0] = message.Text;
					dialog.Controls.Find("key", true)[0].Text = "ABCD-1234";
					activate.PerformClick();
					messages[1] = message.Text;
				}
				else
				{
					// the dialog stays open after a refusal, until Cancel
					timer.Stop();
					((Button) dialog.Controls.Find("cancel", true)[0]).PerformClick();
				}
				step++;
			};
			timer.Start();

			// Register's own start: DoRegister.Main
			Assembly register = Assembly.Load("Register");
			// Main is static and non-public, hence reflection; it returns only after Cancel is
			// pressed.
			register.GetType("Register.DoRegister").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
				.Invoke(null, new object[] { new string[0] });
			timer.Dispose();

			Assert.True(branded);
			Assert.Equal("Please enter a licence key.", messages[0]);
			Assert.Equal("The activation source refused this key.", messages[1]);
			// After a refusal neither the registry nor the cache holds a key.
			Assert.Null(Stored());
			Assert.False(Licensed.Cache().ContainsKey(typeof(PrintForm)));
		}
	}
}
