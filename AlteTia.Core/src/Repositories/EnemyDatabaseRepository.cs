/*
 * Serves enemy rows filtered to those whose Mode contains the app's currently active mode.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;
using AlteTia.Core.Repositories.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    public class EnemyDatabaseRepository : BaseDataDatabaseRepository<Enemy>, IEnemyDatabaseRepository
    {
        private readonly IAppSettings _settings;

        public EnemyDatabaseRepository(IAppSettings settings, ISQLiteService sqliteService) : base(sqliteService)
        {
            _settings = settings;
        }

        public override IEnumerable<Enemy> GetAll()
        {
            // Where is lazy, so ActiveMode is read when the caller enumerates the result, not when
            // GetAll returns. A mode switch between the two changes what the caller sees.
            return base.GetAll().Where(e => e.Mode.Contains(_settings.ActiveMode));
        }

        public override async Task<IEnumerable<Enemy>> GetAllAsync()
        {
            var data = await base.GetAllAsync().ConfigureAwait(false);
            return data.Where(e => e.Mode.Contains(_settings.ActiveMode));
        }
    }
}
