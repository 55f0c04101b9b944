namespace SDKBOX.iap
{
	public static class TariffHelper
	{
		/// <summary>
		/// The subscriptions the tariff panel offers. The lower-cased name is the store's
		/// product id.
		/// </summary>
		public enum Tariff
		{
			Monthly,
			Yearly
		}

		public static string GetProductId(Tariff aTariff)
		{
			return aTariff.ToString().ToLower();
		}
	}
}
