/*
 * Row of map_theme_colors assigning a colour to one map under one theme.
 */
using SQLite;

namespace AlteTia.Core.Model.Data
{
	[Table("map_theme_colors")]
	public class MapThemeColor : BaseModel
	{
		[Column("theme")]
		public string Theme { get; set; }

		[Column("map")]
		public string Map { get; set; }

		[Column("color")]
		public string Color { get; set; }
	}
}
