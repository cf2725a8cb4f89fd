/*
 * Represents a language with an optional display name and a default flag, built through Create,
 * CreateDefault or Parse; Parse never sets the default flag.
 */
using System;
using System.Text.RegularExpressions;


namespace Dorrivan.Libs.App.Globalization.Contracts
{
    public class Locale
    {
        private Locale(string language, string name, bool isDefault = false)
        {
            Name = name;
            // Language must not be null; name may stay null.
            Language = language ?? throw new ArgumentNullException(nameof(language));
            IsDefault = isDefault;
        }


        public bool IsDefault { get; }

        public string Language { get; }

        public string Name { get; }


        public static Locale Create(string language, string name = null)
        {
            return new Locale(language, name, false);
        }


        public static Locale CreateDefault(string language, string name = null)
        {
            return new Locale(language, name, true);
        }


        public static Locale Parse(string s)
        {
            // Example: "de-DE (Deutsch)" yields language "de" and name "Deutsch"; the region is
            // matched but not kept, and text after the match is ignored because only the start is
            // anchored.
            var match = Regex.Match(s, @"^([A-Za-z]+)(-([A-Za-z]+))?( \(([\p{L}\-\s()]*)\))?");

            if (match.Success)
            {
                var language = match.Groups[1].Value;
                var name = GetGroupValueOrNull(match, 5);

                return new Locale(language, name);
            }

            throw new ArgumentException("String could not be parsed.");
        }

        private static string GetGroupValueOrNull(Match match, int groupNum)
        {
            string value = null;
            
            // Unmatched or whitespace-only groups give null, so "de ( )" has no name.
            if (!string.IsNullOrWhiteSpace(match.Groups[groupNum].Value))
            {
                value = match.Groups[groupNum].Value;
            }

            return value;
        }
    }
}
