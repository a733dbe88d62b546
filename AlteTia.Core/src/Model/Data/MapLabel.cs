/*
 * Row of map_labels giving the text styling of one label type: font size, fore and halo colours,
 * and a visibility range bounded by MinVisible and MaxVisible.
 */
using SQLite;

namespace AlteTia.Core.Model.Data
{
	[Table("map_labels")]
    public class MapLabel : BaseModel
    {
		[Column("type")]
		public string Type { get; set; }

		[Column("fontsize")]
		public int Fontsize { get; set; }

		[Column("forecolor")]
		public string Forecolor { get; set; }

		[Column("halocolor")]
		public string Halocolor { get; set; }

		[Column("min_visible")]
		public double MinVisible { get; set; }

		[Column("max_visible")]
		public double MaxVisible { get; set; }
    }
}
