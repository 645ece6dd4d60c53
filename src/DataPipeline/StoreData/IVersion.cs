namespace DataPipeline.StoreData
{
    /// <summary>
    /// A saved table's layout version. A table saved under another version is not read back; it
    /// starts new.
    /// </summary>
    public interface IVersion
    {
        int GetVersion();
    }
}
