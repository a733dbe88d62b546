/*
 * Immutable pair of a level source and whether that level is selected.
 */
namespace AlteTia.Core.Model.Data
{
	public class MapLevel
	{
		public string Source { get; }
        public bool Selected { get; }

        public MapLevel(string source, bool selected)
		{
			Source = source;
            Selected = selected;
        }
    }
}
