using Assets.common;

namespace SDKBOX.iap
{
	/// <summary>
	/// The text the tariff panel shows for a tariff and the price the store gave.
	/// </summary>
	public static class TariffDescription
	{
		public static string Get(TariffHelper.Tariff aTariff, string aCost)
		{
			string period = aTariff == TariffHelper.Tariff.Monthly ? "Subscription for one month" : "Subscription for one year";
			string cost = aCost == string.Empty ? Translate.Instance.T("The store gave no price") : aCost;
			return Translate.Instance.T(period) + "\n" + Translate.Instance.T("Price: ") + cost;
		}
	}
}
