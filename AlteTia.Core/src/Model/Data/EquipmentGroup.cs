/*
 * Groups equipment under the first member's category, which also serves as the header key; reading
 * either on an empty group throws.
 */
using System.Linq;

namespace AlteTia.Core.Model.Data
{
    public class EquipmentGroup : ProgressBaseGroup<Equipment>, IGroupHeader
    {
        #region Properties

        public string Category => this.First().Category;

        public string HeaderKey => Category;

        #endregion
    }
}
