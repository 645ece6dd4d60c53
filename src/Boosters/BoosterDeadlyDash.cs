/*
 * Scales the player's vertical dash force on activation; the per-frame and revive hooks do
 * nothing, and the booster is always offered.
 */
using UnityEngine;

namespace Boosters {
    public class BoosterDeadlyDash : BaseBooster {
        public BoosterDeadlyDash(DesignData.Booster boosterInfo) {
            this.info = boosterInfo;
        }

        public override void Update() {
        }

        public override void Activate() {
            // The change is multiplicative: a Value of 1.5 turns a dash force of 10 into 15.
            GameFramework.PlayerController.Instance.DashYForce *= this.info.Value;
        }

        public override void OnRevive() {
        }

        public override bool IsActual() {
            return true;
        }
    }
}
