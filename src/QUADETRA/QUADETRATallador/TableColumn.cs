using System.Reflection;
using SQLite4Unity3d;
using System;

namespace QUADETRA.QUADETRATallador
{
	/// <summary>
	/// Describes one SQLite column taken from a property: its name, storage type, and whether it is
	/// the primary key.
	/// </summary>
	public class TableColumn
	{
		public const string ATTRIBUTE_PRIMARY_KEY = "primary";
		private const string SQLITE_DATA_TYPE_NULL = "null";
		private const string SQLITE_DATA_TYPE_INTEGER = "integer";
		private const string SQLITE_DATA_TYPE_REAL = "real";
		private const string SQLITE_DATA_TYPE_TEXT = "text";
		private const string SQLITE_DATA_TYPE_BLOB = "blob";

		public TableColumn(PropertyInfo refObjectPropertyInfo)
		{
			fieldName = refObjectPropertyInfo.Name;
			fieldDataType = getSqLiteDataType(refObjectPropertyInfo.PropertyType);
			// Inherited PrimaryKey attributes count as well.
			fieldAttribute = Attribute.IsDefined(refObjectPropertyInfo, typeof(PrimaryKeyAttribute), true) ? ATTRIBUTE_PRIMARY_KEY : string.Empty;
		}

		public string fieldName { get; set; }

		public string fieldDataType { get; set; }

		public string fieldAttribute { get; set; }

		/// <summary>
		/// Types are stored as the connection writes them: bool and whole numbers as integers,
		/// decimal as real, DateTime as text. Types not listed, such as nullable or class
		/// properties, map to "null"; the CHECK built from this then accepts only NULL values in
		/// that column.
		/// </summary>
		private string getSqLiteDataType(Type reflectionFieldType)
		{
			switch(Type.GetTypeCode(reflectionFieldType))
			{
				case TypeCode.Boolean:
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return SQLITE_DATA_TYPE_INTEGER;
				case TypeCode.Decimal:
					return SQLITE_DATA_TYPE_REAL;
				case TypeCode.DateTime:
					return SQLITE_DATA_TYPE_TEXT;
				case TypeCode.Int16:
					return SQLITE_DATA_TYPE_INTEGER;
				case TypeCode.Int32:
					return SQLITE_DATA_TYPE_INTEGER;
				case TypeCode.Int64:
					return SQLITE_DATA_TYPE_INTEGER;
				case TypeCode.Single:
					return SQLITE_DATA_TYPE_REAL;
				case TypeCode.Double:
					return SQLITE_DATA_TYPE_REAL;
				case TypeCode.String:
					return SQLITE_DATA_TYPE_TEXT;
				case TypeCode.Char:
					return SQLITE_DATA_TYPE_TEXT;
				default:
					return SQLITE_DATA_TYPE_NULL;
			}
		}
	}
}
