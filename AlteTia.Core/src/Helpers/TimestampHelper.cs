/*
 * Returns the current UTC time in whole Unix seconds, as an unsigned value.
 */
using System;

namespace AlteTia.Core.Helpers
{
    public static class TimestampHelper
    {
        public static ulong GetCurrentUnixTimestamp() => (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
