namespace Boosters {
    /// <summary>
    /// One booster: its design row in info, what it does when bought in Activate, each frame of the
    /// run in Update and after a revive in OnRevive. IsActual says whether it is offered.
    /// </summary>
    public abstract class BaseBooster {
        public DesignData.Booster info;

        public virtual void Update() {
        }

        public virtual void Activate() {
        }

        public virtual void OnRevive() {
        }

        public abstract bool IsActual();
    }
}
