/*
 * Maps a row of the equipment table, with progress handled by ProgressBaseModel. Unlike the
 * read-time lookup in the other models, the description, cost, location and category setters pass
 * the incoming value through GetResourceText and store the result, so the getters return resolved
 * text. Each setter raises change notification by hand, and only when the value differs;
 * DoNotNotify keeps the PropertyChanged weaver from adding its own. Upgrade materials are not a
 * column, so they must be attached after loading before they appear in the search text.
 */
using System;
using System.Linq;
using System.Text;
using PropertyChanged;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    [Table("equipment"), DoNotNotify]
    public class Equipment : ProgressBaseModel, IEquipmentItem
    {
        #region Fields

        private string _description;
        private string _cost;
        private string _location;
        private string _category;

        #endregion

        #region Properties

        private string _image;

        [Column("image")]
        public string Image
        {
            get => _image;
            set
            {
                if (string.Equals(_image, value, StringComparison.Ordinal))
                    return;

                _image = value;

                RaisePropertyChanged(() => Image);
            }
        }

        [Column("description")]
        public string Description
        {
            get => _description;
            set
            {
                // The incoming raw value is compared with the already resolved text, so setting
                // the same raw value again re-resolves and notifies again whenever the raw value
                // differs from its resolved form.
                if (string.Equals(_description, value, StringComparison.Ordinal))
                    return;

                _description = GetResourceText(value);

                RaisePropertyChanged(() => Description);
            }
        }

        [Column("cost")]
        public string Cost
        {
            get => _cost;
            set
            {
                if (string.Equals(_cost, value, StringComparison.Ordinal))
                    return;

                _cost = GetResourceText(value);

                RaisePropertyChanged(() => Cost);
            }
        }

        [Column("location")]
        public string Location
        {
            get => _location;
            set
            {
                if (string.Equals(_location, value, StringComparison.Ordinal))
                    return;

                _location = GetResourceText(value);

                RaisePropertyChanged(() => Location);
            }
        }

        [Column("category")]
        public string Category
        {
            get => _category;
            set
            {
                if (string.Equals(_category, value, StringComparison.Ordinal))
                    return;

                _category = GetResourceText(value);

                RaisePropertyChanged(() => Category);
            }
        }

        private EquipmentUpgrade[] _upgradeMaterials;

        [Ignore]
        public EquipmentUpgrade[] UpgradeMaterials
        {
            get => _upgradeMaterials;
            set
            {
                // Arrays compare by reference here, so a new array holding the same upgrades still
                // replaces the old one and notifies.
                if (Equals(UpgradeMaterials, value))
                { return; }

                _upgradeMaterials = value;

                RaisePropertyChanged(() => UpgradeMaterials);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds search text from the name, resolved description, cost, location and category,
        /// then one block per upgrade with its item's name and description, and finally the name
        /// again when repeatName is set.
        /// </summary>
        protected override string GetFilterRelevantContent(bool repeatName)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine(Name);
            builder.AppendLine(Description);
            builder.AppendLine(Cost);
            builder.AppendLine(Location);
            builder.AppendLine(Category);

            if (UpgradeMaterials != null && UpgradeMaterials.Any())
            {
                foreach (EquipmentUpgrade upgrade in UpgradeMaterials)
                {
                    StringBuilder upgradeBuilder = new StringBuilder();

                    // Each upgrade's Item must be set before this runs; a null Item throws a
                    // NullReferenceException here.
                    upgradeBuilder.AppendLine(upgrade.Item.Name);
                    upgradeBuilder.AppendLine(upgrade.Item.Description);

                    if (repeatName)
                    {
                        upgradeBuilder.AppendLine(upgrade.Item.Name);
                    }

                    // The upgrade block already ends in a line break, so AppendLine leaves an
                    // empty line between blocks.
                    builder.AppendLine(upgradeBuilder.ToString());
                }
            }

            if (repeatName)
            {
                builder.AppendLine(Name);
            }

            return builder.ToString();
        }

        #endregion
    }
}
