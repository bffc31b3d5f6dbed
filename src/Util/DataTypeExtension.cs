/*
 * Maps a tabular DataType to a display name from Strings. Any type not listed falls back to the
 * enum's own text.
 */
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Util {
	public static class DataTypeExtension {
		public static string GetName(this DataType dataType) {
			return dataType switch {
				DataType.Int64 => Strings.Integer,
				DataType.Decimal => Strings.Decimal,
				DataType.Double => Strings.Double,
				DataType.Boolean => Strings.TrueFalse,
				DataType.String => Strings.String,
				DataType.DateTime => Strings.DateTime,
				DataType.Binary => Strings.Binary,
				DataType.Variant => Strings.Variant,
				_ => $"{dataType}",
			};
		}
	}
}
