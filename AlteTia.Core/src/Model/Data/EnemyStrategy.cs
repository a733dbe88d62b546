/*
 * Maps a row of the strategies table, holding an image name and a note whose stored value is only
 * passed through GetResourceText when read.
 */
using System.Text;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    [Table("strategies")]
    public class EnemyStrategy : SearchableDefaultBaseModel
    {
        #region Fields

        private string _note;

        #endregion

        #region Properties

        [Column("image")]
        public string Image { get; set; }

        [Column("note")]
        public string Note
        {
            get => GetResourceText(_note);
            set => _note = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Search text is the name and resolved note, one per line, with the name added again at
        /// the end when repeatName is set.
        /// </summary>
        protected override string GetFilterRelevantContent(bool repeatName)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine(Name);
            builder.AppendLine(Note);

            if (repeatName)
            {
                builder.AppendLine(Name);
            }

            return builder.ToString();
        }

        #endregion
    }
}
