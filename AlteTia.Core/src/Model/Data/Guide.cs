/*
 * Maps a row of the guides table and loads the guide's text from the resource stream named by
 * ContentFile, preferring a copy for the current culture's language. Title and description are
 * passed through GetResourceText when read. A locked guide gets a lock symbol appended to its
 * title.
 */
using System.Globalization;
using System.IO;
using AlteTia.Core.Helpers;
using AlteTia.Resources;
using SQLite;

namespace AlteTia.Core.Model.Data
{
    [Table("guides")]
    public class Guide : ResourceBaseModel
    {
        #region Fields

        private string _title;
        private string _description;

        #endregion

        #region Properties

        [Column("icon")]
        public string Icon { get; set; }

        [Column("title")]
        public string Title
        {
            get => IsLocked ? GetResourceText(_title) + " 🔒" : GetResourceText(_title);
            set => _title = value;
        }

        [Column("description")]
        public string Description
        {
            get => GetResourceText(_description);
            set => _description = value;
        }

        [Column("content_file")]
        public string ContentFile { get; set; }

        public bool IsLocked { get; set; }

        public string Content
        {
            get
            {
                // For example, a German culture with ContentFile guide.md looks for de.guide.md;
                // if that stream is missing or empty, the plain file is read instead, which may
                // itself give null.
                string localizedFile = $"{CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower()}.{ContentFile}";
                string localizedContent = GetContent(localizedFile);

                return string.IsNullOrEmpty(localizedContent) ? GetContent(ContentFile) : localizedContent;
            }
        }

        [Column("mode")]
        public string Mode { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null when no stream exists for the name; otherwise it reads to the end and
        /// disposes the reader, which also closes the stream.
        /// </summary>
        private string GetContent(string file)
        {
            Stream stream = ResourceAccess.GetGuideStreamForName(file);

            if (stream is null)
                return null;

            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        #endregion
    }
}
