/*
 * Drives the in-app shop screen: on activation it fills each card's description from localized
 * text and the in-app data, hides the coins multiplier card once it is owned, and loads store
 * prices in a coroutine. Purchase buttons pass product ids to InAppManager and count presses in
 * PlayerPrefs; the multiplier and restore actions also start coroutines that poll InAppManager
 * until the operation ends and then re-hide owned cards. On tvOS, Update watches the EventSystem
 * selection and toggles an isSelected animator flag on the card whose buy button is selected.
 * Cards are found by child name under Panel, so those names must stay in step with the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using I2.Loc;
using DesignData;
using TMPro;
using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace GameFramework
{
    public class MarketManager : Menu
    {
        public static MarketManager Instance;

        public GameObject DefaultSelection;
        public GameObject DefaultSelection2;

        GameObject _knownSystemSelection;
        /// <summary>
        /// The Panel child holding the cards item1 to item4, resolved in Awake.
        /// </summary>
        Transform _cardsRoot;
        /// <summary>
        /// Blocks closing while set; both waiting coroutines clear it when they finish.
        /// </summary>
        bool _blocked;

        public void Awake()
        {
            Instance = this;

            _cardsRoot = transform.Find("Panel");
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            LoadMarket();
            // Once the multiplier is owned its buy button is hidden, so a different default
            // selection is used.
            if(!InAppManager.Instance.IsCoinsMultiplifierPurchased())
            {
                MenuManager.Instance.ChangeSelection(DefaultSelection);
            }
            else
            {
                MenuManager.Instance.ChangeSelection(DefaultSelection2);
            }

            // Analytics source for the open event; screens not listed in the switch report
            // "unknown".
            string source = "unknown";

            MenuManager.Screens previousScreen = MenuManager.Instance.GetPreviousScreen();
            switch(previousScreen)
            {
                case MenuManager.Screens.Upgrades:
                    source = "upgrades";
                    break;

                case MenuManager.Screens.Main:
                    source = "main_menu";
                    break;

                case MenuManager.Screens.Boosters:
                case MenuManager.Screens.BoosterPopup:
                    source = "boosters";
                    break;

                case MenuManager.Screens.Revive:
                    source = "revive";
                    break;

                case MenuManager.Screens.Scores:
                    source = "scores";
                    break;
            }

            AnalyticsManager.Instance.LogEventWithParameters("menu_shop_open", new Dictionary<string, string>
            {
                {"source", source}
            });
        }

        protected override bool OnBackPressed()
        {
            // Returns true even when blocked, so the back press is consumed either way.
            if(_blocked)
                return true;

            SoundManager.PlaySoundUI("Window_Close");
            MenuManager.Instance.GoToPrevScreen();
            return true;
        }
        
        public void ClosePressed()
        {
            if(_blocked)
                return;

            SoundManager.PlaySoundUI("Window_Close");
            MenuManager.Instance.GoToPrevScreen();
        }

        public void PurchasePack1()
        {
            SoundManager.PlaySoundUI("Button_Press");
            InAppManager.Instance.Purchase("com.elnodor.dashmasters.pack1");

            // Counts button presses, not completed purchases; PlayerPrefs.GetInt gives 0 for a
            // missing key, so the first press stores 1.
            PlayerPrefs.SetInt("purchase_counter", PlayerPrefs.GetInt("purchase_counter") + 1);
        }

        public void PurchasePack2()
        {
            SoundManager.PlaySoundUI("Button_Press");
            InAppManager.Instance.Purchase("com.elnodor.dashmasters.pack2");

            PlayerPrefs.SetInt("purchase_counter", PlayerPrefs.GetInt("purchase_counter") + 1);
        }

        public void PurchasePack3()
        {
            SoundManager.PlaySoundUI("Button_Press");
            InAppManager.Instance.Purchase("com.elnodor.dashmasters.pack3");

            PlayerPrefs.SetInt("purchase_counter", PlayerPrefs.GetInt("purchase_counter") + 1);
        }

        public void PurchasePack4()
        {
            SoundManager.PlaySoundUI("Button_Press");
            InAppManager.Instance.Purchase("com.elnodor.dashmasters.pack4");

            PlayerPrefs.SetInt("purchase_counter", PlayerPrefs.GetInt("purchase_counter") + 1);
        }

        public void Purchase2XCoins()
        {
            SoundManager.PlaySoundUI("Button_Press");
            InAppManager.Instance.Purchase("com.elnodor.dashmasters.2x_coins");

            PlayerPrefs.SetInt("purchase_counter", PlayerPrefs.GetInt("purchase_counter") + 1);

            // Only this purchase waits for completion, because only the multiplier card is hidden
            // once bought.
            StartCoroutine("WaitPurchase");
        }

        void Update()
        {
            if(CoreSettings.tvOS)
            {
                // Cards are refreshed only when the selection changes, not every frame.
                if(_knownSystemSelection != EventSystem.current.currentSelectedGameObject)
                {
                    _knownSystemSelection = EventSystem.current.currentSelectedGameObject;
                    UpdateCardsSelection();
                }
            }
        }

        void UpdateCardsSelection()
        {
            UpdateCardSelection("item1");
            UpdateCardSelection("item2");
            UpdateCardSelection("item3");
            UpdateCardSelection("item4");
        }

        void UpdateCardSelection(string cardName)
        {
            Transform card = _cardsRoot.Find(cardName);
            Transform btnBuy = card.FindChild("btnBuy");

            // A card is marked selected when its own btnBuy is the current selection.
            card.GetComponent<Animator>().SetBool("isSelected", btnBuy.gameObject == _knownSystemSelection);
        }

        public void PurchaseRestore()
        {
            SoundManager.PlaySoundUI("Button_Press");
            // Stopping first keeps a single restore-waiting loop when the button is pressed
            // repeatedly.
            StopCoroutine("RestorePurchases");
            StartCoroutine("RestorePurchases");
        }

        public void PurchaseBattery()
        {
            SoundManager.PlaySoundUI("Button_Press");
            InAppManager.Instance.Purchase("com.elnodor.dashmasters.batteries");

            PlayerPrefs.SetInt("purchase_counter", PlayerPrefs.GetInt("purchase_counter") + 1);
        }

        public void LoadMarket()
        {
            FillDescriptions();
            HidePurchasedCards();

            // Restarted so repeated activations do not leave several price loaders running.
            StopCoroutine("FillPrices");
            StartCoroutine("FillPrices");
        }

        void FillDescriptions()
        {
            // Card mapping: item1 is the coins multiplier, item2 to item4 are packs 1 to 3.
            FillDescription("com.elnodor.dashmasters.2x_coins", "item1", "shop_coinsX2_description");
            FillDescription("com.elnodor.dashmasters.pack1", "item2", "inapp_pack_1");
            FillDescription("com.elnodor.dashmasters.pack2", "item3", "inapp_pack_2");
            FillDescription("com.elnodor.dashmasters.pack3", "item4", "inapp_pack_3");
        }

        void FillDescription(string purchaseId, string cardName, string descriptionId)
        {
            InAppPurchase purchase = InAppManager.Instance.GetInAppById(purchaseId);

            TextMeshProUGUI packDisclaimer = _cardsRoot.FindChild(cardName + "/packDisclaimer").GetComponent<TextMeshProUGUI>();

            string description = ScriptLocalization.Get(descriptionId);

            // With no in-app entry for the id, the localized text is shown with its placeholders
            // unreplaced.
            if(purchase != null)
            {
                // Placeholders become TextMeshPro sprite tags followed by the amount, e.g. 500
                // coins gives "<sprite=1>500".
                string coinsFormat = string.Format("<sprite=1>{0}", purchase.Coins);
                string batteriesFormat = string.Format("<sprite=0>{0}", purchase.Batteries);

                description = description.Replace("%COINS%", coinsFormat);
                description = description.Replace("%BATTERIES%", batteriesFormat);
            }

            packDisclaimer.text = description;
        }

        IEnumerator FillPrices()
        {
            // Requests product data only if none is cached, then waits each frame until the
            // request ends.
            if(!InAppManager.Instance.HasProductInfo())
            {
                InAppManager.Instance.RequestProductsData();

                while(InAppManager.Instance.IsProductInfoRequestInProgress())
                {
                    yield return null;
                }
            }

            // If the request failed and there is still no data, the price labels are left
            // unchanged.
            if(InAppManager.Instance.HasProductInfo())
            {
                List<InAppManager.IAPProductInfo> products = InAppManager.Instance.GetProductsInfo();
                // Products with ids not matched below are ignored.
                foreach(InAppManager.IAPProductInfo product in products)
                {
                    if(product.productId == "com.elnodor.dashmasters.pack1")
                    {
                        FillCardWithProductInfo("item2", product);
                    }
                    else if(product.productId == "com.elnodor.dashmasters.pack2")
                    {
                        FillCardWithProductInfo("item3", product);
                    }
                    else if(product.productId == "com.elnodor.dashmasters.pack3")
                    {
                        FillCardWithProductInfo("item4", product);
                    }
                    else if(product.productId == "com.elnodor.dashmasters.2x_coins")
                    {
                        FillCardWithProductInfo("item1", product);
                    }
                }
            }

            yield return null;
        }

        void FillCardWithProductInfo(string cardName, InAppManager.IAPProductInfo productInfo)
        {
            Transform card = _cardsRoot.Find(cardName);
            // Writes the store price string into the buy button's label.
            card.Find("btnBuy/Text").GetComponent<TextMeshProUGUI>().text = productInfo.price;
        }

        IEnumerator RestorePurchases()
        {
            InAppManager.Instance.RestorePurchases();

            while(InAppManager.Instance.IsRestoreInProgress())
            {
                yield return null;
            }

            HidePurchasedCards();
            _blocked = false;
        }

        /// <summary>
        /// Polls every frame until the purchase ends, then hides the multiplier card if it is now
        /// owned.
        /// </summary>
        IEnumerator WaitPurchase()
        {
            while(InAppManager.Instance.IsPurchaseInProgress())
            {
                yield return null;
            }

            HidePurchasedCards();
            _blocked = false;
        }

        void HidePurchasedCards()
        {
            // Only the multiplier card is ever hidden; the packs stay buyable.
            if(InAppManager.Instance.IsCoinsMultiplifierPurchased())
            {
                Transform card = _cardsRoot.Find("item1");
                UnityEngine.UI.Button button = card.Find("btnBuy").GetComponent<UnityEngine.UI.Button>();
                button.interactable = false;
                button.gameObject.SetActive(false);

                Transform soldOut = card.Find("soldOut");
                // The soldOut child is optional on the card.
                if(soldOut != null) soldOut.gameObject.SetActive(true);

                // Moves the selection off the button just deactivated so controller navigation
                // keeps a live target.
                if(EventSystem.current.currentSelectedGameObject == button.gameObject)
                {
                    MenuManager.Instance.ChangeSelection(DefaultSelection2);
                }
            }
        }

    }
}
