/*
 * The whole file is parsed once, in the constructor, by reflection: each header name picks a
 * public field of T, and each cell is converted to that field's type. Get and GetLineCount only
 * read the finished list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace DataPipeline.DesignData
{
    /// <summary>
    /// Rows of one design table, read from Resources/DesignData/&lt;type name&gt;.csv: the header row
    /// names the fields, values use the invariant culture, rows keep the file's order.
    /// </summary>
    public class RoData<T> where T : new()
    {
        private readonly List<T> _rows = new List<T>();

        public RoData()
        {
            string path = "DesignData/" + typeof(T).Name;
            TextAsset file = Resources.Load<TextAsset>(path);
            // A missing file logs an error and leaves the table empty, so GetLineCount gives 0.
            if (file == null)
            {
                Debug.LogError("Design table " + path + " is missing");
                return;
            }

            string[] lines = file.text.Replace("\r", "").Split('\n');
            string[] header = lines[0].Split(',');
            var fields = new FieldInfo[header.Length];
            for (int i = 0; i < header.Length; i++)
            {
                // Names are trimmed and matched case sensitively; a header with no such field
                // throws before any row is read.
                fields[i] = typeof(T).GetField(header[i].Trim());
                if (fields[i] == null)
                {
                    throw new FormatException(path + ": " + typeof(T).Name + " has no field " + header[i]);
                }
            }

            for (int l = 1; l < lines.Length; l++)
            {
                if (lines[l].Trim().Length == 0)
                {
                    continue;
                }
                // Cells are split on every comma with no quoting, so a text value cannot hold a
                // comma.
                string[] cells = lines[l].Split(',');
                var row = new T();
                // With header A,B,C the row 5,7 sets A and B, and C keeps its default; extra cells
                // are ignored.
                for (int i = 0; i < fields.Length && i < cells.Length; i++)
                {
                    fields[i].SetValue(row, Parse(cells[i].Trim(), fields[i].FieldType));
                }
                _rows.Add(row);
            }
        }

        private static object Parse(string value, Type type)
        {
            if (type == typeof(string))
            {
                return value;
            }
            if (type == typeof(bool))
            {
                // Only 1 or true in any case gives true; 0, yes or an empty cell give false.
                return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            }
            // With the invariant culture, 1.5 reads as one and a half on every device; an empty
            // numeric cell throws FormatException.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public int GetLineCount()
        {
            return _rows.Count;
        }

        public T Get(int index)
        {
            return _rows[index];
        }
    }
}
