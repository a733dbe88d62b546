/*
 * Opens a leaderboard page for each of the first five stored speedrun categories when this view
 * model initializes, passing each category on so the leaderboard view model's Prepare stores it
 * and starts loading its entries.
 */
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;

namespace AlteTia.Core.ViewModels
{
    public class SpeedrunLeaderboardRootViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ISpeedrunCategoryDatabaseRepository _databaseRepository;

        public SpeedrunLeaderboardRootViewModel(
            IMvxNavigationService navigationService,
            ISpeedrunCategoryDatabaseRepository databaseRepository)
        {
            _navigationService = navigationService;
            _databaseRepository = databaseRepository;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // At most five categories are taken, and ConfigureAwait(false) lets the loop continue
            // without returning to the captured context.
            var categories = (await _databaseRepository
                .GetAllAsync()
                .ConfigureAwait(false))
                .Take(5);

            foreach (var category in categories)
            {
                await Task.Delay(100);

                await _navigationService.Navigate<SpeedrunLeaderboardViewModel, SpeedrunCategory>(category);
            }
        }
    }
}
