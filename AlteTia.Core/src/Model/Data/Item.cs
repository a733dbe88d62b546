/*
 * Maps a row of the items table; through IEquipmentItem an item can serve as an equipment
 * upgrade's Item. The description is passed through GetResourceText when set, so the stored field
 * already holds the resolved text.
 */
using System.Text;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    [Table("items")]
    public class Item : SearchableDefaultBaseModel, IEquipmentItem
    {
        #region Fields

        private string _description;

        #endregion

        #region Properties

        [Column("image")]
        public string Image { get; set; }

        [Column("description")]
        public string Description
        {
            get => _description;
            set => _description = GetResourceText(value);
        }

        [Column("value")]
        public int Value { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Search text is the name, description and value, one per line, with the name repeated
        /// when repeatName is set.
        /// </summary>
        protected override string GetFilterRelevantContent(bool repeatName)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine(Name);
            builder.AppendLine(Description);
            builder.AppendLine(Value.ToString());

            if (repeatName)
            {
                builder.AppendLine(Name);
            }

            return builder.ToString();
        }

        #endregion
    }
}
