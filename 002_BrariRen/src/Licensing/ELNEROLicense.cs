/*
 * Holds the license key and license type passed to the constructor as a
 * System.ComponentModel.License; Dispose clears only the key, so LicenseKey then returns null
 * while LicenseType keeps its value.
 */
using System.ComponentModel;


namespace BrariRen.Licensing
{
	public class ELNEROLicense:License
	{

		private string licenseKey;
		private ELNEROLicenseType licenseType;

		public ELNEROLicense(string key,ELNEROLicenseType type)
		{
			this.licenseKey = key;
			this.licenseType = type;
		}

		public override string LicenseKey
		{
			get
			{
				return  this.licenseKey;
			}
		}

		public ELNEROLicenseType LicenseType
		{
			get
			{
				return  this.licenseType;
			}
		}

		public override void Dispose()
		{
			this.licenseKey = null;
		}
	}
}
