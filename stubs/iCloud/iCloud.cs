// Stand-in for the cloud save service: PutIn copies the saved progress to a "cloud" folder beside
// the save folder, Load copies it back. No cloud service is reached.
using System.IO;
using UnityEngine;

public class iCloud
{
    static iCloud _instance;

    public static iCloud Instance
    {
        get { return _instance ?? (_instance = new iCloud()); }
    }

    public static string CloudFolder
    {
        get { return Path.Combine(Path.GetDirectoryName(PlayerPrefs.SaveFolder.TrimEnd(Path.DirectorySeparatorChar)), "cloud"); }
    }

    public static string CloudFile { get { return Path.Combine(CloudFolder, Path.GetFileName(PlayerPrefs.FilePath)); } }

    public void PutIn()
    {
        PlayerPrefs.Save();
        Directory.CreateDirectory(CloudFolder);
        File.Copy(PlayerPrefs.FilePath, CloudFile, true);
        Debug.Log("[cloud] progress copied to the cloud folder");
    }

    public void Load()
    {
        if (!File.Exists(CloudFile))
        {
            Debug.Log("[cloud] nothing saved in the cloud folder");
            return;
        }
        Directory.CreateDirectory(PlayerPrefs.SaveFolder);
        File.Copy(CloudFile, PlayerPrefs.FilePath, true);
        PlayerPrefs.Reload();
        Debug.Log("[cloud] progress copied back from the cloud folder");
    }
}
