/*
 * Lists items from the item repository, sorting them by name. The class only passes settings and
 * the repository to its base class and overrides the ordering step.
 */
using System.Collections.Generic;
using System.Linq;

using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories;
using AlteTia.Core.ViewModels.Base;

namespace AlteTia.Core.ViewModels
{
    /// <summary>
    /// Searchable item list from the item repository, ordered by name.
    /// </summary>
    public class ItemListViewModel : SearchableRepositoryDataWithFilterViewModel<Item>
    {
        public ItemListViewModel(IAppSettings settings, IItemDatabaseRepository databaseRepository) : base(settings, databaseRepository)
        {
        }

        protected override IOrderedEnumerable<Item> OrderData(IEnumerable<Item> data)
        {
            // OrderBy is a stable sort, so items with equal names keep their incoming order.
            return data.OrderBy(d => d.Name);
        }
    }
}
