/*
 * Distinguishes regular enemies from boss enemies.
 */
namespace AlteTia.Core.Model.Data {
    public enum EnemyKind {
        Normal,
        Boss
    }
}
