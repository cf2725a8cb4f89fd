/*
 * Splits a multi-line troubleshooting text into one general section and a list of explicit
 * sections. FromString creates a fresh instance, resets the section index and feeds each line from
 * a StringReader to ProcessLine. Blank lines are skipped. Preface lines are held until the next
 * header. Header lines open a new explicit section and attach that held preface. All other lines
 * are appended to the current section. The first content line also becomes Title. ExplicitSections
 * and SectionPrefaces grow together, so they keep equal length.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace Dorrivan.DeviceAppEvo.Views.Troubleshooting
{
    public class DeviceErrorSection
    {
        /// <summary>
        /// -1 means lines go to GeneralSection; 0 and above index into ExplicitSections and
        /// SectionPrefaces.
        /// </summary>
        private int _currentSectionIndex = -1;
        /// <summary>
        /// A preface waits here until a header consumes it; a second preface before a header
        /// overwrites the first, and one with no later header is never stored.
        /// </summary>
        private string _sectionPreface = string.Empty;

        public List<string> ExplicitSections { get; private set; } = new List<string>();

        public List<string> SectionPrefaces { get; private set; } = new List<string>();

        public string GeneralSection { get; private set; } = string.Empty;

        public string Title { get; private set; }

        private bool HasTitle
        {
            get => !string.IsNullOrWhiteSpace( Title );
        }

        private bool IsInGeneralSection
        {
            get => _currentSectionIndex == -1;
        }

        public static DeviceErrorSection FromString( string text )
        {
            var section = new DeviceErrorSection();

            section.ParseSection( text );

            return section;
        }

        private static string AppendString( string originalString, string stringToAppend )
        {
            // Paragraphs are joined by a blank line, e.g. "A" then "B" gives "A\r\n\r\nB"; a
            // whitespace-only original is replaced, not kept.
            return string.IsNullOrWhiteSpace( originalString ) ? stringToAppend : $"{originalString}\r\n\r\n{stringToAppend}";
        }

        private static List<string> ExpandToSize( List<string> list, int size )
        {
            // Pads the given list in place with empty strings so that index size - 1 is valid.
            while( list.Count < size )
                list.Add( string.Empty );

            return list;
        }

        private static bool IsSectionHeader( string line )
        {
            // Matches lines such as "a)", "to b)  " or "zu c)"; the letter itself is not used,
            // since sections are numbered in the order headers appear.
            return Regex.IsMatch( line, "^(zu |to )?[a-z]\\)[ ]*$" );
        }

        private static bool IsSectionPreface( string line )
        {
            // Case-sensitive prefix check, including the trailing space.
            return line.StartsWith( "Bei " ) || line.StartsWith( "When " ) || line.StartsWith( "With " );
        }

        private void AddToExplicitSection( string line )
        {
            ExplicitSections[_currentSectionIndex] = AppendString( ExplicitSections[_currentSectionIndex], line );
        }

        private void AddToGeneralSection( string line )
        {
            GeneralSection = AppendString( GeneralSection, line );
        }

        private bool GetCanReadLine( System.IO.StringReader stringReader )
        {
            // Peek returns -1 only at the end, so ReadLine in the loop never yields null.
            return !( stringReader.Peek() == -1 );
        }

        private string GetNextLine( System.IO.StringReader stringReader )
        {
            return stringReader.ReadLine();
        }

        private void MoveToNextSection()
        {
            _currentSectionIndex++;

            ExplicitSections = ExpandToSize( ExplicitSections, _currentSectionIndex + 1 );
            SectionPrefaces = ExpandToSize( SectionPrefaces, _currentSectionIndex + 1 );

            SectionPrefaces[_currentSectionIndex] = _sectionPreface;
            _sectionPreface = string.Empty;
        }

        private void ParseSection( string section )
        {
            ResetCurrentSection();

            using( var reader = new System.IO.StringReader( section ) )
                ProcessAllLines( reader );
        }

        private void ProcessAllLines( System.IO.StringReader stringReader )
        {
            while( GetCanReadLine( stringReader ) )
            {
                string line = GetNextLine( stringReader );

                ProcessLine( line );
            }
        }

        private void ProcessLine( string line )
        {
            // Empty lines only separate text; spacing is rebuilt by AppendString.
            if( string.IsNullOrWhiteSpace( line ) )
                return;

            if( IsSectionPreface( line ) )
            {
                StoreSectionPreface( line );

                return;
            }

            if( IsSectionHeader( line ) )
            {
                MoveToNextSection();

                return;
            }

            AddToCurrentSection( line );
        }

        private void StoreSectionPreface( string line )
        {
            _sectionPreface = line;
        }

        private void AddToCurrentSection( string line )
        {
            // Title is the first content line of whichever section it falls in, and it is still
            // appended to that section below.
            if( !HasTitle )
                Title = line;

            if( IsInGeneralSection )
            {
                AddToGeneralSection( line );

                return;
            }

            AddToExplicitSection( line );
        }

        private void ResetCurrentSection()
        {
            // Only the index is reset; lists, Title and any held preface keep their contents.
            _currentSectionIndex = -1;
        }
    }
}
