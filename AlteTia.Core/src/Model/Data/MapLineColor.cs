/*
 * Row of map_line_colors assigning a colour to one line type on one map.
 */
using SQLite;

namespace AlteTia.Core.Model.Data
{
	[Table("map_line_colors")]
	public class MapLineColor : BaseModel
	{
		[Column("map")]
		public string Map { get; set; }

		[Column("type")]
		public string Type { get; set; }

		[Column("color")]
		public string Color { get; set; }
	}
}
