// Stand-in for LumenWorks.Framework.IO.Csv.CsvReader (stubs/LumenWorks), handing on to CsvHelper; only what the project calls.
using System.Collections;
using System.Globalization;
using CsvHelper;
using CsvHelper.Configuration;

namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// Reads comma-separated records from a text reader, quoted fields included; with hasHeaders the first
    /// record gives the field headers and the enumeration yields the records after it.
    /// </summary>
    public class CsvReader : IEnumerable<string[]>, IDisposable
    {
        private readonly CsvParser parser;
        private readonly bool hasHeaders;
        private string[] headers;
        private bool headersRead;

        public CsvReader(TextReader reader, bool hasHeaders)
        {
            parser = new CsvParser(reader, new CsvConfiguration(CultureInfo.InvariantCulture));
            this.hasHeaders = hasHeaders;
        }

        public string[] GetFieldHeaders()
        {
            ReadHeaders();
            return headers ?? Array.Empty<string>();
        }

        private void ReadHeaders()
        {
            if (headersRead) return;
            headersRead = true;
            if (hasHeaders && parser.Read()) headers = parser.Record;
        }

        public IEnumerator<string[]> GetEnumerator()
        {
            ReadHeaders();
            while (parser.Read()) yield return parser.Record;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() => parser.Dispose();
    }
}
