/*
 * Maps a row of the maps table describing one map level with its start position, level-down and
 * level-up keys and an optional JSON extension. The extension can name a target map and position
 * guarded by a condition tree. Conditions are checked against app settings. An entry condition
 * checks a done flag in the saved progress for the active mode. A multiple condition combines its
 * children with And or Or, or passes a single child through when no operation is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Settings;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    [Table("maps")]
    public class Map : BaseModel
    {
        #region Properties

        [Column("type")]
        public string Type { get; set; }

        [Column("key")]
        public string Key { get; set; }

        [Column("file")]
        public string File { get; set; }
        #endregion

        [Column("level")]
        public int Level { get; set; }

        [Column("mode")]
        public string Mode { get; set; }

        [Column("tag")]
        public string Tag { get; set; }

        [Column("start_longitude")]
        public double StartLongitude { get; set; }

        [Column("start_latitude")]
        public double StartLatitude { get; set; }

        [Column("start_resolution")]
        public double StartResolution { get; set; }

        [Column("level_down")]
        public string LevelDown { get; set; }

        [Column("level_up")]
        public string LevelUp { get; set; }

        [Column("extension")]
        public string ExtensionJson { get; set; }

        /// <summary>
        /// Parses ExtensionJson with MapExtensionJsonConverter on every read, returning a new
        /// object each time; a null or empty column gives null.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public MapExtension Extension
            => string.IsNullOrEmpty(ExtensionJson) ? null :
                JsonConvert.DeserializeObject<MapExtension>(ExtensionJson, new MapExtensionJsonConverter());

        /// <summary>
        /// Has no Column attribute, so sqlite-net maps it under its property name.
        /// </summary>
        public string Color { get; set; }

        public class MapExtension
        {
            public string TargetMap { get; set; }
            public MapSettings.Position TargetPosition { get; set; }
            public MultipleCondition Condition { get; set; }
        }

        public enum ConditionOperation
        {
            None,
            And,
            Or
        }

        public abstract class Condition
        {
            public abstract string Identifier { get; }
            public abstract bool IsValid(IAppSettings settings);
        }

        public class MapEntryCondition : Condition
        {
            #region Properties

            public override string Identifier => "MapEntryCondition";
            public string EntryKey { get; set; }
            public bool ExpectedDoneValue { get; set; }

            #endregion

            /// <summary>
            /// Progress is JSON of the form mode to entry key to done flag; a missing mode or entry
            /// counts as not done.
            /// </summary>
            public override bool IsValid(IAppSettings settings)
            {
                var done = false;
                if (!string.IsNullOrEmpty(settings.Progress))
                {
                    // Progress is parsed afresh on each call, so a tree with several entry
                    // conditions parses it once per condition.
                    var progress = JsonConvert.DeserializeObject<System.Collections.Generic.IDictionary<string, System.Collections.Generic.IDictionary<string, bool>>>(settings.Progress);

                    if (progress.ContainsKey(settings.ActiveMode))
                    {
                        done = progress[settings.ActiveMode].ContainsKey(EntryKey) && progress[settings.ActiveMode][EntryKey];
                    }
                }

                // Example: a done entry with ExpectedDoneValue false gives false, and an entry
                // never recorded with ExpectedDoneValue false gives true.
                return done == ExpectedDoneValue;
            }
        }

        public class MultipleCondition : Condition
        {
            public override string Identifier => "MultipleCondition";
            public ConditionOperation Operation { get; set; }
            public Collection<Condition> Children { get; set; }

            /// <summary>
            /// Starts with an empty child list, so a new condition is usable before any children
            /// are added.
            /// </summary>
            public MultipleCondition()
            {
                Children = new Collection<Condition>();
            }

            public override bool IsValid(IAppSettings settings)
            {
                switch (Operation)
                {
                    case ConditionOperation.And:
                        // All over no children is true; Any over no children is false.
                        return Children.All(e => e.IsValid(settings));
                    case ConditionOperation.Or:
                        return Children.Any(e => e.IsValid(settings));
                    default:
                        // With no operation, exactly one child passes its result through, no
                        // children count as satisfied, and two or more always fail.
                        return Children.Count == 1 ? Children[0].IsValid(settings) : Children.Count == 0;
                }
            }
        }
    }
}
