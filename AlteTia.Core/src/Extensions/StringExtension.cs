/*
 * Provides string helpers for keeping only capital letters, UTF-8 base64 round trips, number
 * checks and version parsing.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace AlteTia.Core.Extensions
{
    public static class StringExtension
    {
        public static string OnlyUpperCaseLatters(this string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                // Removes everything except A to Z; for example, "Ab C1D" gives "ACD". Null or
                // empty input is returned as is.
                return Regex.Replace(input, "[^A-Z]+", string.Empty);
            }
            return input;
        }

        public static string Base64Encode(this string plainText)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(this string base64EncodedData)
        {
            // Text that is not valid base64 throws FormatException.
            byte[] base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        public static bool IsInteger(this string input)
        {
            return int.TryParse(input, out _);
        }

        public static bool IsNumeric(this string input)
        {
            // Parsing uses the current culture, so how separators are read depends on the device
            // settings.
            return double.TryParse(input, out _);
        }

        public static int GetInteger(this string input)
        {
            // Unparsable text gives 0, so "abc" and "0" return the same result.
            return int.TryParse(input, out int result) ? result : 0;
        }

        public static double GetNumeric(this string input)
        {
            return double.TryParse(input, out double result) ? result : 0d;
        }

        public static Version AsVersion(this string input)
        {
            Match match = Regex.Match(input, @"(?<major>\d+)(\.(?<minor>\d+))?(\.(?<build>\d+))?((\.|\s*\()(?<revision>\d+)\)?)?");

            if (match.Success)
            {
                int.TryParse(match.Groups["major"]?.Value, out int major);
                int.TryParse(match.Groups["minor"]?.Value, out int minor);
                int.TryParse(match.Groups["build"]?.Value, out int build);
                int.TryParse(match.Groups["revision"]?.Value, out int revision);

                return new Version(major, minor, build, revision);
            }

            return new Version();
        }
    }
}
