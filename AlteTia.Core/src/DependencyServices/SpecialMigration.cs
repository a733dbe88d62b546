/*
 * Pairs a title with the action to run for it. Both are stored as given and cannot be changed
 * afterwards.
 */
using System;

namespace AlteTia.Core.DependencyServices
{
    public class SpecialMigration
    {
        public string Title { get; }

        public Action Method { get; }

        public SpecialMigration(string title, Action method)
        {
            Title = title;
            Method = method;
        }
    }
}
