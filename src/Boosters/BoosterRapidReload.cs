namespace Boosters {
    /// <summary>
    /// Multiplies the rocket delay by the row's Value, so a Value below 1 fires rockets sooner.
    /// </summary>
    public class BoosterRapidReload : BaseBooster {
        public BoosterRapidReload(DesignData.Booster boosterInfo) {
            this.info = boosterInfo;
        }

        public override void Activate() {
            GameFramework.PlayerController.Instance.CannonDelay *= this.info.Value;
        }

        public override bool IsActual() {
            return true;
        }
    }
}
