/*
 * Declares CenterStyle, which has None, Horizontal, Vertical or Both, and the three-valued
 * PageElement.
 */
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Microsoft.Win32;

namespace BrariRen.PrintForm
{
	public enum CenterStyle
	{
		None,
		Horizontal,
		Vertical,
		Both,
	}

	public enum PageElement
	{
		None,
		Body,
		All,
	}
}
