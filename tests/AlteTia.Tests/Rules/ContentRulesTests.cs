/*
 * Pins down behaviour that the reference content depends on, by building model objects and view
 * models directly and checking their derived properties. The properties covered are the enemy
 * category sort key, the leaderboard row texts and icons, and guide text lookup and locking. The
 * guide test changes the process culture and restores it in a finally block, so later tests run in
 * their usual culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Repositories;
using AlteTia.Core.ViewModels;
using AlteTia.Tests.Data;
using Xunit;

namespace AlteTia.Tests.Rules
{
    /// <summary>
    /// Rules the reference content rests on: enemy category order, leaderboard rows, guide files.
    /// </summary>
    public sealed class ContentRulesTests
    {
        [Fact]
        public void EnemyCategoriesSortByTheirFirstBytesWithOtherLast()
        {
            // Each group holds a single enemy, so the group's category is that enemy's category.
            EnemyGroup Group(string category) => new EnemyGroup { new Enemy { Category = category } };

            var order = new[] { "DB_ENEMIES_OTHER_CATEGORY", "Beasts", "Ab", "Bats" }.Select(Group).OrderBy(g => g.CategoryOrder).Select(g => g.Category);

            // The DB_ENEMIES_OTHER_CATEGORY key is expected to come out as "Other" and to sort
            // after the rest. "Bats" is expected before "Beasts", since 'a' comes before 'e' at
            // their second letter.
            Assert.Equal(new[] { "Ab", "Bats", "Beasts", "Other" }, order);
        }

        [Fact]
        public void LeaderboardRowsShowTimeAgeAndPlace()
        {
            // RunDate is a date with no time of day, set daysAgo days before now; place defaults
            // to "4", which is not a top place.
            SpeedrunEntryWrapperViewModel Row(string time, int daysAgo, string place = "4") => new SpeedrunEntryWrapperViewModel(new SpeedrunEntry
            {
                Time = time == null ? (TimeSpan?)null : TimeSpan.Parse(time, CultureInfo.InvariantCulture),
                RunDate = DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd"),
                Place = place
            });

            // One hour is expected as 60 minutes, so minutes are not carried over into hours.
            Assert.Equal("60m 00s 000ms", Row("01:00:00", 0).Time);
            Assert.Equal("Unknown", Row(null, 0).Time);
            // 800 days is expected to read as 2 years, 400 as 1 year and 100 as 3 months.
            Assert.Equal("2 years ago", Row(null, 800).Date);
            Assert.Equal("1 year ago", Row(null, 400).Date);
            Assert.Equal("3 months ago", Row(null, 100).Date);
            // The pattern accepts either 10 or 11 days.
            Assert.Matches("^1[01] days ago$", Row(null, 10).Date);
            // Place "1" gets its own icon, while the default place "4" falls to the RankOther
            // icon.
            Assert.Equal("Sponsor_Rank1.png", Row(null, 0, "1").PlacementIcon);
            Assert.Equal("Sponsor_RankOther.png", Row(null, 0).PlacementIcon);
        }

        [Fact]
        public void GuideFallsBackToItsUnlocalisedFileAndMarksALock()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // German is set so that the guide has no file for the current culture.
                CultureInfo.CurrentCulture = new CultureInfo("de");
                var guide = new Guide { ContentFile = "BeginnersGuide", Title = "DB_GUIDES_BEGINNERSGUIDE_TITLE" };

                // The content is still expected to load, from the BeginnersGuide file without a
                // culture.
                Assert.Contains("\"resx:DB_GUIDES_BEGINNERSGUIDE_TITLE\"", guide.Content);
                // A guide whose file does not exist is expected to give null content rather than
                // throw.
                Assert.Null(new Guide { ContentFile = "Missing" }.Content);
                guide.IsLocked = true;
                // Locking is expected to append a space and a lock sign to the title, which here
                // reads in English.
                Assert.Equal("Beginner's guide 🔒", guide.Title);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
