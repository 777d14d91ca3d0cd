/*
 * Turns CSV text into a list of objects of type T by filling T's public properties from each row's
 * columns, then passes the list to a callback. ParseCSV does the work through Loom on a worker
 * thread and hands the list to the main thread, while ParseCSVWithoutThread does the same on the
 * caller's thread. Both skip the header line, split each row with SplitCsvLine and convert each
 * cell with SetObjectPropertyValue. Parsing stops at the first row whose column count differs from
 * the property count, and the callback still receives the rows built up to that point.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Linq;
using System.Text.RegularExpressions;
using QUADETRA.QUADETRALoom;
using QUADETRA.QUADETRALogger;


namespace QUADETRA.QUADETRATallador
{
    public class CSVParser
    {
        /// <summary>
        /// Receives the parsed rows. The list may be partial or empty, but every call in this class
        /// passes a non-null list.
        /// </summary>
        public delegate void OnCSVParsed<T>(List<T> dbObjectList);


        // parses on a separate thread and returns the result on the main thread
        public static void ParseCSV<T>(string csvData, OnCSVParsed<T> callback) where T : new()
        {
            // With no callback nothing is parsed, since the result would have nowhere to go.
            if (callback == null)
            {
                return;
            }

            Loom.StartSingleThread(() =>
            {
                List<T> dbObjectList = new List<T>();
                Type objectType = typeof(T);
                // Columns are assigned to properties by position in this array, and the header's
                // names are never read. The CSV column order must therefore match the property
                // order returned here.
                PropertyInfo[] props = objectType.GetProperties();

                StringReader stringReader = new StringReader(csvData);
                string line;

                // The first line is a header line
                if ((line = stringReader.ReadLine()) == null)
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(dbObjectList);
                    });
                    return;
                }

                while ((line = stringReader.ReadLine()) != null)
                {
                    List<string> splittedCsvLine = SplitCsvLine(line);

                    // A blank line splits into one empty cell. For a type with more than one
                    // property it ends parsing here like any other mismatch, and later lines are
                    // not read.
                    if (splittedCsvLine.Count != props.Length)
                    {
                        Logger.e(Logger.Type.DB, string.Format("Number of columns in CSV ({0}) differ from {1} table ({2})", splittedCsvLine.Count, typeof(T).ToString(), props.Length));
                        // This is break rather than return, so the callback below still runs with
                        // the rows already added.
                        break;
                    }

                    // For reference types default(T) is null, so a new T is made; for value types
                    // the default is boxed once, so every property setter works on the same copy.
                    object dbObject = default(T) != null ? default(T) : new T();
                    for (int i = 0; i < props.Length; i++)
                    {
                        try
                        {
                            SetObjectPropertyValue(props[i], dbObject, splittedCsvLine[i]);
                        }
                        catch (Exception)
                        {
                            // A conversion failure ends the whole parse, not just this row. The
                            // callback gets the rows added before this one and the method returns.
                            Logger.e(Logger.Type.DB, "Recognized uncompatiable column type in table " + typeof(T).ToString() + "'s CSV");
                            Loom.DispatchToMainThread(() =>
                            {
                                callback(dbObjectList);
                            });
                            return;
                        }
                    }
                    dbObjectList.Add((T)dbObject);
                }

                // Runs the callback directly when already on the main thread, and otherwise queues
                // it there through Loom.
                if (Loom.CheckIfMainThread())
                {
                    callback(dbObjectList);
                }
                else
                {
                    Loom.DispatchToMainThread(() =>
                    {
                        callback(dbObjectList);
                    });
                }
            }, ThreadPriority.Normal, true);
        }


        // sync version to be run on main thread
        public static void ParseCSVWithoutThread<T>(string csvData, OnCSVParsed<T> callback) where T : new()
        {
            // As in ParseCSV, a missing callback means nothing is parsed.
            if (callback == null)
            {
                return;
            }

            List<T> dbObjectList = new List<T>();
            Type objectType = typeof(T);
            PropertyInfo[] props = objectType.GetProperties();

            StringReader stringReader = new StringReader(csvData);
            string line;
            // The first line is a header line
            if ((line = stringReader.ReadLine()) == null)
            {
                callback(dbObjectList);
                return;
            }

            while ((line = stringReader.ReadLine()) != null)
            {
                List<string> splittedCsvLine = SplitCsvLine(line);

                if (splittedCsvLine.Count != props.Length)
                {
                    Logger.e(Logger.Type.DB, string.Format("Number of columns in CSV ({0}) differ from {1} table ({2})", splittedCsvLine.Count, typeof(T).ToString(), props.Length));
                    break;
                }

                object dbObject = default(T) != null ? default(T) : new T();
                for (int i = 0; i < props.Length; i++)
                {
                    // There is no try here, unlike in ParseCSV. A conversion exception propagates
                    // to the caller and the callback is not called.
                    SetObjectPropertyValue(props[i], dbObject, splittedCsvLine[i]);
                }
                dbObjectList.Add((T)dbObject);
            }

            callback(dbObjectList);
        }


        /// <summary>
        /// Splits on each comma or tab outside double quotes. The lookahead accepts a separator
        /// only if the rest of the line is made of unquoted characters and whole quoted runs. Each
        /// cell then has doubled quotes turned into single ones, and one leading and one trailing
        /// quote removed. For 1,"a, b",x the comma inside the quotes is followed by an unmatched
        /// quote, so the cells are 1, a, b as one cell, and x.
        /// </summary>
        private static List<string> SplitCsvLine(string line)
        {
            return Regex.Split(line, @"[\t,](?=(?:[^""]|""[^""]*"")*$)")
                    .Select(s => Regex.Replace(s.Replace(@"""""", @""""), @"^""|""$", string.Empty))
                    .ToList();
        }


        /// <summary>
        /// Chooses a conversion by the property's TypeCode and sets the value with reflection.
        /// Parse exceptions go up to the caller. An empty cell throws for the numeric, char, bool
        /// and DateTime cases but becomes an empty string for a string property.
        /// </summary>
        private static void SetObjectPropertyValue(PropertyInfo property, object obj, object value)
        {
            TypeCode typecode = Type.GetTypeCode(property.PropertyType);

            switch (typecode)
            {
                case TypeCode.Int16:
                    // Integer types are parsed with the current culture and the default integer
                    // style, so a cell such as 1.5 or 1,000 throws.
                    property.SetValue(obj, Int16.Parse(value.ToString()), null);
                    break;

                case TypeCode.Int32:
                    property.SetValue(obj, Int32.Parse(value.ToString()), null);
                    break;

                case TypeCode.Int64:
                    property.SetValue(obj, Int64.Parse(value.ToString()), null);
                    break;

                case TypeCode.Single:
                    // The invariant culture makes the decimal separator a dot whatever the device
                    // locale, so 1.5 reads as 1.5.
                    property.SetValue(obj, float.Parse(value.ToString(), CultureInfo.InvariantCulture), null);
                    break;

                case TypeCode.Double:
                    property.SetValue(obj, Double.Parse(value.ToString(), CultureInfo.InvariantCulture), null);
                    break;

                case TypeCode.String:
                    property.SetValue(obj, value.ToString(), null);
                    break;

                case TypeCode.Char:
                    // char.Parse needs exactly one character, so an empty or longer cell throws.
                    property.SetValue(obj, char.Parse(value.ToString()), null);
                    break;

                case TypeCode.Boolean:
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Decimal:
                case TypeCode.DateTime:
                    // Convert.ChangeType with the invariant culture covers these remaining types.
                    // For Boolean the cell must read true or false in any letter case, so 1 or 0
                    // throws.
                    property.SetValue(obj, Convert.ChangeType(value, typecode, CultureInfo.InvariantCulture), null);
                    break;

                // Types not listed, such as nullable or class properties, are set to null.
                default:
                    property.SetValue(obj, null, null);
                    break;
            }
        }
    }
}
