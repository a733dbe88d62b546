/*
 * Delegate signatures for the view models' events: scroll requests to a map entry, enemy or
 * speedrun step, layer updates by type name, map navigation to coordinates with an optional
 * resolution, and purchase responses.
 */
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Messages;

namespace AlteTia.Core.ViewModels
{
    public delegate void ScrollToMapEntryHandler(object sender, MapEntry entry);

    public delegate void ScrollToEnemyHandler(object sender, Enemy enemy);

    public delegate void ScrollToStepHandler(object sender, SpeedrunStepWrapperViewModel step);

    public delegate void UpdateLayerForType(object sender, string type);

    public delegate void NavigateToMapPosition(object sender, double longitude, double latitude, double? resolution);

    public delegate void InAppPurchaseResponseEventHandler(object sender, InAppPurchaseResponse response);
}
