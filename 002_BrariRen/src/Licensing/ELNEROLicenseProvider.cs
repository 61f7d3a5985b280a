using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Net;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BrariRen.Licensing
{
	/// <summary>
	/// Grants an <see cref="ELNEROLicense" /> only on the activation source's answer: registration
	/// sends a key from the activation dialog, validation sends the key that registration stored.
	/// </summary>
	public class ELNEROLicenseProvider : LicenseProvider
	{
		// where registration stores the key of each type for the current user
		internal const string KeyName = @"Software\BrariRen\Licenses";

		/// <summary>
		/// Gets the licence for a type: registers one when context is null, else validates the
		/// stored key.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			if (RuntimeLicenseCache.Entries == null)
			{
				RuntimeLicenseCache.Entries = new Hashtable();
			}
			ELNEROLicense license = RuntimeLicenseCache.Entries[type] as ELNEROLicense;
			if (license == null)
			{
				IProductBranding branding = (IProductBranding) instance;
				if (context == null)
				{
					using (ActivationDialog dialog = new ActivationDialog(type, branding))
					{
						dialog.ShowDialog();
						license = dialog.License;
					}
					if (license != null)
					{
						using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
						{
							key.SetValue(type.FullName, license.LicenseKey);
						}
					}
				}
				else
				{
					string stored = null;
					using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
					{
						if (key != null)
						{
							stored = key.GetValue(type.FullName) as string;
						}
					}
					if (stored != null)
					{
						try
						{
							license = new ELNEROLicense(stored, Activate(branding, stored));
						}
						catch (WebException) { }
						catch (ArgumentException) { }
					}
				}
				if (license != null)
				{
					RuntimeLicenseCache.Entries[type] = license;
				}
			}
			if (license == null && allowExceptions)
			{
				throw new LicenseException(type, instance);
			}
			return license;
		}

		/// <summary>
		/// Sends a key to the activation source, which answers with the licence type. A refusal
		/// or an unreachable source throws a WebException, an answer that names no type an
		/// ArgumentException.
		/// </summary>
		internal static ELNEROLicenseType Activate(IProductBranding branding, string key)
		{
			// the ActivationSource setting of the program's .config stands in for the product's own
			string source = ConfigurationManager.AppSettings["ActivationSource"];
			Uri uri = source != null ? new Uri(source) : branding.GetProductUri();
			string query = "?key=" + HttpUtility.UrlEncode(key)
				+ "&data=" + HttpUtility.UrlEncode(branding.GetProductData().ToString());
			using (WebClient client = new WebClient())
			{
				string answer = client.DownloadString(new Uri(uri, query)).Trim();
				if (!Enum.IsDefined(typeof(ELNEROLicenseType), answer))
				{
					throw new ArgumentException("The activation source gave no licence type: " + answer);
				}
				return (ELNEROLicenseType) Enum.Parse(typeof(ELNEROLicenseType), answer);
			}
		}
	}
}
