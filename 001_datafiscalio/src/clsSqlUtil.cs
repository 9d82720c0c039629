using System;

namespace data.fiscal.io
{
	internal static class clsSqlUtil
	{
		// Doubles single quotes so a value can be placed inside a SQL string literal
		internal static String funcEscape(String pValue)
		{
			// A null value passes through as null; only the single quote is doubled, so LIKE
			// wildcards in the value still act as wildcards.
			return pValue?.Replace("'", "''");
		}
	}
}
