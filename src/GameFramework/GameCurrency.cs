/*
 * In-game HUD for the current run. Start finds the CoinsText and DistText children and shows
 * zeros. Update then polls SessionStatsManager each frame and rewrites a label only when its
 * number changed. The pause button plays a sound and pauses through GameManager.
 */
using TMPro;
using UnityEngine;

namespace GameFramework
{
    public class GameCurrency : MonoBehaviour
    {
        private TextMeshProUGUI _coins;
        private TextMeshProUGUI _dist;

        private int _currentCoins;
        private int _currentDist;

        private void Start()
        {
            _coins = transform.FindChild("CoinsText").GetComponent<TextMeshProUGUI>();
            _dist = transform.FindChild("DistText").GetComponent<TextMeshProUGUI>();

            _currentCoins = 0;
            _currentDist = 0;

            _coins.text = _currentCoins.ToString();
            _dist.text = _currentDist.ToString();
        }

        public void ClickOnPause()
        {
            SoundManager.PlaySound("Button_Press");
            GameManager.Instance.PauseGame();
        }

        // Update is called once per frame
        private void Update()
        {
            // The distance shown is SessionStats.Blocks, which Playground.ProcessBlocks writes
            // from the player's height.
            int nextCoins = SessionStatsManager.Instance.SessionStats.Coins;

            if (_currentCoins != nextCoins)
            {
                _currentCoins = nextCoins;
                _coins.text = _currentCoins.ToString();
            }

            int nextDist = SessionStatsManager.Instance.SessionStats.Blocks;

            if (_currentDist != nextDist)
            {
                _currentDist = nextDist;
                _dist.text = _currentDist.ToString();
            }
        }
    }
}
