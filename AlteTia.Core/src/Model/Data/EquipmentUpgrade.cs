/*
 * Maps one row of equipment_upgrade, linking Key to an item key and amount. Item is not a column,
 * so it stays null after loading until it is assigned.
 */
using SQLite;

namespace AlteTia.Core.Model.Data
{
    [Table("equipment_upgrade")]
    public class EquipmentUpgrade : BaseModel
    {
        #region Properties

        [Column("key")]
        public string Key { get; set; }

        [Column("item_key")]
        public string ItemKey { get; set; }

        [Column("amount")]
        public int Amount { get; set; }

        [Ignore]
        public IEquipmentItem Item { get; set; }

        #endregion
    }
}
