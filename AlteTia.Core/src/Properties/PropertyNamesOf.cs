namespace AlteTia.Core.Properties
{
    /// <summary>
    /// Property names of T for change notifications.
    /// </summary>
    public static class PropertyNamesOf<T>
    {
        public const string Content = nameof(Content);
    }
}
