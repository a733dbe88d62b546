/*
 * Maps SQLite tables to classes: BaseModel gives every subclass an auto-incremented integer
 * primary key in column "id" that is kept out of JSON, and CollectableGroups maps the
 * "collectable_groups" columns.
 */
using Newtonsoft.Json;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    public abstract class BaseModel
    {
        [JsonIgnore, PrimaryKey, AutoIncrement, Column("id")]
        public int ID { get; set; }
    }

    [Table("collectable_groups")]
    public class CollectableGroups : BaseModel
    {
        [Column("group_key")]
        public string GroupKey { get; set; }
        [Column("type")]
        public string Type { get; set; }
        [Column("type_order")]
        public int TypeOrder { get; set; }
        [Column("combine_keys")]
        public bool CombineKeys { get; set; }
    }
}
