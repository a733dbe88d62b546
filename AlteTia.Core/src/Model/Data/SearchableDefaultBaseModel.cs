using System;
using System.Linq;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// Keyed, named row that search matches word by word against its filter relevant content.
    /// </summary>
    public abstract class SearchableDefaultBaseModel : ResourceBaseModel, ISearchable
    {
        private string _name;

        [Column("key")]
        public string Key { get; set; }

        [Column("name")]
        public string Name
        {
            get => GetResourceText(_name);
            set => _name = value;
        }

        /// <summary>
        /// True for an empty filter, else when the content holds every word of the filter.
        /// </summary>
        public virtual bool DoesMatch(string filter)
        {
            if (string.IsNullOrWhiteSpace(filter))
                return true;

            var content = GetFilterRelevantContent(false).ToLower();
            return GetWords(filter).All(content.Contains);
        }

        /// <summary>
        /// How often the filter's words occur in the content with the name repeated, for ranking.
        /// </summary>
        public int MatchCount(string filter)
        {
            var content = GetFilterRelevantContent(true).ToLower();
            return GetWords(filter).Sum(w => (content.Length - content.Replace(w, string.Empty).Length) / w.Length);
        }

        protected abstract string GetFilterRelevantContent(bool repeatName);

        private static string[] GetWords(string filter)
        {
            return (filter ?? string.Empty).ToLower().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
