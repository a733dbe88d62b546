using System.Linq;

namespace AlteTia.Core.Model.Data
{
    /// <summary>
    /// A sponsor from the backend with one entry per sponsored purchase.
    /// </summary>
    public class Sponsor
    {
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public SponsorEntry[] Data { get; set; }
        public double Value => Data?.Sum(e => e.Value) ?? 0;
    }

    /// <summary>
    /// One purchase: the app's bundle id and the amount.
    /// </summary>
    public class SponsorEntry
    {
        public string App { get; set; }
        public double Value { get; set; }
    }
}
