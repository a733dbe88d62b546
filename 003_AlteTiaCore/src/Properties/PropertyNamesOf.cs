namespace AlteTia.Core.Properties
{
    /// <summary>
    /// Property names of T for change notifications; null where T has no such property.
    /// </summary>
    public static class PropertyNamesOf<T>
    {
        public static string Content => typeof(T).GetProperty(nameof(Content))?.Name;
    }
}
