/*
 * Wraps one SpeedrunEntry for display, turning its raw place, time and run date into an icon file
 * name, a margin, a duration string and a relative age string. Each property is recomputed from
 * the Entry given to the constructor on every read, so nothing is cached and no change
 * notification is raised.
 */
using System;
using Xamarin.Forms;
using AlteTia.Core.Model.Data;
using AlteTia.Core.Resources;

namespace AlteTia.Core.ViewModels
{
    public class SpeedrunEntryWrapperViewModel
    {
        public string PlacementIcon
        {
            get
            {
                // Place is compared as a string, so only exactly "1", "2" and "3" get their own
                // icon; any other value, including null, falls to the shared icon.
                switch (Entry.Place)
                {
                    case "1": return "Sponsor_Rank1.png";
                    case "2": return "Sponsor_Rank2.png";
                    case "3": return "Sponsor_Rank3.png";
                    default: return "Sponsor_RankOther.png";
                }
            }
        }

        public Thickness PlacementOffset
        {
            get
            {
                // A bottom margin of 10 is applied whenever an icon name is present.
                if (string.IsNullOrEmpty(PlacementIcon))
                {
                    return new Thickness(0);
                }

                return new Thickness(0, 0, 0, 10);
            }
        }

        public SpeedrunEntry Entry { get; }

        public string Time
        {
            get
            {
                if(Entry.Time == null)
                {
                    return "Unknown";
                }

                // Runs of one hour or less use total minutes, so exactly 1h shows as "60m 00s
                // 000ms", while 1h30m5s takes the hours branch as "1h 30m 05s".
                if (Entry.Time.Value.TotalHours <= 1)
                {
                    return string.Format("{0:D2}m {1:D2}s {2:D3}ms",
                        (int)Entry.Time.Value.TotalMinutes,
                        Entry.Time.Value.Seconds,
                        Entry.Time.Value.Milliseconds);
                }
                else
                {
                    return string.Format("{0}h {1:D2}m {2:D2}s",
                        (int)Entry.Time.Value.TotalHours,
                        Entry.Time.Value.Minutes,
                        Entry.Time.Value.Seconds);
                }
            }
        }
        public string Date
        {
            get
            {
                // RunDate is parsed as a local date and subtracted from the local now;
                // Convert.ToInt32 rounds the day count to the nearest whole number rather than
                // truncating it.
                var time = DateTime.Now - DateTime.Parse(Entry.RunDate);
                var days = Convert.ToInt32(time.TotalDays);
                // Integer division picks the unit: 800 days gives 800/365 = 2 and the years
                // format, 729 days gives 1 and the single-year text, and 45 days gives 45/30 = 1
                // and the single-month text.
                if(days / 365 > 1)
                {
                    return string.Format(AppResources.SpeedrunEntryWrapperViewModel_Date_YearsAgo, days / 365);
                }
                else if (days / 365 == 1)
                {
                    return AppResources.SpeedrunEntryWrapperViewModel_Date_OneYearAgo;
                }
                else if (days / 30 > 1)
                {
                    return string.Format(AppResources.SpeedrunEntryWrapperViewModel_Date_MonthsAgo, days / 30);
                }
                else if (days / 30 == 1)
                {
                    return AppResources.SpeedrunEntryWrapperViewModel_Date_OneMonthAgo;
                }
                else if (days > 1)
                {
                    return string.Format(AppResources.SpeedrunEntryWrapperViewModel_Date_DaysAgo, days);
                }
                else if (days == 1)
                {
                    return AppResources.SpeedrunEntryWrapperViewModel_Date_OneDayAgo;
                }
                else
                {
                    // Reached when the rounded day count is zero or negative; hours are rounded
                    // the same way, and anything that rounds below one hour reads as just now.
                    var hours = Convert.ToInt32(time.TotalHours);
                    if(hours > 1)
                    {
                        return string.Format(AppResources.SpeedrunEntryWrapperViewModel_Date_HoursAgo, hours);
                    }
                    else if (hours == 1)
                    {
                        return AppResources.SpeedrunEntryWrapperViewModel_Date_OneHourAgo;
                    }

                    return AppResources.SpeedrunEntryWrapperViewModel_Date_JustNow;
                }
            }
        }

        public SpeedrunEntryWrapperViewModel(SpeedrunEntry entry)
        {
            Entry = entry;
        }

    }
}
