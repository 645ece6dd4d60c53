/*
 * Keeps the coin and battery labels in sync with the stored GameState. Awake registers the
 * singleton and finds the CoinsText and BatteryText children. Start turns on IsAuto and shows the
 * stored values. After that, while IsAuto is true, Update reads the store every frame and rewrites
 * a label only when its value changed. SetCoins and SetBatteries show explicit amounts, which last
 * only while IsAuto is false or until the stored value differs from them.
 */
using TMPro;
using UnityEngine;

namespace GameFramework
{
    public class Currency : MonoBehaviour
    {
        public static Currency Instance;

        [HideInInspector]
        public bool IsAuto = false;

        private TextMeshProUGUI _coins;
        private TextMeshProUGUI _battery;

        private int _currentCoins;
        private int _currentBattery;

        public void Awake()
        {
            Instance = this;

            // Both children must exist and carry a TextMeshProUGUI, or Awake throws.
            _coins = transform.FindChild("CoinsText").GetComponent<TextMeshProUGUI>();
            _battery = transform.FindChild("BatteryText").GetComponent<TextMeshProUGUI>();
        }

        private void Start()
        {
            // IsAuto is set here in Start, so a false value assigned before Start runs is
            // overwritten.
            IsAuto = true;

            _currentCoins = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Coins;
            _currentBattery = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Battery;

            _coins.text = _currentCoins.ToString();
            _battery.text = _currentBattery.ToString();
        }

        private void Update()
        {
            if (IsAuto)
            {
                GetValuesFromProfile();
            }
        }

        /// <summary>
        /// The cached value is updated too, so Update compares the store against this amount; with
        /// IsAuto true, the store's value comes back on the next frame whenever the two differ.
        /// </summary>
        public void SetCoins(int amount)
        {
            _currentCoins = amount;
            _coins.text = _currentCoins.ToString();
        }

        public void SetBatteries(int amount)
        {
            _currentBattery = amount;
            _battery.text = _currentBattery.ToString();
        }

        private void GetValuesFromProfile()
        {
            int nextCoins = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Coins;
            int nextBattery = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>().Battery;

            // Comparing against the cached ints means a label is rewritten only on a change, not
            // every frame.
            if (_currentCoins != nextCoins)
            {
                _currentCoins = nextCoins;
                _coins.text = _currentCoins.ToString();
            }

            if (_currentBattery != nextBattery)
            {
                _currentBattery = nextBattery;
                _battery.text = _currentBattery.ToString();
            }
        }

        public void ClickedOnShop()
        {
            SoundManager.PlaySound("Button_Press");
            MenuManager.Instance.GoToShop();
        }
    }
}
