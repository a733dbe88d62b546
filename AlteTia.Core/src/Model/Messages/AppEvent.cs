/*
 * Defines the message types sent through the MvvmCross messenger. Each one passes its sender to
 * the MvxMessage base constructor and carries read-only values that are fixed when it is built.
 * AppSettings creates AppEvent instances and publishes them when synced data changes. Subscribers
 * can read the values but cannot change them.
 */
using MvvmCross.Plugin.Messenger;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.Model.Messages
{
    /// <summary>
    /// AppSettings publishes UserMarkersChanged and ProgressChanged, and in both cases
    /// RelevantProperty holds the name of the changed property.
    /// </summary>
    public class AppEvent : MvxMessage
    {
        /// <summary>
        /// ProgressChanged covers both Progress and EquipmentProgress. AppSettings sets
        /// RelevantProperty to the name of the property that changed.
        /// </summary>
        public enum OccuredEvent { UnlocksChanged = 0, RemoveAds, ProgressChanged, UserMarkersChanged, PushDataChanged, DownloadedMapsChanged, MigrationCompleted, DataReset }
        public OccuredEvent Event { get; }
        /// <summary>
        /// Null when the sender names no property.
        /// </summary>
        public string RelevantProperty { get; }

        public AppEvent(object sender, OccuredEvent e, string relevantProperty = null) : base(sender)
        {
            Event = e;
            RelevantProperty = relevantProperty;
        }
    }

    public class AppStatus : MvxMessage
    {
        /// <summary>
        /// Start is 0 and the other members count up in declaration order, so reordering them
        /// changes their numeric values.
        /// </summary>
        public enum StatusChange { Start = 0, Sleep, Resume }
        public StatusChange Status { get; }
        public AppStatus(object sender, StatusChange status) : base(sender)
        {
            Status = status;
        }
    }

    public class DungeonMapShown : MvxMessage
    {
        public Map Map { get; }

        /// <summary>
        /// The constructor does not check for null, so Map may be null.
        /// </summary>
        public DungeonMapShown(object sender, Map map) : base(sender)
        {
            Map = map;
        }
    }

    public class ErrorMessage : MvxMessage
    {
        public string Message { get; }
        public System.Exception Exception { get; }

        /// <summary>
        /// Exception is optional and stays null when only a message is reported.
        /// </summary>
        public ErrorMessage(object sender, string message, System.Exception exception = null) : base(sender)
        {
            Exception = exception;
            Message = message;
        }
    }

    public class InAppPurchaseResponse : MvxMessage
    {
        public bool Success { get; }
        public string Message { get; }

        /// <summary>
        /// Success and Message are set independently, and nothing requires a message on failure.
        /// </summary>
        public InAppPurchaseResponse(object sender, bool success, string message) : base(sender)
        {
            Success = success;
            Message = message;
        }
    }

    public class MapEntryPopupShown : MvxMessage
    {
        public MapEntry Entry { get; }

        public MapEntryPopupShown(object sender, MapEntry entry) : base(sender)
        {
            Entry = entry;
        }
    }
}
