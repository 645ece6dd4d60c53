// Stand-in for the share plug-in: it holds what the game would share. No share sheet here.
using System.Collections.Generic;

public static class ShareScript
{
    public static int ToShare;
    public static Dictionary<string, string> ToShareEvent;
}
