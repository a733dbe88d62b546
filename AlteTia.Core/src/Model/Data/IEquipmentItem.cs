/*
 * Read-write fields shared by equipment items: numeric ID, string key, display texts and image.
 */
namespace AlteTia.Core.Model.Data {
    public interface IEquipmentItem {
        int ID { get; set; }
        string Key { get; set; }
        string Name { get; set; }
        string Image { get; set; }
        string Description { get; set; }
    }
}
