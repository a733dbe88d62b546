/*
 * Maps a row of the images table holding an image's name, its width and height, and its raw bytes
 * as a blob column.
 */
using SQLite;

namespace AlteTia.Core.Model.Data
{
    [Table("images")]
    public class ImageEntry : BaseModel
    {
        #region Properties

        [Column("name")]
        public string Name { get; set; }

        [Column("width")]
        public int Width { get; set; }

        [Column("height")]
        public int Height { get; set; }

        [Column("data")]
        public byte[] Data { get; set; }

        #endregion
    }
}
