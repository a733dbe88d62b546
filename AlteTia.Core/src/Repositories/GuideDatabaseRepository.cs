/*
 * Serves guides filtered to the active mode and marks those tied to unbought in-app purchases as
 * locked. The count methods apply the same mode filter but skip the lock step.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories.Interfaces;
using AlteTia.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    public class GuideDatabaseRepository : BaseDataDatabaseRepository<Guide>, IGuideDatabaseRepository
    {
        private readonly IAppSettings _settings;

        public GuideDatabaseRepository(IAppSettings settings, ISQLiteService sqliteService) : base(sqliteService)
        {
            _settings = settings;
        }

        public int Count()
        {
            try
            {
                return base.GetAll().Count(e => e.Mode.Contains(_settings.ActiveMode));
            }
            catch(System.Exception e)
            {
                System.Console.WriteLine(e);
                throw;
            }
        }

        public async Task<int> CountAsync()
        {
            var data = await base.GetAllAsync().ConfigureAwait(false);
            return data.Count(e => e.Mode.Contains(_settings.ActiveMode));
        }

        public override IEnumerable<Guide> GetAll()
        {
            var guides = base.GetAll()
                .Where(e => e.Mode.Contains(_settings.ActiveMode)).ToList();

            SetLockedState(guides);

            return guides;
        }

        public override async Task<IEnumerable<Guide>> GetAllAsync()
        {
            var data = await base.GetAllAsync().ConfigureAwait(false);
            var guides = data
                        .Where(e => e.Mode.Contains(_settings.ActiveMode)).ToList();

            SetLockedState(guides);

            return guides;
        }

        private void SetLockedState(List<Guide> guides)
        {
            // Collects each distinct "guide:"-prefixed unlock named anywhere in the purchase
            // mapping. If there are none, nothing is locked.
            var mappedUnlocks = Metadata.InAppPurchaseUnlockMapping.SelectMany(p => p.Value.Where(v => v.StartsWith("guide:"))).Distinct().ToList();

            if (!mappedUnlocks.Any()) return;

            // Removing purchased unlocks leaves the guide unlocks the user does not own. For
            // example, a mapping with guide:a and guide:b plus a purchased guide:a leaves guide:b.
            foreach (var unlock in _settings.PurchasedUnlocks)
            {
                if (mappedUnlocks.Contains(unlock))
                    mappedUnlocks.RemoveAll(s => s == unlock);
            }

            // Stripping the prefix gives a ContentFile name, and every guide with that name is set
            // locked. IsLocked is only ever set true here, so other guides keep the value they
            // were loaded with.
            foreach (var lockedGuide in mappedUnlocks.Select(g => g.Replace("guide:", string.Empty)))
            {
                foreach (var g in guides.Where(g => g.ContentFile == lockedGuide))
                {
                    g.IsLocked = true;
                }
            }
        }
    }
}
