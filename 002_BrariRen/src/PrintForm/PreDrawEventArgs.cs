using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Drawing;
using System.Windows.Forms;

namespace BrariRen.PrintForm
{

	/// <summary>
	/// Provides data for <see cref="PrintForm.PreDraw"/> event.
	/// </summary>
	public class PreDrawEventArgs : DrawItemEventArgs
	{

		// fields
		private BrariRen.PrintForm.PrintForm _printForm;
		/// <summary>
		/// This is the control about to be drawn, and it may be a child of the container being
		/// printed.
		/// </summary>
		private Control _control;
		/// <summary>
		/// The handler sets this to true to stop the engine drawing the control and its children.
		/// </summary>
		private bool _ownerdrawn = false;

		//constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="PreDrawEventArgs"/> class.
		/// </summary>
		/// <param name="printForm">A reference to a <see cref="PrintForm"/> component such as the one which raised the event.</param>
		/// <param name="control">A <see cref="Form"/> or other <see cref="Control"/> about to be printed.</param>
		/// <param name="e">The <see cref="DrawItemEventArgs"/> to be wrapped (not assigned to).</param>
		public PreDrawEventArgs(BrariRen.PrintForm.PrintForm printForm, Control control, DrawItemEventArgs e)
			: base(e.Graphics, e.Font, e.Bounds, e.Index, e.State, e.ForeColor, e.BackColor)
		{
			_printForm = printForm;
			_control = control;
			// Each event starts with the engine drawing, so a handler must opt in on every call.
			_ownerdrawn = false;
		}

		/// <summary>
		///  Gets the <see cref="PrintForm" /> component drawing the control.
		/// </summary>
		[Description("Gets the PrintForm component drawing the control.")]
		public BrariRen.PrintForm.PrintForm PrintForm
		{
			get { return _printForm; }
		}

		/// <summary>
		/// Gets the <see cref="Control" /> that is about to be drawn.
		/// </summary>
		[Description("Gets the control that is about to be drawn.")]
		public Control Control
		{
			get { return _control; }
		}

		/// <summary>
		/// Indicates whether the user has taken responsibility for rendering
		/// this control and its contained controls. Defaults to false.
		/// </summary>
		[Description("Indicates whether the user has taken responsibility for rendering this control and its contained controls.")]
		public bool OwnerDrawn
		{
			get { return _ownerdrawn; }
			// This value is read back after the handlers run. The last handler to set it wins.
			set { _ownerdrawn = value; }
		}

	} // end class PreDrawEventArgs

} // end namespace BrariRen.PrintForm
