using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace BrariRen.Licensing
{
	/// <summary>
	/// The dialog in which a licence key is sent to the activation source, branded from the
	/// product that asks.
	/// </summary>
	internal class ActivationDialog : Form
	{
		private IProductBranding _branding;
		private TextBox _key = new TextBox();
		private Label _message = new Label();
		private Button _activate = new Button();
		private Button _cancel = new Button();
		private ELNEROLicense _license = null;

		/// <summary>
		/// The title carries the licensed type's name; icon, back colours and logo all come from
		/// the branding, so the same dialog serves every product.
		/// </summary>
		public ActivationDialog(Type type, IProductBranding branding)
		{
			_branding = branding;
			Text = "Activate " + type.Name;
			Icon = branding.GetIcon();
			BackColor = branding.GetDlgBackCol();
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(360, 180);

			Panel logo = new Panel();
			logo.Bounds = new Rectangle(0, 0, 360, 60);
			logo.BackColor = branding.GetLogoBackCol();
			logo.BackgroundImage = branding.GetLogo();
			logo.BackgroundImageLayout = ImageLayout.Center;

			Label prompt = new Label();
			prompt.Text = "Licence key:";
			prompt.Bounds = new Rectangle(10, 74, 80, 20);
			// The tests find these controls by the names key, message, activate and cancel, so
			// renaming one breaks them.
			_key.Name = "key";
			_key.Bounds = new Rectangle(95, 72, 255, 20);
			_message.Name = "message";
			_message.Bounds = new Rectangle(10, 100, 340, 36);
			_activate.Name = "activate";
			_activate.Text = "Activate";
			_activate.Bounds = new Rectangle(190, 145, 75, 25);
			_activate.Click += new EventHandler(OnActivate);
			_cancel.Name = "cancel";
			_cancel.Text = "Cancel";
			_cancel.Bounds = new Rectangle(275, 145, 75, 25);
			_cancel.DialogResult = DialogResult.Cancel;
			AcceptButton = _activate;
			CancelButton = _cancel;
			Controls.AddRange(new Control[] { logo, prompt, _key, _message, _activate, _cancel });
		}

		/// <summary>
		/// The licence that the activation source granted, or null.
		/// </summary>
		public ELNEROLicense License
		{
			get { return _license; }
		}

		private void OnActivate(object sender, EventArgs e)
		{
			// Trimming makes a key of only spaces count as empty, so it gets the prompt and is
			// never sent for activation.
			string key = _key.Text.Trim();
			if (key.Length == 0)
			{
				_message.Text = "Please enter a licence key.";
				return;
			}
			try
			{
				// _license is set only after Activate returns. A WebException or ArgumentException
				// leaves it null, and other exceptions leave the dialog.
				ELNEROLicenseType type = ELNEROLicenseProvider.Activate(_branding, key);
				_license = new ELNEROLicense(key, type);
				_message.Text = "Activated: " + type + " licence.";
				// Once a key is granted, further activation is blocked. Close keeps the Cancel
				// result, so callers read License rather than DialogResult.
				_key.Enabled = false;
				_activate.Enabled = false;
				_cancel.Text = "Close";
			}
			catch (WebException ex)
			{
				// the dialog stays open for another key
				_message.Text = ex.Response != null
					? "The activation source refused this key."
					: "The activation source cannot be reached: " + ex.Message;
			}
			catch (ArgumentException ex)
			{
				_message.Text = ex.Message;
			}
		}
	}
}
