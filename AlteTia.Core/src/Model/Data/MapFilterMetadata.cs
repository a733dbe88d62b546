/*
 * Row types for the filter setup tables: which type belongs to which group, with its position and
 * boolean default; the order and title visibility of each group; special filters with a string
 * default; and the allowed values per special filter type.
 */
using SQLite;

namespace AlteTia.Core.Model.Data
{
	[Table("map_filter_groups")]
	public class MapFilterGroup : BaseModel
	{
		[Column("group_key")]
		public string GroupKey { get; set; }

		[Column("type")]
		public string Type { get; set; }

		[Column("type_order")]
		public int TypeOrder { get; set; }

		[Column("default_value")]
		public bool DefaultValue { get; set; }
	}

	[Table("map_filter_groups_order")]
	public class MapFilterGroupsOrder : BaseModel
	{
		[Column("group_key")]
		public string GroupKey { get; set; }

		[Column("group_order")]
		public int GroupOrder { get; set; }

		[Column("show_title")]
		public bool ShowTitle { get; set; }
	}

	[Table("map_filter_special")]
	public class MapFilterSpecial : BaseModel
	{
		[Column("type")]
		public string Type { get; set; }

		[Column("key")]
		public string Key { get; set; }

		/// <summary>
		/// Stored as text, unlike the boolean default of MapFilterGroup.
		/// </summary>
		[Column("default_value")]
		public string DefaultValue { get; set; }
	}

	[Table("map_filter_special_values")]
	public class MapFilterSpecialValues : BaseModel
	{
		[Column("type")]
		public string Type { get; set; }

		[Column("value")]
		public string Value { get; set; }
	}
}
