using System;
using System.Collections.Generic;
using Sdkbox;
using UnityEngine;

namespace SDKBOX.iap
{
	/// <summary>
	/// The tariff panel's link to the store. Its product buttons are scene objects set in the
	/// editor, one per tariff; it must be in the scene before the PnlTariffs that reads them.
	/// </summary>
	public class PurchaseHandler : MonoBehaviour
	{
		[Serializable]
		public class ProductButton
		{
			public GameObject btn;
			public TariffHelper.Tariff tariff;
		}

		public static PurchaseHandler Instance { get; private set; }

		public List<ProductButton> ProductButtons = new List<ProductButton>();

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// The price the store answered for the tariff; empty when it gave none.
		/// </summary>
		public string GetRetrivedCost(TariffHelper.Tariff aTariff)
		{
			return TariffManager.Instance.GetPrice(aTariff);
		}

		public void Purchase(string aProductId)
		{
			BillingStore.Purchase(aProductId, OnPurchaseAnswer);
		}

		private void OnPurchaseAnswer(string aProductId, bool aPaid)
		{
			Debug.Log("PurchaseHandler: " + aProductId + (aPaid ? " bought" : " not bought (cancelled or not paid)"));
		}
	}
}
