// Stand-in for the play-services plug-in: the request goes to the log. No play services here.
using UnityEngine;

namespace Prime31
{
    public static class PlayGameServices
    {
        public static void showSnapshotList(int maxSavedGamesToShow, string title, bool allowAddButton, bool allowDelete)
        {
            Debug.Log("[play services] snapshot list: " + title + " (no saved games on this machine)");
        }
    }
}
