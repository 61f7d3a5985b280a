using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using System.Web;
using BrariRen.Printing;
using BrariRen.Utils;
using BrariRen.Licensing;
using BrariRen;

namespace BrariRen.PrintForm
{
	/// <summary>
	/// Represents a <see cref="System.Windows.Forms.Form" /> printing component.
	/// </summary>
	[LicenseProvider(typeof(ELNEROLicenseProvider))]
	[ToolboxBitmap(typeof(BrariRen.PrintForm.PrintForm))]
	[ProvideProperty("UseLegacyPrinting", typeof(Control) )]
	[ProvideProperty("BackColorWhilePrinting", typeof(Control) )]
	[ProvideProperty("VisibleWhilePrinting", typeof(Control) )]
	public class PrintForm : PrintDocument, IExtenderProvider, IProductBranding, IChainedDocument
	{
		/// <summary>
		/// Occurs just before a control is printed.
		/// </summary>
		public event PreDrawEventHandler PreDraw;

		// properties

		/// <summary>
		/// Gets or sets the <see cref="Control"/> container to print at the
		/// top of the page. 
		/// </summary>
		[Category("Printing")]
		[DefaultValue(null)]
		[TypeConverter(typeof(ReferenceConverter))]
		[Description("Specifies which control container to print as the header of the page.")]
		public Control HeaderContainer
		{
			get { return _HeaderContainer; }
			set
			{
				_HeaderContainer = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Control"/> container to print as the main
		/// body of the page.
		/// </summary>
		[Category("Printing")]
		[DefaultValue(null)]
		[Description("Specifies which control container to print as the main body of the page.")]
		[TypeConverter(typeof(ReferenceConverter))]
		public Control BodyContainer
		{
			get { return _BodyContainer; }
			set
			{
				_BodyContainer = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Control"/> container to print at the bottom of the page.
		/// </summary>
		[Category("Printing")]
		[DefaultValue(null)]
		[TypeConverter(typeof(ReferenceConverter))]
		[Description("Specifies which control container to print as the footer of the page.")]
		public Control FooterContainer
		{
			get { return _FooterContainer; }
			set
			{
				_FooterContainer = value;
			}
		}

		/// <summary>
		/// Gets or sets a value specifying which elements of the page, if any, should
		/// automatically be scaled to fit within the PrintForm's "on paper" bounds.
		/// </summary>
		[DefaultValue(PageElement.All)]
		[Description("Specifies whether page contents are automatically scaled to fit within page MarginBounds.")]
		[Category("Behavior")]
		public PageElement AutoFit
		{
			get { return _AutoFit; }
			set 
			{
				// Only values None to All of PageElement are accepted.
				if (value < PageElement.None || value > PageElement.All)
				{
					throw new InvalidEnumArgumentException("AutoFit", (int) value, typeof(PageElement));
				}
				_AutoFit = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the page elements should be printed to include
		/// any non-client portion such as the window border of a <see cref="Form" />.
		/// </summary>
		[Description("Specifies whether the non-client area (Titlebar etc for a Form, scrollbars for a scrollable region) are printed for the various page elements BodyContainer, HeaderContainer and FooterContainer.")]
		[Category("Behavior")]
		[DefaultValue(PageElement.None)]
		public PageElement PrintBorders
		{
			get { return _PrintBorders; }
			set
			{
				if (value < PageElement.None || value > PageElement.All)
				{
					throw new InvalidEnumArgumentException("PrintBorders", (int) value, typeof(PageElement));
				}
				_PrintBorders = value;
			}
		}

		/// <summary>
		/// Gets the zoom factor automatically calculated that resized the
		/// contents of the body printing area to fit that area and the header/footer
		/// areas width.
		/// </summary>
		/// <remarks>
		/// The zoom factor can be useful to scale the printing of <see cref="Form" />
		/// gadgets such as pictureboxes and textboxes for use with
		/// <see cref="HeaderContainer" /> and
		/// <see cref="FooterContainer" />.
		/// </remarks>
		[Browsable(false)]
		public float AutoZoom
		{
			get { return _AutoZoom; }
		}

		/// <summary>
		/// Gets or sets a value representing a fixed zoom factor which will be applied
		/// to all elements on a page. 
		/// </summary>
		/// <remarks>
		/// If <see cref="AutoFit" /> is enabled, then this property is not used.
		/// </remarks>
		[DefaultValue((float) 1)]
		[Description("The scale to zoom to when AutoFit is not enabled.")]
		[Category("Behavior")]
		public float ManualZoom
		{
			get { return _ManualZoom; }
			set { _ManualZoom = value; }
		}

		/// <summary>
		/// Gets or sets whether the page contents should be centered on the page
		/// when printing.
		/// </summary>
		[DefaultValue(CenterStyle.Horizontal)]
		[Description("Indicates how the page contents are centered when printing.")]
		[Category("Behavior")]
		public CenterStyle CenterStyle
		{
			get { return _CenterStyle; }
			set 
			{
				// Only values None to Both of CenterStyle are accepted.
				if (value < CenterStyle.None || value > CenterStyle.Both)
				{
					throw new InvalidEnumArgumentException("CenterStyle", (int) value, typeof(CenterStyle));
				}
				_CenterStyle = value;
			}
		}

		// fields
		private System.ComponentModel.Container _container = null;
		private ELNEROLicense _license = null;
		private Hashtable _uselegacyprinting = new Hashtable();
		private Hashtable _visiblewhileprinting = new Hashtable();
		private Hashtable _backcolorwhileprinting = new Hashtable();
		private BrariRen.Utils.PrintEngine _printengine = null;

		private Control _HeaderContainer = null;
		private Control _BodyContainer = null;
		private Control _FooterContainer = null;
		private PageElement _AutoFit = PageElement.All;
		private PageElement _PrintBorders = PageElement.None;
		private float _ManualZoom = 1;
		private float _AutoZoom = 1;
		private CenterStyle _CenterStyle = BrariRen.PrintForm.CenterStyle.Horizontal;

		#region " Constructor "

		/// <summary>
		/// Initializes a new instance of the <see cref="PrintForm"/> class using supplied container.
		/// </summary>
		/// <param name="container">A container for the new PrintForm.</param>
		public PrintForm(System.ComponentModel.IContainer container)
		{
			InitializePrintForm(container);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PrintForm"/> class.
		/// </summary>
		public PrintForm()
		{
			InitializePrintForm(null);
		}

		/// <summary>
		/// Initializes a new instance of <see cref="PrintForm" />
		/// </summary>
		/// <param name="register">Whether to register or not.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PrintForm(bool register)
		{
			// This constructor skips InitializePrintForm, so the engine is not created here, and
			// drawing through an instance made this way would fail.
			if (register)
			{
				ELNEROLicenseProvider prov = new ELNEROLicenseProvider();
				prov.GetLicense(null, typeof(BrariRen.PrintForm.PrintForm), this, false);
			}
			// else do nothing
		}


		// do the initialization stuff here ..
		private void InitializePrintForm(System.ComponentModel.IContainer container)
		{
			// required for validation
			_license = (ELNEROLicense) System.ComponentModel.LicenseManager.Validate(typeof(BrariRen.PrintForm.PrintForm), this);
			
			// Validation comes first, so an invalid licence throws before the component joins a
			// container.
			if (container != null)
			{
				container.Add(this);
			}
			InitializeComponent();

			// The engine reads the extender tables through these delegates at draw time, so later
			// Set calls apply without rebuilding it.
			_printengine = new PrintEngine(new PrintEngine.UseLegacyGetter(GetUseLegacyPrinting),
				new PrintEngine.VisibleGetter(GetVisibleWhilePrinting),
				new PrintEngine.BackColorGetter(GetBackColorWhilePrinting),
				new PrintEngine.PreDrawCallback(OnPreDraw));
		}

		private void InitializeComponent()
		{
			_container = new System.ComponentModel.Container();
		}

		#endregion

		#region IExtenderProvider bits

		/// <summary>
		/// Determines whether this instance can extend the specified extendee.
		/// </summary>
		/// <param name="extendee">The extendee.</param>
		/// <returns>
		/// <b>true</b> if this instance can extend the specified extendee; otherwise, <b>false</b>.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CanExtend(object extendee)
		{
			bool retval = false;
			if (extendee is Control)
			{
				retval = true;
				// Defaults are computed once per control, the first time the designer asks, so a
				// value set explicitly is not overwritten.
				if (!_uselegacyprinting.ContainsKey(extendee))
				{
					SetDefaultUseLegacy( (Control) extendee);
				}
			}
			return retval;
		}

		/// <summary>
		/// Determines whether this control is being treated as being based on legacy
		/// technology when printing.
		/// </summary>
		[Description("Determines whether this control is being treated as being based on legacy technology when printing.")]
		public bool GetUseLegacyPrinting(Control control)
		{
			bool retval = false;
			if (_uselegacyprinting.ContainsKey(control))
			{
				retval = (bool) _uselegacyprinting[control];
			}
			return retval;
		}

		/// <summary>
		/// Sets the UseLegacyPrinting status of a specified control.
		/// </summary>
		public void SetUseLegacyPrinting(Control control, bool uselegacy)
		{
			_uselegacyprinting[control] = uselegacy;
		}

		/// <summary>
		/// Resets the UseLegacyPrinting status. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetUseLegacyPrinting(Control control)
		{
			SetDefaultUseLegacy(control);
		}

		/// <summary>
		/// Determines whether the UseLegacyPrinting property should be serialized at design time for the extendee.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>
		/// <b>true</b> if [should serialize use legacy printing] [the specified control]; otherwise, <b>false</b>.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeUseLegacyPrinting(Control control)
		{
			// Only true is serialized, because false is what the getter returns for unknown
			// controls.
			return GetUseLegacyPrinting(control);
		}

		/// <summary>
		/// Gets a value indicating whether this control is visible when printing.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>
		/// <b>true</b> if [is visible while printing] [the specified control]; otherwise, <b>false</b>.
		/// </returns>
		[Description("Determines whether this control is visible when printing.")]
		[DefaultValue(true)]
		public bool GetVisibleWhilePrinting(Control control)
		{
			bool retval = true;
			if (_visiblewhileprinting.ContainsKey(control))
			{
				retval = (bool) _visiblewhileprinting[control];
			}
			return retval;
		}

		/// <summary>
		/// Sets the visible while printing property. If this value is false the
		/// registered control is hidden during printing irrespective of whether is
		/// is visible in the normal context.
		/// </summary>
		public void SetVisibleWhilePrinting(Control control, bool visible)
		{
			// Only false is stored. Removing the entry on true keeps the default of visible and
			// keeps the table small.
			if (!visible)
			{
				_visiblewhileprinting[control] = visible;
			}
			else
			{
				_visiblewhileprinting.Remove(control);
			}
		}

		/// <summary>
		/// Gets a <see cref="Color"/> value indicating the color of the background
		/// for the given control when it is printed.
		/// </summary>
		/// <param name="control">The control of interest.</param>
		/// <returns>
		/// A backcolor for use while printing if a color is defined; otherwise <see cref="Color.Empty" />.
		/// </returns>
		[Description("Determines which background color is used for this control when printing.")]
		public Color GetBackColorWhilePrinting(Control control)
		{
			Color retval = Color.Empty;
			if (_backcolorwhileprinting.ContainsKey(control))
			{
				retval = (Color) _backcolorwhileprinting[control];
			}
			return retval;
		}

		/// <summary>
		/// Sets the BackColorWhilePrinting property for this control.
		/// </summary>
		public void SetBackColorWhilePrinting(Control control, Color backcolor)
		{
			// A colour equal to the control's own BackColor is not stored, so only real overrides
			// are kept and serialized.
			if (control.BackColor != backcolor)
				_backcolorwhileprinting[control] = backcolor;
			else
				_backcolorwhileprinting.Remove(control);
		}

		/// <summary>
		/// Resets the back color while printing for the given control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBackColorWhilePrinting(Control control)
		{
			_backcolorwhileprinting.Remove(control);
		}

		/// <summary>
		/// Determines whether the BackColorWhilePrinting property should
		/// be serialized at design time for the given control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColorWhilePrinting(Control control)
		{
			return _backcolorwhileprinting.ContainsKey(control);
		}

		#endregion

		#region "custom printing functions"

		/// <summary>
		/// Prints a specified control on the given graphics object at the exact size at which
		/// it appears on screen.
		/// </summary>
		/// <param name="g">The <see cref="Graphics" /> object on which to print, usually; e.Graphics.</param>
		/// <param name="rect">A <see cref="Rectangle" /> indicating the bounds in which to scale the control.</param>
		/// <param name="c">The <see cref="Control" /> to print, such as a <see cref="Form" /> or
		/// other <see cref="Control" /> instance.</param>
		/// <param name="scale">The factor by which to scale the draw. Set to 1 to allow no scaling.</param>
		/// <param name="useinterpolation">Whether to use interpolation when scaling up.<br />
		/// Set to false to obtain better performance.</param>
		public void PrintControl(Graphics g, Rectangle rect, Control c, float scale, bool useinterpolation)
		{
			// State, interpolation and border settings are all restored at the end, so this can be
			// called from any PrintPage handler without lasting side effects.
			GraphicsState gs = g.Save();
			bool bWasInterpolated = _printengine.UseInterpolationUpScaling;
			_printengine.UseInterpolationUpScaling = useinterpolation;

			// The intersect keeps any clip the caller already set, unlike PrintPageElement, which
			// replaces it.
			g.IntersectClip(rect);
			// set zero point to the top-left of our print area

			// set up origin
			g.TranslateTransform(rect.Left, rect.Top);

			int controlwidth = c.Width;
			int controlheight = c.Height;
			
			// if printing container other than all, try and calculate how big that
			// container is, looking out for Control subtypes.
			ScrollableControl sc = c as ScrollableControl;
			// Border handling here reads only the Body/All choice, because a single control is
			// treated like a body.
			if (_PrintBorders != PageElement.All &&
				_PrintBorders != PageElement.Body &&
				sc != null && sc.AutoScroll)
			{
				// GDI+ applies the later ScaleTransform first, so this translation is not scaled:
				// the scroll offset is multiplied by the zoom here, as in PrintPageElement.
				g.TranslateTransform( -sc.AutoScrollPosition.X * scale, -sc.AutoScrollPosition.Y * scale);
				// Regular form type size when scrolled
				controlwidth = sc.DisplayRectangle.Width;
				controlheight = sc.DisplayRectangle.Height;
			}

			// only position the page if we are not fitting to page
			// that way the page is printing towards the top left corner
			if (CenterStyle != CenterStyle.None)
			{
				int x = 0, y = 0;
				float zx,zy;
				// get zoomed control dimensions
				zx = scale * controlwidth;
				zy = scale * controlheight;

				// calculate relative to page
				if (CenterStyle == CenterStyle.Both || CenterStyle == CenterStyle.Horizontal)
				{
					if (rect.Width > zx)
					{
						// With a rect 700 wide and a zoomed width of 500, x is 100. The offset is
						// in page units because scaling follows.
						x = (rect.Width - (int) zx) / 2;
					}
				}
				if (CenterStyle == CenterStyle.Both || CenterStyle == CenterStyle.Vertical)
				{
					if (rect.Height > zy)
					{
						y = (rect.Height - (int) zy) / 2;
					}
				}
				g.TranslateTransform(x,y);
			}

			g.ScaleTransform(scale, scale);

			bool bIncludeNonClient = _printengine.IncludeNonClientArea;
			_printengine.IncludeNonClientArea = (_PrintBorders == PageElement.All || _PrintBorders == PageElement.Body);
			_printengine.DrawControl(c, g);
			_printengine.IncludeNonClientArea = bIncludeNonClient;

			g.Restore(gs);
			_printengine.UseInterpolationUpScaling = bWasInterpolated;
		}


		/// <summary>
		/// Prints a specified control on the given graphics object at the exact size at which
		/// it appears on screen.
		/// </summary>
		/// <param name="g">The <see cref="Graphics" /> object on which to print, usually; e.Graphics.</param>
		/// <param name="rect">A <see cref="Rectangle" /> indicating the bounds in which to scale the control.</param>
		/// <param name="c">The <see cref="Control" /> to print, such as a <see cref="Form" /> or
		/// other <see cref="Control" /> instance.</param>
		/// <param name="scale">The factor by which to scale the draw. Set to 1 to allow no scaling.</param>
		public void PrintControl(Graphics g, Rectangle rect, Control c, float scale)
		{
			PrintControl(g, rect, c, scale, true);
		}

		/// <summary>
		/// Determines whether a control should be treated as being based on legacy
		/// technology when printing, and stores the result as its UseLegacyPrinting value.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>
		/// Returns <b>true</b> if the control uses legacy printing; otherwise, <b>false</b>.
		/// </returns>
		public bool SetDefaultUseLegacy(Control control)
		{
			bool retval = _printengine.RequiresLegacyPrinting(control);
			SetUseLegacyPrinting(control, retval);
			return retval;
		}
		#endregion

		#region "non-public functions"

		/// <summary>
		/// Raises the <see cref="PreDraw"/> event.
		/// </summary>
		/// <param name="info">The drawing information supplied by the print engine.</param>
		private void OnPreDraw(PrintEngine.PreDrawInfo info)
		{
			// The engine's info is wrapped so handlers see this component. OwnerDrawn is copied
			// back so the engine can skip drawing the control.
			PreDrawEventArgs e = new PreDrawEventArgs(this, info.Control, info);
			if (PreDraw != null)
			{
				PreDraw(e);
			}
			info.OwnerDrawn = e.OwnerDrawn;
		}

		private void PrintPageElement(Control container, ContainerKind kind, PrintPageEventArgs e, PageElement boundspecifier, PageElement xmodspecifier, CenterStyle centering, Rectangle bounds)
		{
			GraphicsState gs = e.Graphics.Save();
			e.Graphics.Clip = new Region(bounds);
			// set zero point to the top-left of our print area
			e.Graphics.TranslateTransform(bounds.Left, bounds.Top);

			int controlwidth = container.Width;
			int controlheight = container.Height;
			float zoom = 1;
			// The body uses AutoZoom whenever any AutoFit is set. Header and footer follow it only
			// with AutoFit All, and otherwise use ManualZoom.
			if (kind == ContainerKind.Body)
			{
				if (AutoFit != PageElement.None)
				{
					zoom = _AutoZoom;
				}
				else
				{
					zoom = _ManualZoom;
				}
			}
			else if (AutoFit == PageElement.All)
			{
				zoom = _AutoZoom;
			}
			else
			{
				zoom = _ManualZoom;
			}

			// if bounds specifier and xmod specifier are not equal then get client size 
			ScrollableControl sc = container as ScrollableControl;
			// Borders are excluded here, so the drawing is shifted by the scroll offset scaled by
			// the zoom. This puts the visible scroll position at the origin.
			if (PrintBorders != boundspecifier && PrintBorders != xmodspecifier &&
				sc != null && sc.AutoScroll)
			{
				// zoomscroll
				int x = (int) (zoom * -sc.AutoScrollPosition.X);
				int y = (int) (zoom * -sc.AutoScrollPosition.Y);

				e.Graphics.TranslateTransform(x,y);

				// Regular form type size when scrolled
				controlwidth = sc.DisplayRectangle.Width;
				controlheight = sc.DisplayRectangle.Height;

				// any scroll bars
				Point sblocation = new Point(0,0);
				// if container parent but no container then calculate difference
				// between container and parent client rect
				if (container.Parent != null)
				{
					// A zero DisplayRectangle origin suggests the client area is offset by a
					// border. The screen difference between the client origin and the outer
					// location gives that border width, scaled and then undone.
					if (container.DisplayRectangle.Location == new Point(0,0))
					{
						Point containerscreen = container.Parent.PointToScreen(container.Location);
						Point displayscreen = sc.PointToScreen(sc.DisplayRectangle.Location);
						sblocation.X = (int) (zoom * (displayscreen.X - containerscreen.X));
						sblocation.Y = (int) (zoom * (displayscreen.Y - containerscreen.Y));
					}
				}
				e.Graphics.TranslateTransform(-sblocation.X,-sblocation.Y);
			}
			else if (PrintBorders != boundspecifier && PrintBorders != xmodspecifier)
			{
				controlwidth = container.ClientRectangle.Width;
				controlheight = container.ClientRectangle.Height;
				Point sblocation = new Point(0,0);
				// if container parent but no container then calculate difference
				// between container and parent client rect
				if (container.Parent != null)
				{
					if (container.DisplayRectangle.Location == new Point(0,0))
					{
						Point containerscreen = container.Parent.PointToScreen(container.Location);
						Point displayscreen = container.PointToScreen(container.DisplayRectangle.Location);
						sblocation.X = (int) (zoom * (displayscreen.X - containerscreen.X));
						sblocation.Y = (int) (zoom * (displayscreen.Y - containerscreen.Y));
					}
				}
				e.Graphics.TranslateTransform(-sblocation.X,-sblocation.Y);
			}

			// now we centre the page (body!) onto our print page.

			// we do differently for header / footer since they should be fixed to the top and bottom respectively.
			if (kind == ContainerKind.Body)
			{
				// The body is centred within MarginBounds, not the bounds passed in, so a smaller
				// chain rectangle still centres against the full margins.
				if (centering != CenterStyle.None)
				{
					int x = 0, y = 0;
					float zx,zy;
					// get zoomed control dimensions
					zx = zoom * controlwidth;
					zy = zoom * controlheight;

					// calculate relative to page
					if (centering == CenterStyle.Both || centering == CenterStyle.Horizontal)
					{
						if (e.MarginBounds.Width > zx)
						{
							// Centring offsets are computed before ScaleTransform, so they are in
							// page units. For example, a width of 700 with a zoomed width of 500
							// gives x = 100. Content wider than the area stays at 0.
							x = (e.MarginBounds.Width - (int) zx) / 2;
						}
					}
					if (centering == CenterStyle.Both || centering == CenterStyle.Vertical)
					{
						if (e.MarginBounds.Height > zy)
						{
							y = (e.MarginBounds.Height - (int) zy) / 2;
						}
					}
					e.Graphics.TranslateTransform(x,y);
				}
			}
			else if (kind == ContainerKind.Header)
			{
				// move up for the zoomed height of control if it is less then the band height.
				if (zoom * controlheight < bounds.Height)
				{
					e.Graphics.TranslateTransform(0, bounds.Height - zoom * controlheight - 1);
				}
			}
			else
			{
				// nothing extra
			}

			// Scaling comes after all translations, so the earlier offsets stay unscaled.
			e.Graphics.ScaleTransform(zoom, zoom);

			// The engine setting is saved and restored, so each element's border choice does not
			// carry over to the next.
			bool bIncludeNonClient = _printengine.IncludeNonClientArea;
			_printengine.IncludeNonClientArea = (PrintBorders == boundspecifier || PrintBorders == xmodspecifier);
			_printengine.DrawControl(container, e);
			_printengine.IncludeNonClientArea = bIncludeNonClient;

			e.Graphics.Restore(gs);

			gs = e.Graphics.Save();
		}



		#endregion

		#region "base class overrides"

		/// <summary>
		/// Releases all resources used by the BrariRen.PrintForm.PrintForm.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources;
		/// false to release only unmanaged resources.</param>
		protected  override void Dispose(bool disposing)
		{
			// if there's a Licence we ditch it
			if (disposing)
			{
				// The licence is released once and then cleared, so a second Dispose does nothing.
				if (_license != null) {
					_license.Dispose();
					_license = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Drawing.Printing.PrintDocument.PrintPage" /> event.
		/// It is called after the <see cref="M:System.Drawing.Printing.PrintDocument.Print"/> method
		/// and before the first page of the document prints.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Drawing.Printing.PrintPageEventArgs"/> that contains the event data.</param>
		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			// The base handler runs first, so PrintPage subscribers draw before this component's
			// content.
			base.OnPrintPage(e);
			// Standalone printing uses the whole margin area, which always takes one of the paths
			// that prints.
			ChainPrintPage(e, e.MarginBounds);
		}

		#endregion

		#region "deprecated functions"

		/// <summary>
		/// (Deprecated function, will not work in future) Gets the dialog background colour that the button is being displayed on.
		/// </summary>
		/// <returns>The colour to use.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Color GetDlgBackCol() { return Color.White; }

		/// <summary>
		/// (Deprecated function, will not work in future) Gets the icon to display in the header of the PrintPreview window.
		/// </summary>
		/// <returns>The icon.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Icon GetIcon()
		{
			return new Icon(this.GetType().Module.Assembly.GetManifestResourceStream("BrariRen.PrintForm.tmglogo.ico"));
		}

		/// <summary>
		/// (Deprecated function, will not work in future) Gets the logo bitmap used in the PrintPreview window.
		/// </summary>
		/// <returns>The logo being used.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Bitmap GetLogo()
		{
			return new Bitmap(this.GetType().Module.Assembly.GetManifestResourceStream("BrariRen.PrintForm.printform title.gif"));
		}

		/// <summary>
		/// (Deprecated function, will not work in future) Gets the background colour for the title in the Print Preview window.
		/// </summary>
		/// <returns>The colour to use as background.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Color GetLogoBackCol() { return Color.FromArgb(222,231,237); }

		/// <summary>
		/// (Deprecated function, will not work in future) Gets the product <see cref="Uri" />.
		/// </summary>
		/// <returns>The URI.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Uri GetProductUri()
		{
			return new Uri("http://www.product-site.example");
		}

		/// <summary>
		/// (Deprecated function, will not work in future) Intended to determine whether
		/// the product is allowed to run.
		/// </summary>
		/// <returns>A value to indicate whether the product can run or not.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetProductData() { return 11000; }

		#endregion

		#region IChainedDocument

		/// <summary>
		/// Slides the initial functionality of the BeginPrint member. This is usually an internal function, but
		/// there's no reason why you can't use it within your code.
		/// 
		/// Must not be used without explicit calling from a <see cref="BrariRen.Printing.PrintChainManager" /> instance.
		/// </summary>
		/// <param name="printChainManager">The <see cref="BrariRen.Printing.PrintChainManager" />
		/// that is responsible for sending down Print events.</param>
		/// <param name="e">A <see cref="PrintEventArgs"/> that contains the event data.</param>
		/// <seealso cref="PrintDocument.OnBeginPrint"></seealso>
		public void ChainBeginPrint(PrintChainManager printChainManager, PrintEventArgs e)
		{
			if (printChainManager == null)
			{
				// The manager is required because its controller and settings are read right away.
				throw new NullReferenceException("Reference to calling PrintChainManager must be passed when calling IChainedDocument.ChainBeginPrint.");
			}

			// follow code takes account of a chained call so that the controller persists between PrintDocument instances.
			base.PrintController = printChainManager.PrintController;
			
			// another reason to copy the pc: we want the chained pd's to use the PrinterSettings (Copies and Collate)
			// the first time round!
			base.PrinterSettings = printChainManager.PrinterSettings;
			
			OnBeginPrint(e);
		}
		private static int Round(float f)
		{
			// Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
			return (int) Math.Round(f);
		}

		/// <summary>
		/// What's needed to print all the PrintForm pages, including those that span.
		/// Please use this method wherever you want PrintForm pages to print as part
		/// of a chain and not attempt to use the underlying code yourself.
		/// </summary>
		/// <param name="e">Event arguments passed to PrintPage OnPrintPage etc..</param>
		/// <param name="r">The bounds to use when printing this PrintForm instance.</param>
		/// <returns>The amount of page printed. You may wish to use t in your own code so you can
		/// check how much more page is available within the chosen bounds.</returns>
		public Rectangle ChainPrintPage(PrintPageEventArgs e, Rectangle r)
		{
			// calculations
			bool bAutoFit = (AutoFit != PageElement.None);
			bool bCenterV = CenterStyle == CenterStyle.Both || CenterStyle == CenterStyle.Vertical;
			Rectangle retval = e.MarginBounds;
			int BodyHeight = BodyContainer != null ? BodyContainer.Height : 0;

			// don't prematurely indicate we've finished.
			bool bPrintIntoBounds = false;

			// Without AutoFit, ManualZoom is the starting zoom. When AutoFit is on but there is no
			// body, the ManualZoom value is still what gets stored as AutoZoom.
			float AutoCalc = _ManualZoom;

			// calculate for auto-sizing
			if (bAutoFit)
			{
				float HeightAutoZoom;
				float WidthAutoZoom;

				WidthAutoZoom = 1;
				HeightAutoZoom = 1;

				// take widest container and calc autozoom
				Control cont = BodyContainer;

				if (cont != null)
				{
					if (PrintBorders == PageElement.All || PrintBorders == PageElement.Body)
					{
						// Borders are included here, so the zoom is measured against the full
						// outer Bounds. For example, r 600x900 and a body 800x600 give width zoom
						// 0.75 and height zoom 1.5.
						WidthAutoZoom = (float) r.Width / cont.Bounds.Width;
						HeightAutoZoom = (float) r.Height / cont.Bounds.Height;
						BodyHeight = cont.Bounds.Height;
					}
					else
					{
						// Without borders, a scrolling container is measured by its
						// DisplayRectangle, which covers the whole scrollable area, so content
						// scrolled out of view still counts towards the zoom.
						if (cont is ScrollableControl && ((ScrollableControl) cont).AutoScroll)
						{
							ScrollableControl scrollcont = cont as ScrollableControl;
							WidthAutoZoom = (float) r.Width / scrollcont.DisplayRectangle.Width;
							HeightAutoZoom = (float) r.Height / scrollcont.DisplayRectangle.Height;
							BodyHeight = scrollcont.DisplayRectangle.Height;
						}
						else
						{
							WidthAutoZoom = (float) r.Width / cont.ClientRectangle.Width;
							HeightAutoZoom = (float) r.Height / cont.ClientRectangle.Height;
							BodyHeight = cont.ClientRectangle.Height;
						}
					}
					// The smaller factor wins so the whole body fits both ways. With 0.75 and 1.5
					// the zoom is 0.75, and a body 600 high becomes 450 high on paper. This can
					// scale up as well as down.
					AutoCalc = Math.Min(WidthAutoZoom, HeightAutoZoom);
					BodyHeight = Round(BodyHeight * AutoCalc);
				}
				// AutoZoom is only refreshed here, so PrintPageElement must run after this
				// calculation. When there is no body it stays at 1 or the ManualZoom value.
				_AutoZoom = AutoCalc;
			}
			else
			{
				// Without AutoFit the published AutoZoom is 1, and body height is scaled by
				// ManualZoom. For example, a height of 300 at zoom 1.5 becomes 450.
				_AutoZoom = 1;
				BodyHeight = Round(BodyHeight * _ManualZoom);
			}

			// calculate retval bounds to print into
			if (bAutoFit)
			{
				bPrintIntoBounds = true;
				retval = r; // wanted height, clipped!
				if (!bCenterV)
				{
					// Unless centring vertically, the returned rectangle is cut to the scaled body
					// height. This tells a chain caller how much of the page this document used.
					retval.Height = BodyHeight;
				}
			}
			else if (!bAutoFit && r == e.MarginBounds)
			{
				bPrintIntoBounds = true;
				retval = r;
				if (!bCenterV)
				{
					if (BodyHeight < retval.Height)
					{
						retval.Height = BodyHeight;
					}
				}
			}
			else
			{
				// we fit only if bodyheight easily fits bounds and no options are set.
				if (!bAutoFit && r.Height < e.MarginBounds.Height && BodyHeight <= r.Height)
				{
					bPrintIntoBounds = true;
					retval = r;
					if (!bCenterV)
					{
						retval.Height = BodyHeight;
					}
				}
				else
				{
					bPrintIntoBounds = false;
					retval = r;
				}
			}


			// print out in accordance
			if (bPrintIntoBounds)
			{
				e.Graphics.Save();

				// print header
				if (HeaderContainer != null)
				{
					// The header band runs from the top of the page to one pixel above the top
					// margin.
					Rectangle HeaderBounds = new Rectangle(e.MarginBounds.Left, 0,
						e.MarginBounds.Width,
						e.MarginBounds.Top-1);
					// Passing All for both specifiers means header borders print only when
					// PrintBorders is All.
					PrintPageElement(HeaderContainer, ContainerKind.Header, e, PageElement.All, PageElement.All, CenterStyle.None, HeaderBounds);
				}

				// print body
				if (BodyContainer != null)
				{
					// The body gets its borders when PrintBorders is All or Body, and it is the
					// only element centred with CenterStyle.
					PrintPageElement(BodyContainer, ContainerKind.Body, e, PageElement.All, PageElement.Body, CenterStyle, r);
				}

				// print footer
				if (FooterContainer != null)
				{
					// The footer starts one pixel below the bottom margin. Its height is given as
					// the page bottom, so it reaches past the page, and the clip limits it to the
					// page.
					Rectangle FooterBounds = new Rectangle(e.MarginBounds.Left, e.MarginBounds.Bottom + 1,
						e.MarginBounds.Width, e.PageBounds.Bottom);
					PrintPageElement(FooterContainer, ContainerKind.Footer, e, PageElement.All, PageElement.All, CenterStyle.None, FooterBounds);
				}

				// This check runs only after the drawing calls, so with nothing set the exception
				// is raised without any output. It is skipped on the path that defers to the next
				// page.
				if (HeaderContainer == null && BodyContainer == null && FooterContainer == null)
				{
					throw new NullReferenceException(String.Format("At least one of HeaderContainer,"
						+ " BodyContainer or FooterContainer property of {0} must be set.", this.ToString()));
				}
			}
			else
			{
				// just set to true and let PrintPage attempt the next page.
				e.HasMorePages = true;
			}

			return retval;
		}

		/// <summary>
		/// Slides the final functionality of the EndPrint member. This is usually an internal function, but
		/// there's no reason why you can't use it within your code.
		/// 
		/// Must not be used without explicit calling from a <see cref="BrariRen.Printing.PrintChainManager" /> instance.
		/// </summary>
		/// <param name="e">A <see cref="PrintEventArgs"/> that contains the event data.</param>
		public void ChainEndPrint(PrintEventArgs e)
		{
			OnEndPrint(e);
		}

		/// <summary>
		/// Slides the initial functionality of the QueryPageSettings member. This is usually an internal function, but
		/// there's no reason why you can't use it within your code.
		/// 
		/// Must not be used without explicit calling from a <see cref="BrariRen.Printing.PrintChainManager" /> instance.
		/// </summary>
		/// <param name="e">A <see cref="QueryPageSettingsEventArgs" /> that contains the event data.</param>
		public void ChainQueryPageSettings(QueryPageSettingsEventArgs e)
		{
			OnQueryPageSettings(e);
		}


		#endregion
		private enum ContainerKind
		{
			Header = 1,
			Body = 2,
			Footer = 3
		}

		/// <summary>
		/// Represents the method that will handle the <see cref="PreDraw"/> event.
		/// </summary>
		public delegate void PreDrawEventHandler(PreDrawEventArgs e);
	}

}
