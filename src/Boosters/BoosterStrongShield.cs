namespace Boosters {
    /// <summary>
    /// Makes every timed shield of the run last the row's Value times as long.
    /// </summary>
    public class BoosterStrongShield : BaseBooster {
        public BoosterStrongShield(DesignData.Booster boosterInfo) {
            this.info = boosterInfo;
        }

        public override void Activate() {
            GameFramework.PlayerController.Instance.shield.SetDurationMultiplier(this.info.Value);
        }

        public override bool IsActual() {
            return true;
        }
    }
}
