using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BrariRen.PrintForm;

namespace Example
{
	/// <summary>
	/// A form with a header, a body and a footer, printed by a PrintForm to the default printer
	/// once it is shown.
	/// </summary>
	class OrderForm : Form
	{
		private Panel header = new Panel();
		private Panel body = new Panel();
		private Panel footer = new Panel();

		[STAThread]
		static void Main()
		{
			Application.Run(new OrderForm());
		}

		OrderForm()
		{
			Text = "Order";
			ClientSize = new Size(400, 300);
			header.Dock = DockStyle.Top;
			header.Height = 40;
			header.BackColor = Color.LightSteelBlue;
			header.Controls.Add(NewLabel("Order 1042", 10, 12));
			footer.Dock = DockStyle.Bottom;
			footer.Height = 30;
			footer.Controls.Add(NewLabel("Thank you for your order.", 10, 8));
			body.Dock = DockStyle.Fill;
			body.Controls.Add(NewLabel("Customer:", 10, 20));
			TextBox customer = new TextBox();
			customer.Bounds = new Rectangle(100, 18, 200, 20);
			customer.Text = "A. Lovelace";
			CheckBox paid = new CheckBox();
			paid.Bounds = new Rectangle(100, 50, 100, 20);
			paid.Text = "Paid";
			paid.Checked = true;
			ListBox items = new ListBox();
			items.Bounds = new Rectangle(100, 80, 200, 100);
			items.Items.AddRange(new object[] { "1 x Difference engine", "2 x Punched cards" });
			body.Controls.AddRange(new Control[] { customer, paid, items });
			// The Fill body goes in first so that, docked last, it takes only the space between
			// header and footer.
			Controls.AddRange(new Control[] { body, footer, header });
			Shown += new EventHandler(OnShown);
		}

		private static Label NewLabel(string text, int x, int y)
		{
			Label label = new Label();
			label.Text = text;
			label.Location = new Point(x, y);
			label.AutoSize = true;
			return label;
		}

		private void OnShown(object sender, EventArgs e)
		{
			// Paints the form now so it is on screen before the print job holds up this thread.
			Refresh();
			try
			{
				using (PrintForm printForm = new PrintForm())
				{
					printForm.HeaderContainer = header;
					printForm.BodyContainer = body;
					printForm.FooterContainer = footer;
					printForm.Print();
					Console.WriteLine("Printed to " + printForm.PrinterSettings.PrinterName);
				}
			}
			catch (LicenseException ex)
			{
				Console.WriteLine(ex.Message);
			}
			// Closing ends Application.Run, so the program makes one print attempt and exits.
			Close();
		}
	}
}
