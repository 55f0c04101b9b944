/*
 * Tariff panel. Each product button listed by PurchaseHandler opens a description of its tariff
 * with the cost retrieved for it. The subscribe button buys the product that was last described
 * and hides the description.
 */
using SDKBOX.iap;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Teacher.scripts
{

    public class PnlTariffs : MonoBehaviour
    {
        [SerializeField]
        private GameObject _pnlDescription;
        [SerializeField]
        private Text _txtDescription;
        [SerializeField]
        private Button _btnSubscribe;

        private string _currItem;
        
        private void Awake()
        {
            foreach (var prod in PurchaseHandler.Instance.ProductButtons)
            {
                var btn = prod.btn.GetComponent<Button>();
                // Copying into a loop-local variable gives each listener its own tariff to
                // capture.
                var tariff = prod.tariff;

                btn.onClick.AddListener(() =>
                {
                    ShowDescription(tariff);
                });
            }

            _btnSubscribe.onClick.AddListener(DoSubscribe);
        }

        private void ShowDescription(TariffHelper.Tariff tariff)
        {
            _currItem = tariff.ToString().ToLower(); //product Id in .sdkbox file
            // The cost string comes from PurchaseHandler and is placed into the description text.
            string cost = PurchaseHandler.Instance.GetRetrivedCost(tariff);
            _txtDescription.text = TariffDescription.Get(tariff, cost);
            _pnlDescription.SetActive(true);
        }

        private void DoSubscribe()
        {
            // Buys the item set by the most recent ShowDescription.
            PurchaseHandler.Instance.Purchase(_currItem);
            _pnlDescription.SetActive(false);
        }
    }
}
