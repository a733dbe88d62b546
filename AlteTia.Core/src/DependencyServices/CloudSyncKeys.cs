/*
 * Defines three sync key names and the key sets built from them. Each set property returns a new
 * array on every read, so a caller can change its copy without affecting others.
 */
namespace AlteTia.Core.DependencyServices
{
    public static class CloudSyncKeys
    {
        public const string UserMarkers = "UserMarkers";
        public const string Progress = "Progress";
        public const string EquipmentProgress = "EquipmentProgress";

        public static string[] AllProgressKeys => new string[] { Progress, EquipmentProgress };

        public static string[] ModeFilteredKeys => new string[] { Progress, EquipmentProgress };

        public static string[] AllSyncKeys => new string[] { UserMarkers, Progress, EquipmentProgress };
    }
}
