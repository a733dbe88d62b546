/*
 * Loads equipment through the key-searchable cache and links each entry to its upgrade materials
 * before the list is cached. Upgrade rows and items are fetched together, and each upgrade gets
 * its material object resolved by key. Each equipment entry then collects the upgrades whose Key
 * equals its own.
 */
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlteTia.Core.Repositories
{
    public class EquipmentDatabaseRepository : BaseKeySearchableDataDatabaseRepository<Equipment>, IEquipmentDatabaseRepository
    {
        public EquipmentDatabaseRepository(ISQLiteService sqliteService) : base(sqliteService)
        {
        }

        protected override void SetupData(List<Equipment> data)
        {
            var result = GetMultipleTypes<EquipmentUpgrade, Item>();
            SetupEquipment(data, result);
        }

        protected override async Task SetupDataAsync(List<Equipment> data)
        {
            var result = await GetMultipleTypesAsync<EquipmentUpgrade, Item>();
            SetupEquipment(data, result);
        }

        private void SetupEquipment(List<Equipment> data, (IEnumerable<EquipmentUpgrade>, IEnumerable<Item>) result)
        {
            try
            {
                var upgradeMaterials = result.Item1.ToArray();
                var items = result.Item2.ToArray();

                foreach (var upgrade in upgradeMaterials)
                {
                    // An ItemKey is looked up among items first and only then among the equipment
                    // being loaded, so one piece of equipment can act as another's upgrade
                    // material.
                    upgrade.Item = (IEquipmentItem)items.FirstOrDefault(i => i.Key == upgrade.ItemKey) ?? data.FirstOrDefault(d => d.Key == upgrade.ItemKey);
                }

                foreach (var entry in data)
                {
                    // Relies on the loop above having run. Upgrades whose ItemKey matched nothing
                    // keep a null Item and are dropped here.
                    entry.UpgradeMaterials = upgradeMaterials.Where(u => u.Key == entry.Key && u.Item != null).ToArray();
                }
            }
            catch(System.Exception e)
            {
                System.Console.WriteLine(e);
                throw;
            }
        }
    }
}
