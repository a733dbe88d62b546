using System;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// Speedrun category; GameID and Key name its leaderboard on the speedrun server.
    /// </summary>
    [Table("speedrun_categories")]
    public class SpeedrunCategory : ResourceBaseModel
    {
        private string _name;

        [Column("key")]
        public string Key { get; set; }

        [Column("name")]
        public string Name { get => GetResourceText(_name); set => _name = value; }

        [Column("icon")]
        public string Icon { get; set; }

        [Column("game_id")]
        public string GameID { get; set; }
    }

    /// <summary>
    /// One split of a category's run, shown in Order.
    /// </summary>
    [Table("speedrun_steps")]
    public class SpeedrunStep : ResourceBaseModel
    {
        private string _name;

        [Column("category_key")]
        public string CategoryKey { get; set; }

        [Column("step_order")]
        public int Order { get; set; }

        [Column("name")]
        public string Name { get => GetResourceText(_name); set => _name = value; }

        [Column("icon")]
        public string Icon { get; set; }
    }

    /// <summary>
    /// A leaderboard entry as the speedrun server sends it (JSON).
    /// </summary>
    public class SpeedrunEntry
    {
        public string ID { get; set; }
        public string Place { get; set; }
        public string PlayerName { get; set; }
        public string PlayerRegion { get; set; }
        public string Platform { get; set; }
        public string PlatformRegion { get; set; }
        public bool Emulated { get; set; }
        public TimeSpan? Time { get; set; }
        /// <summary>
        /// Date of the run as "yyyy-MM-dd".
        /// </summary>
        public string RunDate { get; set; }
        public string Video { get; set; }
        public string AdditionalDataValueString { get; set; }
    }
}
