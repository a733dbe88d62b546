/*
 * Stores a tip row whose resolved name and content make up the text that search matches and ranks.
 */
using System.Text;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// A tip whose name and HTML content are resource keys resolved on read.
    /// </summary>
    [Table("tips_and_tricks")]
    public class TipsAndTricks : SearchableDefaultBaseModel
    {
        private string _content;

        [Column("icon")]
        public string Icon { get; set; }

        [Column("content")]
        public string Content { get => GetResourceText(_content); set => _content = value; }

        protected override string GetFilterRelevantContent(bool repeatName)
        {
            var builder = new StringBuilder();
            builder.AppendLine(Name);
            builder.AppendLine(Content);

            // Adding the name a second time makes name hits count twice in MatchCount, so tips
            // matching by name rank higher; DoesMatch passes false.
            if (repeatName)
                builder.AppendLine(Name);

            return builder.ToString();
        }
    }
}
