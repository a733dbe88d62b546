using SQLite;

namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// One line of the statistics: the map entry types it counts, as comma separated AssignedTypes.
    /// Name is a resource key.
    /// </summary>
    [Table("statistic_mapping")]
    public class StatisticMapping : BaseModel
    {
        [Column("icon")]
        public string Icon { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("sort_order")]
        public int SortOrder { get; set; }

        [Column("assigned_types")]
        public string AssignedTypes { get; set; }

        [Ignore]
        public string[] AssignedTypesArray => (AssignedTypes ?? string.Empty).Split(',');
    }
}
