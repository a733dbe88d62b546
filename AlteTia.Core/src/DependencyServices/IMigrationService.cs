/*
 * Checks whether stored data needs migrating and runs or skips the migration asynchronously;
 * per-key checks take the stored string.
 */
using System.Threading.Tasks;

namespace AlteTia.Core.DependencyServices {
    public interface IMigrationService {
        bool RestorePurchasesRequired();

        bool IsMigrationNecessary();

        bool DataNeedsMigration(string key, string data);

        SpecialMigration[] GetSpecialMigrations();

        Task Migrate();

        Task SkipMigrate();
    }
}
