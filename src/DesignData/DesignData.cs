/*
 * Declares plain row classes for the design tables and a lazily created singleton that registers
 * one RoData table per row class in a DDPool. Other code reads rows through
 * DesignDataSingleton.GetInstance().DDPool.GetData<T>(), and the roulette reads its rows by slot
 * index.
 */
namespace DesignData
{
    public class Booster
    {
        public string BoosterName;
        public float Value;
        public int StartCost;
        public string TID;
    }

    public class DailyBonus
    {
        public int GiftID;
        public int CoinPrize;
        public int BatteryPrize;
    }

    public class InAppPurchase
    {
        public string PurchaseID;
        public int Coins;
        public int Batteries;
    }

    public class Levelup
    {
        public int Level;
        public int Experience;
    }

    public class Mission
    {
        public string ID;
        public int ExpReward;
        public int CoinsReward;
        public int BatteryReward;
        public int Required;
        public bool IsAdditive;
        public bool IsProgressAsString;
        public string Icon;
        public string GameCenterID;
        public string GooglePlayID;
    }

    /// <summary>
    /// Roulette.cs fetches these by slot index 0 to 6 and treats a row with both prizes above zero
    /// as a jackpot.
    /// </summary>
    public class Roulette
    {
        public int SlotIndex;
        public int CoinPrize;
        public int BatteryPrize;
    }

    public class SkinSettings
    {
        public int Skin;
        public int Variation;
        public int Price;
        public bool Available;
        public string Name;
    }

    public class Upgrade
    {
        public string UpgradeType;
        public int LevelOfUpgrade;
        public int RequiredHeroLevel;
        public int Cost;
        public float Value;
    }
}

/// <summary>
/// Created on the first GetInstance call, which registers all eight row classes; LoadDefault is
/// private and runs only from the constructor, so nothing here reloads the pool afterwards.
/// </summary>
public class DesignDataSingleton
{
    public DataPipeline.DesignData.DDPool DDPool;

    private DesignDataSingleton()
    { LoadDefault(); }

    private static DesignDataSingleton Instance = null;

    public static DesignDataSingleton GetInstance()
    {
        if (Instance == null)
        { Instance = new DesignDataSingleton(); }
        return Instance;
    }

    /// <summary>
    /// Registers one RoData per row class, so a new row class in the namespace needs its own line
    /// here to get a table in this pool.
    /// </summary>
    private void LoadDefault()
    {
        DDPool = new DataPipeline.DesignData.DDPool();

        DDPool.RegisterData<DesignData.Levelup>(new DataPipeline.DesignData.RoData<DesignData.Levelup>());
        DDPool.RegisterData<DesignData.Mission>(new DataPipeline.DesignData.RoData<DesignData.Mission>());
        DDPool.RegisterData<DesignData.Upgrade>(new DataPipeline.DesignData.RoData<DesignData.Upgrade>());
        DDPool.RegisterData<DesignData.Booster>(new DataPipeline.DesignData.RoData<DesignData.Booster>());
        DDPool.RegisterData<DesignData.SkinSettings>(new DataPipeline.DesignData.RoData<DesignData.SkinSettings>());
        DDPool.RegisterData<DesignData.Roulette>(new DataPipeline.DesignData.RoData<DesignData.Roulette>());
        DDPool.RegisterData<DesignData.DailyBonus>(new DataPipeline.DesignData.RoData<DesignData.DailyBonus>());
        DDPool.RegisterData<DesignData.InAppPurchase>(new DataPipeline.DesignData.RoData<DesignData.InAppPurchase>());
    }
}
