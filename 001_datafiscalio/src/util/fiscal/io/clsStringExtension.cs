/*
 * Exposes the clsFunction helpers as extension methods on strings and objects, and reads the
 * fields of a 44-digit fiscal document access key at the fixed offsets of the layout listed above
 * funcGetDFeModel. The serie and number pass through funcGetNumber to lose leading zeros, and
 * funcGetDateFromDocKey builds a date from the year and month readers. With the key
 * 35240112345678000195550010000012341000012345 the readers give model 55, funcGetDFeIdent
 * 12345678000195, serie 1, number 1234, year 2024, month 01 and date 2024-01-01.
 */
namespace util.fiscal.io
{
    /// <summary>
    /// The helpers of clsFunction as extension methods of strings and objects, and the readers of
    /// the access key of a fiscal document (NF-e, CT-e: 44 digits).
    /// </summary>
    public static class clsStringExtension
    {
        public static bool IsEmpty(this string pValue) { return clsFunction.IsEmpty(pValue); }
        public static bool IsEmpty(this object pValue) { return clsFunction.IsEmpty(pValue); }
        public static bool IsEqual(this string pValue, string pCompare, bool pIgnoreCase = true) { return clsFunction.IsEqual(pValue, pCompare, pIgnoreCase); }
        public static bool IsEqual(this string pValue, string pCompare1, string pCompare2, bool pIgnoreCase = true) { return clsFunction.IsEqual(pValue, pCompare1, pCompare2, pIgnoreCase); }
        public static bool Contains(this string pValue, string pFind1, string pFind2, bool pIgnoreCase = true) { return clsFunction.Contains(pValue, pFind1, pFind2, pIgnoreCase); }
        public static string funcGetValue(this string pValue, string pDefault = "") { return clsFunction.funcGetValue(pValue, pDefault); }
        public static string funcGetValue(this object pValue, string pDefault = "") { return clsFunction.funcGetValue(pValue, pDefault); }
        public static string funcSubString(this string pValue, int pLength) { return clsFunction.funcSubString(pValue, pLength); }
        public static string funcClearEnd(this string pValue, string pEnd) { return clsFunction.funcClearEnd(pValue, pEnd); }
        public static int funcConvStrToInt(this string pValue) { return clsFunction.funcConvStrToInt(pValue); }

        // cUF(2) AAMM(4) CNPJ(14) mod(2) serie(3) nNF(9) tpEmis(1) cNF(8) cDV(1)
        public static string funcGetDFeModel(this string pKey)
        {
            return clsFunction.funcSubString(pKey, 20, 2);
        }

        public static string funcGetDFeIdent(this string pKey)
        {
            return clsFunction.funcSubString(pKey, 6, 14);
        }

        public static string funcGetDFeSerie(this string pKey)
        {
            // The three serie digits at offset 22, such as "001", come back from funcGetNumber as
            // "1".
            return funcGetNumber(clsFunction.funcSubString(pKey, 22, 3));
        }

        public static string funcGetDFeNum(this string pKey)
        {
            return funcGetNumber(clsFunction.funcSubString(pKey, 25, 9));
        }

        /// <summary>
        /// The year of issue with four digits.
        /// </summary>
        public static string funcGetDFeYear(this string pKey)
        {
            var varYear = clsFunction.funcSubString(pKey, 2, 2);
            // The key holds only two year digits, so "24" becomes "2024"; an empty part stays
            // empty rather than becoming "20".
            return clsFunction.IsEmpty(varYear) ? varYear : "20" + varYear;
        }

        public static string funcGetDFeMonth(this string pKey)
        {
            return clsFunction.funcSubString(pKey, 4, 2);
        }

        /// <summary>
        /// The first day of the month of issue, as yyyy-MM-dd.
        /// </summary>
        public static string funcGetDateFromDocKey(this string pKey)
        {
            var varYear = funcGetDFeYear(pKey);
            var varMonth = funcGetDFeMonth(pKey);
            // A part of the wrong length, such as one from a key too short to hold the year and
            // month, gives an empty string instead of a partial date.
            if (varYear.Length != 4 || varMonth.Length != 2)
            {
                return string.Empty;
            }
            return varYear + "-" + varMonth + "-01";
        }

        private static string funcGetNumber(string pDigits)
        {
            long varNumber;
            // Parsing as long drops leading zeros, so "000001234" gives "1234"; text that does not
            // parse, empty text included, comes back unchanged.
            return long.TryParse(pDigits, out varNumber) ? varNumber.ToString() : pDigits;
        }
    }
}
