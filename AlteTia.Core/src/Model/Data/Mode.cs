/*
 * Row of modes whose stored name is a key resolved through GetResourceText on each read.
 */
using SQLite;

namespace AlteTia.Core.Model.Data
{
	[Table("modes")]
	public class Mode : ResourceBaseModel
	{
		[Column("key")]
		public string Key { get; set; }

		private string _name;
		[Column("name")]
		public string Name { get => GetResourceText(_name); set => _name = value; }
	}
}
