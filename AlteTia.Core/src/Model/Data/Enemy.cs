/*
 * Maps a row of the enemies table and builds the text that searching matches against. The
 * category, description, locations and drops columns are stored raw in private fields and are only
 * passed through GetResourceText when read. The Has* checks therefore test the stored values, not
 * the text the getters return.
 */
using System.Text;
using Newtonsoft.Json;
using AlteTia.Core.Resources;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    [Table("enemies")]
    public class Enemy : SearchableDefaultBaseModel, IModeFiltered
    {
        #region Fields

        private string _category;
        private string _description;
        private string _locations;
        private string _drops;

        #endregion

        #region Properties

        [Column("type")]
        public string Type { get; set; }

        [Column("kind")]
        public EnemyKind Kind { get; set; }

        [Column("category")]
        public string Category
        {
            get => GetResourceText(_category);
            set => _category = value;
        }

        [Column("description")]
        public string Description
        {
            get => GetResourceText(_description);
            set => _description = value;
        }

        [Column("image")]
        public string Image { get; set; }

        [Column("hp")]
        public int HealthPoints { get; set; }

        [Column("locations")]
        public string Locations
        {
            get => GetResourceText(_locations);
            set => _locations = value;
        }

        [Column("drops")]
        public string Drops
        {
            get => GetResourceText(_drops);
            set => _drops = value;
        }

        [Column("mode")]
        public string Mode { get; set; }

        /// <summary>
        /// Tests the stored field rather than the resolved Description, so the result does not
        /// depend on what the lookup returns.
        /// </summary>
        [JsonIgnore]
        public bool HasDescription => !string.IsNullOrEmpty(_description);

        [JsonIgnore]
        public bool HasImage => !string.IsNullOrEmpty(Image);

        /// <summary>
        /// A stored HP of 0 counts as having no health points.
        /// </summary>
        [JsonIgnore]
        public bool HasHealthPoints => HealthPoints != 0;

        [JsonIgnore]
        public bool HasLocations => !string.IsNullOrEmpty(_locations);

        [JsonIgnore]
        public bool HasDrops => !string.IsNullOrEmpty(_drops);

        #endregion

        #region Methods

        /// <summary>
        /// Joins the name, resolved category, localized mode name, type, description, locations and
        /// drops, one per line; with repeatName the name is appended a second time, so it appears
        /// twice in the text.
        /// </summary>
        protected override string GetFilterRelevantContent(bool repeatName)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine(Name);
            builder.AppendLine(Category);
            // Reads the resource key ActiveMode_{Mode}_Name, e.g. Mode "x" reads
            // ActiveMode_x_Name; a missing key gives null, and AppendLine then adds only a line
            // break.
            builder.AppendLine(AppResources.ResourceManager.GetString($"ActiveMode_{Mode}_Name"));
            builder.AppendLine(Type);
            builder.AppendLine(Description);
            builder.AppendLine(Locations);
            builder.AppendLine(Drops);

            if (repeatName)
            {
                builder.AppendLine(Name);
            }

            return builder.ToString();
        }

        #endregion
    }
}
