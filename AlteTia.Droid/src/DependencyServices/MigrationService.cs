using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.CurrentActivity;
using AlteTia.Core.DependencyServices;
using AlteTia.Core.Helpers;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Model.Settings;

namespace AlteTia.Droid.DependencyServices
{
  /// <summary>
  /// Migrates the stored EquipmentProgress from a flat name-to-bool map into a map keyed by the
  /// active mode.
  /// </summary>
  public class MigrationService : IMigrationService
    {
        private IAppSettings _settings;

        //Needs to be checked and enabled every version before publishing
        public bool RestorePurchasesRequired()
        {
            // Always false, so no purchase restore is ever requested after an update.
            return false;
        }

        public bool IsMigrationNecessary()
        {
            _settings = _settings ?? MvvmCross.Mvx.IoCProvider.Resolve<IAppSettings>();

            var equipmentProgressNeedsMigration = this.DataNeedsMigration("EquipmentProgress", _settings.EquipmentProgress);

            return equipmentProgressNeedsMigration;           
        }

        /// <summary>
        /// Only EquipmentProgress is checked. Every other key reports that no migration is needed.
        /// </summary>
        public bool DataNeedsMigration(string key, string data)
        {
            _settings = _settings ?? MvvmCross.Mvx.IoCProvider.Resolve<IAppSettings>();

            if (key == "EquipmentProgress")
            {
                try
                {
                    // Data is treated as old format when it deserializes as a flat string-to-bool
                    // map with entries; the empty default "{}" has nothing to migrate. The new
                    // nested format fails this and returns false. A null string also throws here,
                    // so it returns false.
                    var dataToMigrate = JsonConvert.DeserializeObject<System.Collections.Generic.IDictionary<string, bool>>(data);
                    return dataToMigrate.Count > 0;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        public SpecialMigration[] GetSpecialMigrations()
        {
            return new SpecialMigration[] { };
        }

        public async Task Migrate()
        {
            _settings = _settings ?? MvvmCross.Mvx.IoCProvider.Resolve<IAppSettings>();

            try
            {
                var equipmentProgressDeserialized = JsonConvert.DeserializeObject<System.Collections.Generic.IDictionary<string, bool>>(_settings.EquipmentProgress);
                var newEquipmentProgress = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IDictionary<string, bool>>();
                // All existing progress is assigned to the current ActiveMode. A null ActiveMode
                // throws, and the catch below swallows that.
                newEquipmentProgress.Add(_settings.ActiveMode, equipmentProgressDeserialized);
                                                      
                var equipmentProgressMigratedSerialized = JsonConvert.SerializeObject(newEquipmentProgress);
                _settings.EquipmentProgress = equipmentProgressMigratedSerialized;
            }
            catch
            {
                //Just ignore the failing of the migration of equipmentProgress.
                //It's a currentProgress problem, not so important.
            }

            // The fixed one-second delay always runs, even when the migration failed.
            await Task.Delay(1000);
        }

        public Task SkipMigrate()
        {
            return Task.FromResult(true);
        }
    }
}
