namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// A third-party library listed on the used software page.
    /// </summary>
    public class UsedLibrary
    {
        public string Name { get; set; }
        public string UsedVersion { get; set; }
        public string Description { get; set; }
        public string ProjectUrl { get; set; }
    }
}
