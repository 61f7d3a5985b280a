using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using BrariRen.PrintForm;
using BrariRen.Printing;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The print jobs, read off the pixels. A4 preview pages: PageBounds 827x1169, MarginBounds
	/// 100,100,627,969.
	/// </summary>
	public class PrintingTests
	{
		/// <summary>
		/// The preview controller renders pages to images instead of a printer, one bitmap per
		/// page.
		/// </summary>
		static Bitmap[] Preview(PrintDocument document)
		{
			PreviewPrintController controller = new PreviewPrintController();
			document.PrintController = controller;
			document.Print();
			PreviewPageInfo[] pages = controller.GetPreviewPageInfo();
			Bitmap[] bitmaps = new Bitmap[pages.Length];
			for (int i = 0; i < pages.Length; i++)
			{
				bitmaps[i] = (Bitmap) pages[i].Image;
			}
			return bitmaps;
		}

		/// <summary>
		/// Draws onto a white 400x400 bitmap, so unpainted pixels read white.
		/// </summary>
		static Bitmap Draw(PrintForm printForm, Control control, float scale, bool useinterpolation)
		{
			Bitmap bitmap = new Bitmap(400, 400);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.White);
				printForm.PrintControl(g, new Rectangle(0, 0, 400, 400), control, scale, useinterpolation);
			}
			return bitmap;
		}

		static void AssertColor(Color expected, Bitmap bitmap, int x, int y)
		{
			Assert.Equal(expected.ToArgb(), bitmap.GetPixel(x, y).ToArgb());
		}

		[Fact]
		public void PrintsHeaderBodyAndFooterOnAPage()
		{
			using (Form form = new Form())
			{
				Panel header = Licensed.Panel(0, 0, 100, 10, Color.Blue);
				Panel body = Licensed.Panel(0, 20, 100, 200, Color.Red);
				Panel footer = Licensed.Panel(0, 230, 100, 10, Color.Lime);
				body.Controls.Add(Licensed.Panel(50, 100, 50, 100, Color.Yellow));
				form.ClientSize = new Size(200, 250);
				form.Controls.AddRange(new Control[] { header, body, footer });
				Licensed.Show(form);

				PrintForm printForm = Licensed.PrintForm();
				printForm.HeaderContainer = header;
				printForm.BodyContainer = body;
				printForm.FooterContainer = footer;
				Bitmap[] pages = Preview(printForm);

				// the body's height fits the margins: zoom 969 / 200, 484 wide, centred at x 171
				Assert.Single(pages);
				// 100 * 4.845 = 484 wide, from (827 - 484) / 2 = 171. The yellow child spans x 413
				// to 655 and y 584 to 1069.
				Assert.Equal(969f / 200, printForm.AutoZoom, 3);
				AssertColor(Color.White, pages[0], 165, 300);
				AssertColor(Color.Red, pages[0], 175, 105);
				AssertColor(Color.Yellow, pages[0], 650, 1060);
				AssertColor(Color.White, pages[0], 660, 300);
				// the header, 10 high at the same zoom, ends one pixel above the top margin
				AssertColor(Color.Blue, pages[0], 105, 55);
				AssertColor(Color.Blue, pages[0], 105, 95);
				// The footer starts right below the bottom margin at 100 + 969 = 1069.
				AssertColor(Color.Lime, pages[0], 105, 1075);
			}
		}

		[Fact]
		public void PrintBordersPutsTheBorderOrTheClientAreaAtTheMargin()
		{
			using (Form form = new Form())
			{
				Panel body = Licensed.Panel(20, 20, 150, 100, Color.Red);
				body.BorderStyle = BorderStyle.Fixed3D;
				form.Controls.Add(body);
				Licensed.Show(form);

				PrintForm printForm = Licensed.PrintForm();
				// No fit and no centring put the body at zoom 1 with its corner on the margin at
				// 100,100.
				printForm.AutoFit = PageElement.None;
				printForm.CenterStyle = CenterStyle.None;
				printForm.BodyContainer = body;
				AssertColor(Color.Red, Preview(printForm)[0], 100, 100);
				// With the border included, pixel 100,100 falls on the 3D border instead of the
				// red client area.
				printForm.PrintBorders = PageElement.Body;
				Assert.NotEqual(Color.Red.ToArgb(), Preview(printForm)[0].GetPixel(100, 100).ToArgb());
			}
		}

		[Fact]
		public void PrintControlScalesAScrolledControlWithOrWithoutInterpolation()
		{
			using (Form form = new Form())
			{
				Panel scrolled = Licensed.Panel(0, 0, 100, 100, Color.Yellow);
				scrolled.AutoScroll = true;
				scrolled.Controls.Add(Licensed.Panel(0, 150, 50, 50, Color.Blue));
				form.Controls.Add(scrolled);
				Licensed.Show(form);
				scrolled.AutoScrollPosition = new Point(0, 100);
				// Lets the scroll take effect before the panel is drawn.
				Application.DoEvents();

				PrintForm printForm = Licensed.PrintForm();
				printForm.CenterStyle = CenterStyle.None;
				Bitmap bitmap = Draw(printForm, scrolled, 2, false);
				// scrolled out of view, the child is drawn at twice its place in the scrolled area
				AssertColor(Color.Blue, bitmap, 10, 305);
				// The child is 50 wide and sits at y 150, so at zoom 2 it covers x 0 to 100 and y
				// 300 to 400.
				AssertColor(Color.Blue, bitmap, 90, 395);
				AssertColor(Color.Yellow, bitmap, 10, 295);

				// at 2.5 the edge between yellow and blue is blended only with interpolation
				Assert.False(Blended(Draw(printForm, scrolled, 2.5f, false)));
				Assert.True(Blended(Draw(printForm, scrolled, 2.5f, true)));
			}
		}

		static bool Blended(Bitmap bitmap)
		{
			// At 2.5 the edge lies at 150 * 2.5 = 375; x 60 is inside the child, which is 125
			// wide.
			for (int y = 360; y < 390; y++)
			{
				Color c = bitmap.GetPixel(60, y);
				if (c.ToArgb() != Color.Yellow.ToArgb() && c.ToArgb() != Color.Blue.ToArgb() && c.ToArgb() != Color.White.ToArgb())
				{
					return true;
				}
			}
			return false;
		}

		[Fact]
		public void VisibleAndBackColorWhilePrinting()
		{
			using (Form form = new Form())
			{
				Panel panel = Licensed.Panel(0, 0, 100, 100, Color.Yellow);
				Panel hidden = Licensed.Panel(10, 10, 30, 30, Color.Blue);
				Panel shown = Licensed.Panel(50, 50, 30, 30, Color.Red);
				panel.Controls.AddRange(new Control[] { hidden, shown });
				form.Controls.Add(panel);
				Licensed.Show(form);

				PrintForm printForm = Licensed.PrintForm();
				printForm.CenterStyle = CenterStyle.None;
				// Both settings apply only while printing; the on-screen back colour stays yellow.
				printForm.SetVisibleWhilePrinting(hidden, false);
				printForm.SetBackColorWhilePrinting(panel, Color.Lime);
				Bitmap bitmap = Draw(printForm, panel, 1, true);

				// The hidden panel leaves the panel's print colour showing in its place.
				AssertColor(Color.Lime, bitmap, 20, 20);
				AssertColor(Color.Red, bitmap, 60, 60);
				Assert.Equal(Color.Yellow, panel.BackColor);
			}
		}

		[Fact]
		public void PreDrawOwnerDrawnControlIsLeftToTheHandler()
		{
			using (Form form = new Form())
			{
				Panel panel = Licensed.Panel(0, 0, 100, 100, Color.Yellow);
				Panel owner = Licensed.Panel(20, 20, 60, 60, Color.Red);
				owner.Controls.Add(Licensed.Panel(10, 10, 20, 20, Color.Blue));
				panel.Controls.Add(owner);
				form.Controls.Add(panel);
				Licensed.Show(form);

				PrintForm printForm = Licensed.PrintForm();
				printForm.CenterStyle = CenterStyle.None;
				// Setting OwnerDrawn skips the default drawing of the control and its children, so
				// the blue child at 30 to 50 shows magenta.
				printForm.PreDraw += delegate(PreDrawEventArgs e)
				{
					if (e.Control == owner)
					{
						e.Graphics.FillRectangle(Brushes.Magenta, e.Bounds);
						e.OwnerDrawn = true;
					}
				};
				Bitmap bitmap = Draw(printForm, panel, 1, true);

				AssertColor(Color.Yellow, bitmap, 10, 10);
				AssertColor(Color.Magenta, bitmap, 25, 25);
				AssertColor(Color.Magenta, bitmap, 35, 35);
			}
		}

		[Fact]
		public void CanExtendGivesTheLegacyDefault()
		{
			PrintForm printForm = Licensed.PrintForm();
			RichTextBox rich = new RichTextBox();
			Button button = new Button();
			// Any control can be extended, anything else cannot; of these two, only the
			// RichTextBox defaults to legacy printing.
			Assert.True(printForm.CanExtend(rich));
			Assert.True(printForm.CanExtend(button));
			Assert.False(printForm.CanExtend("not a control"));
			Assert.True(printForm.GetUseLegacyPrinting(rich));
			Assert.False(printForm.GetUseLegacyPrinting(button));
		}

		[Fact]
		public void ChainedDocumentsGoOnBelowOrOnTheNextPage()
		{
			using (Form form = new Form())
			{
				Panel first = Licensed.Panel(0, 0, 300, 200, Color.Red);
				Panel small = Licensed.Panel(0, 200, 300, 300, Color.Blue);
				Panel large = Licensed.Panel(300, 0, 300, 800, Color.Lime);
				form.ClientSize = new Size(600, 800);
				form.Controls.AddRange(new Control[] { first, small, large });
				Licensed.Show(form);

				// At zoom 1 the first body ends at 300 and the 300-high one fits in the 769 left
				// above 1069.
				Bitmap[] fits = Preview(Chain(first, small));
				Assert.Single(fits);
				AssertColor(Color.Red, fits[0], 400, 295);
				AssertColor(Color.Blue, fits[0], 400, 305);

				// 800 does not fit in 769, so the large body starts at the top margin of page two.
				Bitmap[] next = Preview(Chain(first, large));
				Assert.Equal(2, next.Length);
				AssertColor(Color.White, next[0], 400, 305);
				AssertColor(Color.Lime, next[1], 400, 105);
			}
		}

		static PrintChainManager Chain(Control first, Control second)
		{
			PrintChainManager manager = new PrintChainManager();
			foreach (Control body in new Control[] { first, second })
			{
				PrintForm printForm = Licensed.PrintForm();
				printForm.AutoFit = PageElement.None;
				printForm.BodyContainer = body;
				manager.Add(printForm);
			}
			return manager;
		}
	}
}
