using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Brabenia.TimeCard.Import
{
    /// <summary>
    /// Reads a text file of rows into entities: the first line names the columns, each further line holds
    /// one row, its fields separated by ';'. Each importer turns a row into one entity of <typeparamref name="T"/>
    /// (or none); a row it can't read stops the import with the file name and line number.
    /// </summary>
    public abstract class Import<T> where T : class
    {
        public const char Separator = ';';

        /// <summary>The absolute or relative path of the file.</summary>
        public string FileName { get; private set; }

        /// <summary>The entities read by the last LoadFromFile, in the order of the file.</summary>
        public List<T> list { get; private set; }

        protected Import(string fileName)
        {
            FileName = fileName;
            list = new List<T>();
        }

        /// <summary>Reads the file as UTF-8.</summary>
        public void LoadFromFile()
        {
            LoadFromFile(Encoding.UTF8);
        }

        public void LoadFromFile(Encoding encoding)
        {
            list.Clear();
            using (var reader = new StreamReader(FileName, encoding))
            {
                // the column names
                string line = reader.ReadLine();
                int lineNo = 1;
                while (!IsComplete && (line = reader.ReadLine()) != null)
                {
                    lineNo++;
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    string[] fields = line.Split(Separator).Select(f => f.Trim()).ToArray();
                    T item;
                    try
                    {
                        item = ReadRow(fields);
                    }
                    catch (FormatException e)
                    {
                        throw new FormatException(string.Format("{0}, Zeile {1}: {2}", Path.GetFileName(FileName), lineNo, e.Message), e);
                    }
                    if (item != null)
                        list.Add(item);
                }
            }
        }

        /// <summary>True once the importer has read all that it was asked for; the rest of the file is not read.</summary>
        protected virtual bool IsComplete => false;

        /// <summary>The entity of one row; null skips the row.</summary>
        protected abstract T ReadRow(string[] fields);

        /// <summary>The field at index, null when the row has none or it is empty.</summary>
        protected static string Field(string[] fields, int index)
        {
            return index < fields.Length && fields[index].Length > 0 ? fields[index] : null;
        }

        protected static string Required(string[] fields, int index, string column)
        {
            return Field(fields, index) ?? throw new FormatException(string.Format("Spalte {0} fehlt.", column));
        }

        /// <summary>A date written as dd.MM.yyyy; null when the field is empty.</summary>
        protected static DateTime? Date(string[] fields, int index, string column)
        {
            string value = Field(fields, index);
            if (value == null)
                return null;
            DateTime date;
            if (!DateTime.TryParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                throw new FormatException(string.Format("Spalte {0}: '{1}' ist kein Datum (TT.MM.JJJJ).", column, value));
            return date;
        }

        /// <summary>A member of the enum by its name; the default when the field is empty.</summary>
        protected static TEnum Member<TEnum>(string[] fields, int index, string column, TEnum defaultValue) where TEnum : struct
        {
            string value = Field(fields, index);
            if (value == null)
                return defaultValue;
            TEnum member;
            if (!System.Enum.TryParse(value, true, out member) || !System.Enum.IsDefined(typeof(TEnum), member))
                throw new FormatException(string.Format("Spalte {0}: '{1}' ist unbekannt.", column, value));
            return member;
        }
    }
}
