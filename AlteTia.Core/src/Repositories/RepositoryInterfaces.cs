/*
 * Declares the repository contracts the view models depend on, one per table, mostly as empty
 * extensions of IDatabaseRepository<T> that only fix the row type. A few add table-specific
 * members: counts, expression-based image lookups, map type keys and download tags, user-stored
 * map entries, a current map for lines, and mode lookups. The speedrun API and push data contracts
 * stand apart from the database ones and are implemented by SpeedrunApiRepository and
 * PushDataFileRepository.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AlteTia.Core.Model.Data;

namespace AlteTia.Core.Repositories.Interfaces { }

namespace AlteTia.Core.Repositories
{
    public interface ICollectableGroupsDatabaseRepository : IDatabaseRepository<CollectableGroups> { }

    public interface ICollectableGroupsDisplayDatabaseRepository : IDatabaseRepository<CollectableGroupsDisplay> { }

    public interface IEnemyDatabaseRepository : IDatabaseRepository<Enemy> { }

    public interface IEnemyStrategyDatabaseRepository : IDatabaseRepository<EnemyStrategy> { }

    public interface IEquipmentDatabaseRepository : IBaseKeySearchableDataDatabaseRepository<Equipment> { }

    public interface IGuideDatabaseRepository : IDatabaseRepository<Guide>
    {
        int Count();
    }

    public interface IImageDatabaseRepository : IDatabaseRepository<ImageEntry>
    {
        /// <summary>
        /// Takes an expression tree rather than a delegate, unlike the filters of
        /// IDatabaseRepository&lt;T&gt;.
        /// </summary>
        ImageEntry GetFirstMatchingEntry(Expression<Func<ImageEntry, bool>> predExpr);
        /// <summary>
        /// The same lookup for any entry type TEntry, which must be a reference type with a
        /// parameterless constructor.
        /// </summary>
        TEntry GetFirstMatchingEntry<TEntry>(Expression<Func<TEntry, bool>> predExpr) where TEntry : class, new();
    }

    public interface IItemDatabaseRepository : IDatabaseRepository<Item> { }

    public interface IMapDatabaseRepository : IDatabaseRepository<Map>
    {
        string OverworldTypeKey { get; }
        string DungeonTypeKey { get; }
        IEnumerable<string> GetAllDownloadTags();
    }

    public interface IMapEntryDatabaseRepository : IDatabaseRepository<MapEntry>
    {
        IEnumerable<MapEntry> GetAllUnfiltered();
        void StoreUserEntry(MapEntry entry);
        void RemoveUserEntry(MapEntry entry);
        IEnumerable<MapEntry> GetUserEntries();
    }

    public interface IMapFilterGroupingDatabaseRepository : IDatabaseRepository<MapFilterGrouping> { }

    public interface IMapLabelDatabaseRepository : IDatabaseRepository<MapLabel> { }

    public interface IMapLineDatabaseRepository : IDatabaseRepository<MapLine>
    {
        void SetCurrentMap(string map);
    }

    public interface IMapMarkerDatabaseRepository : IDatabaseRepository<MapMarker> { }

    public interface IModeDatabaseRepository : IDatabaseRepository<Mode>
    {
        Mode GetDefault();
        /// <summary>
        /// SettingsViewModel reads Name from the result through a null-conditional, so a key that
        /// matches no mode is tolerated there.
        /// </summary>
        Mode GetByKey(string key);
    }

    public interface ITipsAndTricksDatabaseRepository : IDatabaseRepository<TipsAndTricks> { }

    public interface IRegionFilterDatabaseRepository : IDatabaseRepository<RegionFilter> { }

    public interface ISpeedrunCategoryDatabaseRepository : IDatabaseRepository<SpeedrunCategory> { }

    public interface ISpeedrunStepDatabaseRepository : IDatabaseRepository<SpeedrunStep>
    {
        /// <summary>
        /// Implemented by SpeedrunStepDatabaseRepository, which counts in memory over all loaded
        /// steps.
        /// </summary>
        int StepCountForCategories(string[] categoryKeys);
    }

    public interface IStatisticMappingDatabaseRepository : IDatabaseRepository<StatisticMapping> { }

    public interface ISpeedrunApiRepository
    {
        Task<IEnumerable<SpeedrunEntry>> GetEntriesAsync(SpeedrunCategory category);
    }

    /// <summary>
    /// Received push messages; changes publish AppEvent PushDataChanged.
    /// </summary>
    public interface IPushDataFileRepository
    {
        /// <summary>
        /// Read from the stored file each time; a missing file gives an empty list.
        /// </summary>
        IEnumerable<PushData> GetAll();
        int Count();
        void ModifyData(PushData data);
        void RemoveData(PushData data);
    }
}
