/*
 * Restores one life after a configured delay whenever the hero has fewer lives than the Lives
 * upgrade allows, and shows progress on a fill image. Activate caches that image and the slot
 * count, so it must run before Update. Any change in life count, including a revive, restarts the
 * timer from zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Boosters {
    public class BoosterRegeneration : BaseBooster {
        private float RegenTime;
        Image _image;
        int LifeSlotCount; //< Количество жизней - сколько их можно восстановить.
        int _prevLifeCount;

        public BoosterRegeneration(DesignData.Booster boosterInfo) {
            this.info = boosterInfo;
        }

        /// <summary>
        /// Returns early at full lives, so the fill image keeps its last value.
        /// </summary>
        public override void Update() {
            if (GetHeroLifeCount() == LifeSlotCount) {
                return; // Нет слотов для восстановления.
            }
            if (_prevLifeCount != GetHeroLifeCount())
            {
                // Количество жизней изменилось.
                _RestartRegen();
                return;
            }

            this.RegenTime += Time.deltaTime;
            // The clamp keeps the fill ratio within 0..1. For example, with a Value of 10 seconds,
            // the fill reaches 0.5 after 5 seconds.
            this.RegenTime = Mathf.Clamp(this.RegenTime, 0.0f, this.info.Value);

            if (this.RegenTime >= this.info.Value) {
                GameFramework.PlayerController.Instance.AddLife();
				SoundManager.PlaySound ("Hitpoint_Restore");
                // Records the new life count, so the next frame does not read the added life as a
                // change and restart again.
                _RestartRegen();
            }

            _image.fillAmount = this.RegenTime / info.Value;
        }

        public override void Activate() {
            _image = BoostHelpers.Instance.transform.FindChild("Group/regenHelper/regenHelperProgress").GetComponent<Image>();
            LifeSlotCount = (int)GameFramework.UpgradeManager.Instance.GetUpgrade(GameFramework.Upgrade.UpgradeType.Lives).GetCurrentValue();
            _RestartRegen();
        }

        public override void OnRevive() {
            this._RestartRegen();
        }

        void _RestartRegen(){
            _prevLifeCount = GetHeroLifeCount();
            RegenTime = 0f;
        }

        public override bool IsActual() {
            // Offered only when the Lives upgrade allows more than one life.
            return GameFramework.UpgradeManager.Instance.GetUpgrade(GameFramework.Upgrade.UpgradeType.Lives).GetCurrentValue() > 1.0;
        }

        public int GetHeroLifeCount() {
            return GameFramework.PlayerController.Instance.Life;
        }
    }
}
