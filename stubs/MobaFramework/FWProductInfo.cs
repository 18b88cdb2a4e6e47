// Stand-in for the MobaFramework SDK (platform, sign-in and billing plugin): a store product's info.
namespace Obnedor
{
	public class FWProductInfo
	{
		public string productId = string.Empty;
		public string price = string.Empty;
		public string priceLocale = string.Empty;
		public string title = string.Empty;
		public string description = string.Empty;
	}
}
