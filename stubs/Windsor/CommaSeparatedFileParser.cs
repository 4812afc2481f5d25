// Replaces Windsor.Commons.Core.CommaSeparatedFileParser (Windsor.Commons, which no registry here serves):
// a CSV reader whose first line names the columns; values are read by column name, one record per NextLine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Windsor.Commons.Core
{
    /// <summary>
    /// Reads comma separated records. A field in double quotes may hold commas, line breaks and
    /// doubled quotes (""). The header line is read on construction; blank lines are skipped.
    /// </summary>
    public class CommaSeparatedFileParser : IDisposable
    {
        private readonly TextReader reader;
        private readonly Dictionary<string, int> columns = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private List<string> fields;

        public CommaSeparatedFileParser(Stream stream) : this(stream, Encoding.UTF8) { }
        public CommaSeparatedFileParser(string path) : this(path, Encoding.UTF8) { }
        public CommaSeparatedFileParser(Stream stream, Encoding defaultEncoding) : this(stream, defaultEncoding, true) { }
        public CommaSeparatedFileParser(string path, Encoding defaultEncoding) : this(path, defaultEncoding, true) { }
        public CommaSeparatedFileParser(Stream stream, Encoding defaultEncoding, bool detectEncoding) : this(stream, defaultEncoding, detectEncoding, false) { }
        public CommaSeparatedFileParser(string path, Encoding defaultEncoding, bool detectEncoding)
            : this(new StreamReader(path, defaultEncoding, detectEncoding)) { }
        public CommaSeparatedFileParser(Stream stream, Encoding defaultEncoding, bool detectEncoding, bool leaveOpen)
            : this(new StreamReader(stream, defaultEncoding, detectEncoding, 1024, leaveOpen)) { }

        public CommaSeparatedFileParser(TextReader reader)
        {
            this.reader = reader;
            if (this.NextLine())
            {
                for (int i = 0; i < this.fields.Count; i++)
                {
                    if (!this.columns.ContainsKey(this.fields[i].Trim()))
                        this.columns.Add(this.fields[i].Trim(), i);
                }
            }
            this.fields = null;
        }

        /// <summary>Number of physical lines read so far (the header is line 1).</summary>
        public int LineNumber { get; private set; }

        /// <summary>Reads the next record; false at the end of the input.</summary>
        public bool NextLine()
        {
            string line;
            do
            {
                line = this.reader.ReadLine();
                if (line == null)
                {
                    this.fields = null;
                    return false;
                }
                this.LineNumber++;
            } while (line.Length == 0);

            this.fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            int i = 0;
            while (true)
            {
                if (i == line.Length)
                {
                    if (!quoted)
                        break;
                    // a quoted field goes on over the line break
                    string next = this.reader.ReadLine();
                    if (next == null)
                        break;
                    this.LineNumber++;
                    field.Append('\n');
                    line = next;
                    i = 0;
                    continue;
                }
                char c = line[i++];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i < line.Length && line[i] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    this.fields.Add(field.ToString());
                    field.Length = 0;
                }
                else
                    field.Append(c);
            }
            this.fields.Add(field.ToString());
            return true;
        }

        /// <summary>The current record's value under the column name; null if there is no such column.</summary>
        public string GetColumnString(string columnName)
        {
            int index;
            if (this.fields == null || !this.columns.TryGetValue(columnName, out index) || index >= this.fields.Count)
                return null;
            return this.fields[index];
        }

        public virtual T GetValue<T>(string columnName)
        {
            string value = this.GetColumnString(columnName);
            return string.IsNullOrEmpty(value) ? default(T) : this.ChangeType<T>(value);
        }

        protected virtual T ChangeType<T>(string strValue)
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(strValue, type, CultureInfo.InvariantCulture);
        }

        public void Dispose()
        {
            this.reader.Dispose();
        }
    }
}
