/*
 * Static flags shared game-wide; GamePause starts true, the others false.
 */
namespace GameFramework
{
    public struct CoreSettings
    {
        public static bool GamePause = true;
        public static bool CameraPause;

        public static bool tvOS;
    }
}
