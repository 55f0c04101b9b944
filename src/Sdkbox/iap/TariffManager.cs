using System;
using System.Collections.Generic;
using Assets.common;
using Sdkbox;
using UnityEngine;

namespace SDKBOX.iap
{
	/// <summary>
	/// Asks the store for the tariffs' products when it is first used, and keeps the answer. The
	/// teacher's login waits until the store has answered (Server/Teacher.cs).
	/// </summary>
	public class TariffManager
	{
		private static readonly TariffManager m_instance = new TariffManager();

		public static TariffManager Instance
		{
			get { return m_instance; }
		}

		private readonly Dictionary<string, string> m_prices = new Dictionary<string, string>();
		private readonly object m_lock = new object();
		private volatile bool m_wasSomeResponse = false;

		/// <summary>
		/// True once the store has answered the product request, whatever it answered.
		/// </summary>
		public bool wasSomeResponse
		{
			get { return m_wasSomeResponse; }
		}

		private TariffManager()
		{
			List<string> productIds = new List<string>();
			foreach (TariffHelper.Tariff tariff in Enum.GetValues(typeof(TariffHelper.Tariff)))
			{
				productIds.Add(TariffHelper.GetProductId(tariff));
			}
			BillingStore.RequestProducts(productIds, OnProducts);
		}

		private void OnProducts(List<StoreProduct> aProducts)
		{
			lock (m_lock)
			{
				foreach (StoreProduct product in aProducts)
				{
					m_prices[product.id] = product.price;
				}
			}
			m_wasSomeResponse = true;
			Debug.Log("TariffManager: the store answered with " + aProducts.Count + " products");
		}

		/// <summary>
		/// The price the store gave for the tariff's product; empty when it gave none.
		/// </summary>
		public string GetPrice(TariffHelper.Tariff aTariff)
		{
			string price;
			lock (m_lock)
			{
				if (m_prices.TryGetValue(TariffHelper.GetProductId(aTariff), out price))
				{
					return price;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The server's trial time (GET_TRIAL_TIME): the hours left and the whole trial in hours.
		/// </summary>
		public void SetTrialTime(int aRemainingHours, int aTotalHours)
		{
			GlobalManager.trialTime = aRemainingHours;
			GlobalManager.trialTimeMax = aTotalHours;
		}
	}
}
