/*
 * Maps one row of the collectable_groups_display table through the SQLite attributes. Each row
 * keys a group and holds how that group is shown: its grouping, order, header, footer, filter
 * column and value, and sort column. All of these are plain strings except Display and GroupOrder.
 */
using SQLite;

namespace AlteTia.Core.Model.Data
{
    [Table("collectable_groups_display")]
    public class CollectableGroupsDisplay : BaseModel
    {
        #region Properties

        [Column("group_key")]
        public string GroupKey { get; set; }

        [Column("display")]
        public GroupDisplay Display { get; set; }

        [Column("group_by")]
        public string GroupBy { get; set; }

        [Column("group_order")]
        public int GroupOrder { get; set; }

        [Column("header")]
        public string Header { get; set; }

        [Column("footer")]
        public string Footer { get; set; }

        [Column("filter_by")]
        public string FilterBy { get; set; }

        [Column("filter_value")]
        public string FilterValue { get; set; }

        [Column("sort_by")]
        public string SortBy { get; set; }

        #endregion
    }
}
