/*
 * Writes delimited rows to a UTF-8 file: each value is quoted when needed and followed by the
 * current culture's list separator, and EndLine ends the row.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Dorrivan.Libs.Csv.Writer
{
    public class CsvWriter : IDisposable
    {
        private readonly TextWriter _textWriter;
        /// <summary>
        /// Captured at construction, so later culture changes don't affect this writer.
        /// </summary>
        private readonly string _listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        public CsvWriter(string filepath, bool append = false) =>
            _textWriter = new StreamWriter(filepath, append, Encoding.UTF8);

        public void WriteValue(object value) =>
            _textWriter.Write(Quote(value) + _listSeparator);

        private string Quote(object value)
        {
            // Null writes an empty field.
            var text = value?.ToString() ?? string.Empty;
            if (text.Contains(_listSeparator) || text.Contains("\"") || text.Contains("\n") || text.Contains("\r"))
            {
                // Inner quotes are doubled: a"b becomes "a""b".
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            }

            return text;
        }

        public void EndLine() =>
            _textWriter.Write(Environment.NewLine);

        public void Dispose() =>
            _textWriter.Dispose();
    }
}
