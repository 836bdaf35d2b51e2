// Stand-in for the phone platform: Microsoft.Phone.Marketplace.LicenseInformation; the app is a trial (unpaid) copy.
using System.Runtime.CompilerServices;

// The test project alone may change the licence (LicenseInformation.SetIsTrialForTests).
[assembly: InternalsVisibleTo("Tests")]

namespace Microsoft.Phone.Marketplace
{
	public sealed class LicenseInformation
	{
		private static volatile bool s_isTrial = true;

		/// <summary>
		/// True: no purchase is known, so the app runs as its trial.
		/// </summary>
		public bool IsTrial()
		{
			return s_isTrial;
		}

		/// <summary>
		/// For the tests only (internal, visible to the test assembly): no start, setting or stand-in part calls it.
		/// </summary>
		internal static void SetIsTrialForTests(bool isTrial)
		{
			s_isTrial = isTrial;
		}
	}
}
