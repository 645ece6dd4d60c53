/*
 * Lazily creates one shared store data pool named "Default", with tables for GameState and
 * SessionStats registered.
 */
using DataPipeline.StoreData;
using StoreData;

public class StoreDataSingleton
{
    private static StoreDataSingleton Instance = null;
    public BaseStoreDataPool StoreDataPool;

    private StoreDataSingleton()
    {
        RegisterAndLoad();
    }

    /// <summary>
    /// The constructor is private, so the first GetInstance call builds the pool and every later
    /// call returns that same instance.
    /// </summary>
    public static StoreDataSingleton GetInstance()
    {
        if (Instance == null)
        {
            Instance = new StoreDataSingleton();
        }

        return Instance;
    }

    private void RegisterAndLoad()
    {
        StoreDataPool = new StoreDataPool("Default");
        StoreDataPool.RegisterData(new StoreDataTable<GameState>());
        StoreDataPool.RegisterData(new StoreDataTable<SessionStats>());
    }
}
