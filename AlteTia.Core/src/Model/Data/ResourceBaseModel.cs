using AlteTia.Core.Resources;

namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// Row whose text columns hold resource keys; a key without a resource is shown as it is.
    /// </summary>
    public abstract class ResourceBaseModel : BaseModel
    {
        protected string GetResourceText(string key)
        {
            return string.IsNullOrEmpty(key) ? key : AppResources.ResourceManager.GetString(key) ?? key;
        }
    }
}
