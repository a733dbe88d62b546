/*
 * Row of map_marker describing how one marker type is drawn: its drawing order, whether it is
 * collectable, opens a popup or offers navigation, and its visibility range.
 */
using SQLite;

namespace AlteTia.Core.Model.Data
{
	[Table("map_marker")]
	public class MapMarker : BaseModel
	{
		[Column("drawing_order")]
		public int DrawingOrder { get; set; }

		[Column("type")]
		public string Type { get; set; }

		[Column("collectable")]
		public bool Collectable { get; set; }

		[Column("popup")]
		public bool Popup { get; set; }

		[Column("navigation")]
		public bool Navigation { get; set; }

		[Column("min_visible")]
		public double MinVisible { get; set; }

		[Column("max_visible")]
		public double MaxVisible { get; set; }
	}
}
