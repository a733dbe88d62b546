/*
 * Holds a group of enemies whose category and mode are read from the first member, so reading them
 * on an empty group throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using AlteTia.Core.Extensions;
using AlteTia.Core.Resources;

namespace AlteTia.Core.Model.Data
{
    public class EnemyGroup : ObservableCollection<Enemy>
    {
        #region Properties

        public string Category => this.First().Category;

        /// <summary>
        /// The other-category resource text gets uint.MaxValue so it orders after every other key;
        /// any other key is built from four UTF-8 bytes of the category.
        /// </summary>
        public uint CategoryOrder => Category == AppResources.DB_ENEMIES_OTHER_CATEGORY ? uint.MaxValue :
            BitConverter.ToUInt32(Encoding.UTF8.GetBytes(Category).SubArray(0, 4, ArrayExtension.FillPosition.End).Reverse().ToArray(), 0);

        public string Mode => this.First().Mode;

        #endregion
    }
}
