/*
 * Shows one wheel slot's coin and battery prizes as text.
 */
using UnityEngine;

namespace Roulette
{
    public class Slot : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI coinsText;
        public TMPro.TextMeshProUGUI batteriesText;

        /// <summary>
        /// Runs when the component is added or reset in the editor and finds both labels by child
        /// name.
        /// </summary>
        private void Reset()
        {
            coinsText = transform.FindChild("coinsText").GetComponent<TMPro.TextMeshProUGUI>();
            batteriesText = transform.FindChild("batteryText").GetComponent<TMPro.TextMeshProUGUI>();
        }

        /// <summary>
        /// Fills both labels from one design row.
        /// </summary>
        public void Set(DesignData.Roulette slotInfo)
        {
            coinsText.text = slotInfo.CoinPrize.ToString();
            batteriesText.text = slotInfo.BatteryPrize.ToString();
        }
    }
}
