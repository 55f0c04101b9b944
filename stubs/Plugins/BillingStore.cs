// Stands in for the app store's billing service (in-app purchases), which the app's SDKBOX.iap
// classes ask for product prices and purchases. There is no store here and no money: every
// request is answered at once, and every purchase is answered "not paid" (cancelled).
using System;
using System.Collections.Generic;

namespace Sdkbox
{
	/// <summary>
	/// One product as the store answers it: its id and its price, formatted for display.
	/// </summary>
	public class StoreProduct
	{
		public string id;
		public string price;
	}

	public static class BillingStore
	{
		// The store's catalogue: product id and display price.
		private static readonly Dictionary<string, string> m_catalogue = new Dictionary<string, string>
		{
			{ "monthly", "4.99 USD" },
			{ "yearly", "39.99 USD" }
		};

		/// <summary>
		/// Answers at once with the asked products the catalogue holds; unknown ids are left out.
		/// </summary>
		public static void RequestProducts(IEnumerable<string> aProductIds, Action<List<StoreProduct>> anOnAnswer)
		{
			List<StoreProduct> products = new List<StoreProduct>();
			foreach (string id in aProductIds)
			{
				string price;
				if (m_catalogue.TryGetValue(id, out price))
				{
					products.Add(new StoreProduct { id = id, price = price });
				}
			}
			anOnAnswer(products);
		}

		/// <summary>
		/// Answers at once: nothing is paid.
		/// </summary>
		public static void Purchase(string aProductId, Action<string, bool> anOnAnswer)
		{
			anOnAnswer(aProductId, false);
		}
	}
}
