using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace BrariRen.Utils
{
	/// <summary>
	/// Draws a control and its children as they look on screen, one screen pixel to one unit of
	/// the Graphics' current transform.
	/// </summary>
	internal class PrintEngine
	{
		public delegate bool UseLegacyGetter(Control control);
		public delegate bool VisibleGetter(Control control);
		public delegate Color BackColorGetter(Control control);
		public delegate void PreDrawCallback(PreDrawInfo info);

		/// <summary>
		/// What the engine hands to the PreDraw callback just before it draws a control. Bounds
		/// are in drawing coordinates.
		/// </summary>
		public class PreDrawInfo : DrawItemEventArgs
		{
			private Control _control;
			private bool _ownerdrawn = false;

			public PreDrawInfo(Graphics g, Control control, Rectangle bounds)
				: base(g, control.Font, bounds, 0, DrawItemState.None, control.ForeColor, control.BackColor)
			{
				_control = control;
			}

			public Control Control
			{
				get { return _control; }
			}

			/// <summary>
			/// Set to true to stop the engine drawing the control and its children.
			/// </summary>
			public bool OwnerDrawn
			{
				get { return _ownerdrawn; }
				set { _ownerdrawn = value; }
			}
		}

		private UseLegacyGetter _uselegacy;
		private VisibleGetter _visible;
		private BackColorGetter _backcolor;
		private PreDrawCallback _predraw;
		private bool _UseInterpolationUpScaling = true;
		private bool _IncludeNonClientArea = false;

		public PrintEngine(UseLegacyGetter uselegacy, VisibleGetter visible, BackColorGetter backcolor, PreDrawCallback predraw)
		{
			_uselegacy = uselegacy;
			_visible = visible;
			_backcolor = backcolor;
			_predraw = predraw;
		}

		/// <summary>
		/// Whether images are drawn with high-quality interpolation where the transform enlarges.
		/// </summary>
		public bool UseInterpolationUpScaling
		{
			get { return _UseInterpolationUpScaling; }
			set { _UseInterpolationUpScaling = value; }
		}

		/// <summary>
		/// Whether the control passed to DrawControl is drawn whole, border, caption and scroll
		/// bars included, or its client area alone. Children are always drawn whole.
		/// </summary>
		public bool IncludeNonClientArea
		{
			get { return _IncludeNonClientArea; }
			set { _IncludeNonClientArea = value; }
		}

		/// <summary>
		/// Whether the control is one that Control.DrawToBitmap does not render, so that only a
		/// copy of the screen shows it.
		/// </summary>
		public bool RequiresLegacyPrinting(Control control)
		{
			return control is AxHost || control is WebBrowserBase || control is RichTextBox;
		}

		public void DrawControl(Control control, PrintPageEventArgs e)
		{
			DrawControl(control, e.Graphics);
		}

		public void DrawControl(Control control, Graphics g)
		{
			InterpolationMode mode = g.InterpolationMode;
			if (g.Transform.Elements[0] > 1 || g.Transform.Elements[3] > 1)
			{
				g.InterpolationMode = _UseInterpolationUpScaling ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
			}
			// The origin is the control's outer top-left, so a caller that leaves the border out
			// shifts a child control back by its border width; a top-level Form is not shifted,
			// so its client area goes to the origin.
			Point client = (_IncludeNonClientArea || control.Parent != null) ? ClientOffset(control) : Point.Empty;
			// children scrolled out of view are drawn too, unless the scroll bars are printed
			Rectangle childarea = _IncludeNonClientArea ? control.ClientRectangle
				: Rectangle.Union(control.ClientRectangle, control.DisplayRectangle);
			Draw(control, g, client, _IncludeNonClientArea, childarea);
			g.InterpolationMode = mode;
		}

		// Draws c with its client area at client, then its children clipped to childarea.
		private void Draw(Control c, Graphics g, Point client, bool nonclient, Rectangle childarea)
		{
			if (!_visible(c))
			{
				return;
			}
			GraphicsState gs = g.Save();
			g.TranslateTransform(client.X, client.Y);
			Point offset = ClientOffset(c);
			Rectangle bounds = nonclient ? new Rectangle(-offset.X, -offset.Y, c.Width, c.Height) : c.ClientRectangle;
			PreDrawInfo info = new PreDrawInfo(g, c, bounds);
			_predraw(info);
			if (!info.OwnerDrawn)
			{
				if (_uselegacy(c))
				{
					// what the screen shows of it, its children as shown
					DrawImage(g, CopyFromScreen(c, bounds), bounds.Location);
				}
				else
				{
					if (nonclient && bounds != c.ClientRectangle)
					{
						DrawImage(g, CopyFromScreen(c, bounds), bounds.Location);
					}
					DrawClientArea(c, g);
					g.IntersectClip(childarea);
					// the last control in the collection is the bottom of the z-order
					for (int i = c.Controls.Count - 1; i >= 0; i--)
					{
						Control child = c.Controls[i];
						if (child.Visible)
						{
							Point o = ClientOffset(child);
							Draw(child, g, new Point(child.Left + o.X, child.Top + o.Y), true, child.ClientRectangle);
						}
					}
				}
			}
			g.Restore(gs);
		}

		private void DrawClientArea(Control c, Graphics g)
		{
			if (c.ClientSize.Width <= 0 || c.ClientSize.Height <= 0)
			{
				return;
			}
			Color backcolor = _backcolor(c);
			Color oldbackcolor = c.BackColor;
			if (backcolor != Color.Empty)
			{
				c.BackColor = backcolor;
			}
			Bitmap bitmap = new Bitmap(c.ClientSize.Width, c.ClientSize.Height);
			c.DrawToBitmap(bitmap, new Rectangle(Point.Empty, c.ClientSize));
			if (backcolor != Color.Empty)
			{
				c.BackColor = oldbackcolor;
			}
			DrawImage(g, bitmap, Point.Empty);
		}

		// where the client area lies within the control's outer bounds
		private static Point ClientOffset(Control c)
		{
			Point outer = c.Parent != null ? c.Parent.PointToScreen(c.Location) : c.Location;
			Point inner = c.PointToScreen(Point.Empty);
			return new Point(inner.X - outer.X, inner.Y - outer.Y);
		}

		private static Bitmap CopyFromScreen(Control c, Rectangle bounds)
		{
			Bitmap bitmap = new Bitmap(Math.Max(bounds.Width, 1), Math.Max(bounds.Height, 1));
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.CopyFromScreen(c.PointToScreen(bounds.Location), Point.Empty, bounds.Size);
			}
			return bitmap;
		}

		private static void DrawImage(Graphics g, Bitmap bitmap, Point location)
		{
			g.DrawImage(bitmap, location.X, location.Y, bitmap.Width, bitmap.Height);
			bitmap.Dispose();
		}
	}
}
