// Stand-in for LotusAPI.Data: a table of named columns whose rows are kept in a file, one JSON object a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace LotusAPI.Data
{
    public class Row
    {
        readonly List<string> columns;

        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public Row(List<string> columns) { this.columns = columns; }

        public object this[string column]
        {
            set
            {
                if (!columns.Contains(column)) throw new ArgumentException($"No column '{column}'.");
                Values[column] = value;
            }
        }
    }

    public class Table
    {
        public string FilePath { get; }
        public List<string> Columns { get; }

        public Table(string path, IEnumerable<string> columns)
        {
            FilePath = path;
            Columns = columns.ToList();
        }

        public Row NewRow() => new Row(Columns);

        public void InsertRow(Row row)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.AppendAllText(FilePath, JsonConvert.SerializeObject(row.Values) + "\n");
        }

        public int Count() => File.Exists(FilePath) ? File.ReadLines(FilePath).Count(l => l.Trim() != "") : 0;
    }
}
