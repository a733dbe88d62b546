/*
 * Lists tips and tricks from their database repository through the shared searchable, filterable
 * base, sorted by name and without the base's progress dialog.
 */
using System.Collections.Generic;
using System.Linq;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using AlteTia.Core.ViewModels.Base;

namespace AlteTia.Core.ViewModels
{
	public class TipsAndTricksViewModel : SearchableRepositoryDataWithFilterViewModel<TipsAndTricks>
	{
		protected override bool shouldGenerateProgressDialog => false;

		public TipsAndTricksViewModel(IAppSettings appSettings, ITipsAndTricksDatabaseRepository databaseRepository)
			: base(appSettings, databaseRepository)
		{
		}

		/// <summary>
		/// Returns an ordered sequence so the base can add further ordering.
		/// </summary>
		protected override IOrderedEnumerable<TipsAndTricks> OrderData(IEnumerable<TipsAndTricks> data)
		{
			return data.OrderBy(d => d.Name);
		}
	}
}
