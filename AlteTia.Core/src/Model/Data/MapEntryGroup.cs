/*
 * Groups map entries and builds a title from the grouping key given at construction. Map, group,
 * type and mode are read from the first member, so reading them on an empty group throws. The
 * known keys look up localized resource strings. A key with the property: prefix names a MapEntry
 * property whose value becomes the title.
 */
using System.Linq;
using System.Reflection;
using MvvmCross.Base;
using AlteTia.Core.Resources;

namespace AlteTia.Core.Model.Data
{
    public class MapEntryGroup : ProgressBaseGroup<MapEntry>
    {
        #region Fields

        private readonly string _groupingKey;

        #endregion

        #region Properties

        public string Map => this.First().Map;
        public string MapGroup => this.First().MapGroup;
        public string Type => this.First().Type;
        public string Mode => this.First().Mode;

        public string Title
        {
            get
            {
                // Matching ignores case, so Type and type both select the type title, but the
                // property: prefix below is matched case-sensitively.
                switch (_groupingKey.ToLower())
                {
                    case "type":
                        return AppResources.ResourceManager.GetString("MapEntry_" + Type + "_Type");
                    case "mode":
                        return AppResources.ResourceManager.GetString($"DB_MODES_{Mode.ToUpper()}_NAME");
                    case "map":
                        return AppResources.ResourceManager.GetString($"MapName_{Map}");
                    case "map_group":
                        return AppResources.ResourceManager.GetString($"MapName_{MapGroup}");
                    case "region":
                        return this.First().ExtraData;
                    default:
                        if (string.IsNullOrEmpty(_groupingKey) || !_groupingKey.StartsWith("property:"))
                            break;

                        // Example: property:X reads property X of the first entry; an unknown
                        // property name gives null, and an unrecognised key without the prefix
                        // falls through to the MISSING text.
                        PropertyInfo property = typeof(MapEntry).GetProperty(_groupingKey.Replace("property:", string.Empty));

                        if (property is null)
                            return null;

                        object value = property.GetValue(this.First());

                        return value?.ToString();
                }

                return "MISSING: MapEntryGroup Title";
            }
        }

        #endregion

        #region Constructors

        public MapEntryGroup(string groupingKey)
        {
            _groupingKey = groupingKey;
        }

        #endregion
    }
}
