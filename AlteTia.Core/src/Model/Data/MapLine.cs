/*
 * Row of map_lines describing a line between a start and an end coordinate on one map, with a type
 * and a mode. Color has no Column attribute, so SQLite-net maps it by its property name.
 */
using System;
using System.Text;
using AlteTia.Core.Resources;
using SQLite;

namespace AlteTia.Core.Model.Data
{
	[Table("map_lines")]
	public class MapLine : ProgressBaseModel, IModeFiltered
	{
		[Column("map")]
		public string Map { get; set; }

		[Column("type")]
		public string Type { get; set; }

		[Column("start_long")]
		public double StartLongitude { get; set; }

		[Column("start_lat")]
		public double StartLatitude { get; set; }

		[Column("end_long")]
		public double EndLongitude { get; set; }

		[Column("end_lat")]
		public double EndLatitude { get; set; }

		[Column("mode")]
		public string Mode { get; set; }

		public string Color { get; set; }

		/// <summary>
		/// Search text is the inherited name, the localized map and mode names and the type, one
		/// per line, with the name repeated at the end when requested.
		/// </summary>
		protected override string GetFilterRelevantContent(bool repeatName)
		{
			var builder = new StringBuilder();
			builder.AppendLine(Name);
			builder.AppendLine(AppResources.ResourceManager.GetString($"MapName_{Map}"));
			builder.AppendLine(AppResources.ResourceManager.GetString($"ActiveMode_{Mode}_Name"));
			builder.AppendLine(Type);

			if (repeatName)
				builder.AppendLine(Name);

			return builder.ToString();
		}
	}
}
