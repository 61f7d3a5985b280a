/*
 * Declares the four license kinds, a branding interface that supplies dialog colours, icon, logo,
 * product link and an integer, a parameterless callback delegate and a static hashtable.
 */
using System;
using System.Drawing;
using System.Collections;

namespace BrariRen.Licensing
{
	public enum ELNEROLicenseType
	{
		Trial, Temp, Hloc, Full
	};

	internal interface IProductBranding
	{
		Color GetDlgBackCol();
		Icon GetIcon();
		Bitmap GetLogo();
		Color GetLogoBackCol();
		Uri GetProductUri();
		int GetProductData();
	};

	internal delegate void LicenseCallback();
}; /* BrariRen */

internal class RuntimeLicenseCache
{	
	internal static Hashtable Entries;
};
