/*
 * Returns map markers from the data database sorted ascending by DrawingOrder, in both the sync
 * and async reads.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;

#endregion

namespace AlteTia.Core.Repositories
{
    public class MapMarkerDatabaseRepository : BaseDatabaseRepository<MapMarker>, IMapMarkerDatabaseRepository
    {
        public MapMarkerDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService, Database.Data)
        {
        }

        /// <summary>
        /// OrderBy is a stable sort, so markers with equal DrawingOrder keep the order the base
        /// returned them in.
        /// </summary>
        public override IEnumerable<MapMarker> GetAll() => base.GetAll().OrderBy(m => m.DrawingOrder);
        public override async Task<IEnumerable<MapMarker>> GetAllAsync() => (await base.GetAllAsync().ConfigureAwait(false)).OrderBy(m => m.DrawingOrder);
    }
}
