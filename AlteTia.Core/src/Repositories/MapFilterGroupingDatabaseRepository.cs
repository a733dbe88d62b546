/*
 * Builds the read-only list of map filter groupings from five tables fetched together: group rows,
 * group order rows, special filter definitions, special values and region filters. Each order row,
 * taken by ascending GroupOrder, becomes one MapFilterGrouping whose entries are the group rows
 * with the same GroupKey, sorted by TypeOrder. A group row whose Type matches a special's Key
 * becomes a special entry with the special's default and a list of possible values; any other row
 * keeps its own default. GetAll and GetAllAsync repeat the same logic, and every other operation
 * overridden here throws NotSupportedException.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;

#endregion

namespace AlteTia.Core.Repositories
{
    public class MapFilterGroupingDatabaseRepository : BaseDataDatabaseRepository<MapFilterGrouping>,
        IMapFilterGroupingDatabaseRepository
    {
        public MapFilterGroupingDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService)
        {
        }

        /// <summary>
        /// Lookup by ID throws; groupings are only available as the whole list from GetAll or
        /// GetAllAsync.
        /// </summary>
        public override MapFilterGrouping GetByID(int id)
        {
            throw new NotSupportedException();
        }

        public override IEnumerable<MapFilterGrouping> GetAll()
        {
            // The deconstruction relies on the five sequences coming back in the same order as the
            // type arguments.
            var (groups, orders, specials, values, regions) = GetMultipleTypes<MapFilterGroup, MapFilterGroupsOrder,
                MapFilterSpecial, MapFilterSpecialValues, RegionFilter>();

            // Each source is turned into an array so the repeated Where and FirstOrDefault scans
            // inside the loops walk memory instead of re-enumerating the query.
            var mapFilterGroups = groups.ToArray();
            var mapFilterGroupsOrders = orders.ToArray();
            var mapFilterSpecials = specials.ToArray();
            var mapFilterSpecialValues = values.ToArray();
            var regionsFilter = regions.ToArray();

            // When either the order rows or the group rows are empty, the method returns null
            // rather than an empty list, so callers must check for null. Empty specials, values or
            // regions are fine.
            if (mapFilterGroupsOrders.Any() && mapFilterGroups.Any())
            {
                var list = new List<MapFilterGrouping>();

                // Output order follows GroupOrder. A GroupKey with no order row never appears, an
                // order row with no matching groups gives a grouping with empty Entries, and two
                // order rows with the same key give two identical groupings.
                foreach (var groupOrder in mapFilterGroupsOrders.OrderBy(g => g.GroupOrder))
                {
                    var filteredGroups = mapFilterGroups.Where(g => g.GroupKey == groupOrder.GroupKey);

                    var entries = new List<MapFilterEntry>();

                    foreach (var group in filteredGroups.OrderBy(g => g.TypeOrder))
                    {
                        // Specials are matched on Key against the group's Type. If several
                        // specials share a key, only the first is used.
                        var special = mapFilterSpecials.FirstOrDefault(s => s.Key == group.Type);

                        if (special != null)
                        {
                            // For the region filter, the possible values are all region keys
                            // sorted ascending, with the special's default put in front. For
                            // example, regions "north" and "east" with default "all" give ["all",
                            // "east", "north"].
                            if (group.Type == "region_filter")
                            {
                                var possibleValues = regionsFilter.Select(f => f.Key).OrderBy(f => f).ToList();
                                possibleValues.Insert(0, special.DefaultValue);

                                entries.Add(new MapFilterEntry
                                {
                                    Key = group.Type,
                                    CurrentValue = special.DefaultValue,
                                    IsSpecial = true,
                                    PossibleValues = possibleValues.ToArray()
                                });
                            }
                            else
                            {
                                // Other specials take their possible values from the special
                                // values whose Type equals special.Type, which is a separate field
                                // from the Key matched above, in stored order. The default is not
                                // added here, so it may be missing from the list.
                                entries.Add(new MapFilterEntry
                                {
                                    Key = group.Type,
                                    CurrentValue = special.DefaultValue,
                                    IsSpecial = true,
                                    PossibleValues = mapFilterSpecialValues.Where(v => v.Type == special.Type)
                                        .Select(v => v.Value)
                                        .ToArray()
                                });
                            }
                        }
                        else
                        {
                            // A plain entry takes its current value from the group row and leaves
                            // PossibleValues unset.
                            entries.Add(new MapFilterEntry
                            {
                                Key = group.Type,
                                CurrentValue = group.DefaultValue,
                                IsSpecial = false
                            });
                        }
                    }

                    // The grouping's title is the raw GroupKey, and ShowTitle comes straight from
                    // the order row.
                    list.Add(new MapFilterGrouping
                    {
                        Title = groupOrder.GroupKey,
                        ShowTitle = groupOrder.ShowTitle,
                        Entries = entries.ToArray()
                    });
                }

                return list;
            }

            return null;
        }

        public override MapFilterGrouping GetFilteredFirst(Func<MapFilterGrouping, bool> filter)
        {
            throw new NotSupportedException();
        }

        public override int GetEntryCount()
        {
            throw new NotSupportedException();
        }
        public override int Insert(MapFilterGrouping item)
        {
            throw new NotSupportedException();
        }
        public override int Update(MapFilterGrouping item)
        {
            throw new NotSupportedException();
        }
        public override int Delete(MapFilterGrouping item)
        {
            throw new NotSupportedException();
        }
        public override int DeleteAll()
        {
            throw new NotSupportedException();
        }
        public override System.Threading.Tasks.Task<MapFilterGrouping> GetByIDAsync(int id)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Mirrors GetAll step for step, so any change to one must be made to the other. Because of
        /// ConfigureAwait(false), the code after the await may run on a thread-pool thread.
        /// </summary>
        public override async System.Threading.Tasks.Task<IEnumerable<MapFilterGrouping>> GetAllAsync()
        {
            var (groups, orders, specials, values, regions) = await GetMultipleTypesAsync<MapFilterGroup, MapFilterGroupsOrder,
                MapFilterSpecial, MapFilterSpecialValues, RegionFilter>().ConfigureAwait(false);

            var mapFilterGroups = groups.ToArray();
            var mapFilterGroupsOrders = orders.ToArray();
            var mapFilterSpecials = specials.ToArray();
            var mapFilterSpecialValues = values.ToArray();
            var regionsFilter = regions.ToArray();

            // As in GetAll, this returns null instead of an empty list when either the order rows
            // or the group rows are empty.
            if (mapFilterGroupsOrders.Any() && mapFilterGroups.Any())
            {
                var list = new List<MapFilterGrouping>();

                foreach (var groupOrder in mapFilterGroupsOrders.OrderBy(g => g.GroupOrder))
                {
                    var filteredGroups = mapFilterGroups.Where(g => g.GroupKey == groupOrder.GroupKey);

                    var entries = new List<MapFilterEntry>();

                    foreach (var group in filteredGroups.OrderBy(g => g.TypeOrder))
                    {
                        var special = mapFilterSpecials.FirstOrDefault(s => s.Key == group.Type);

                        if (special != null)
                        {
                            // Region keys are sorted and the special's default goes at index 0,
                            // the same as in GetAll.
                            if (group.Type == "region_filter")
                            {
                                var possibleValues = regionsFilter.Select(f => f.Key).OrderBy(f => f).ToList();
                                possibleValues.Insert(0, special.DefaultValue);

                                entries.Add(new MapFilterEntry
                                {
                                    Key = group.Type,
                                    CurrentValue = special.DefaultValue,
                                    IsSpecial = true,
                                    PossibleValues = possibleValues.ToArray()
                                });
                            }
                            else
                            {
                                // Possible values are matched on special.Type, not on the Key, and
                                // the default is not added.
                                entries.Add(new MapFilterEntry
                                {
                                    Key = group.Type,
                                    CurrentValue = special.DefaultValue,
                                    IsSpecial = true,
                                    PossibleValues = mapFilterSpecialValues.Where(v => v.Type == special.Type)
                                        .Select(v => v.Value)
                                        .ToArray()
                                });
                            }
                        }
                        else
                        {
                            entries.Add(new MapFilterEntry
                            {
                                Key = group.Type,
                                CurrentValue = group.DefaultValue,
                                IsSpecial = false
                            });
                        }
                    }

                    list.Add(new MapFilterGrouping
                    {
                        Title = groupOrder.GroupKey,
                        ShowTitle = groupOrder.ShowTitle,
                        Entries = entries.ToArray()
                    });
                }

                return list;
            }

            return null;
        }
        public override System.Threading.Tasks.Task<MapFilterGrouping> GetFilteredFirstAsync(Func<MapFilterGrouping, bool> filter)
        {
            throw new NotSupportedException();
        }
        public override System.Threading.Tasks.Task<int> InsertAsync(MapFilterGrouping item)
        {
            throw new NotSupportedException();
        }
        public override System.Threading.Tasks.Task<int> UpdateAsync(MapFilterGrouping item)
        {
            throw new NotSupportedException();
        }
        public override System.Threading.Tasks.Task<int> DeleteAsync(MapFilterGrouping item)
        {
            throw new NotSupportedException();
        }
    }
}
