/*
 * Parses and bounds a banner's numeric and color settings, and prepares and checks its optional
 * SQL count filter. The number parsers take stored text and return the parsed value, a default, a
 * floor, or 0 for unset, each with its own range constants. The filter work has two steps.
 * funcPrepareCountSql puts the profile ID in place of the {dbid} token. funcValidateSqlCountFilter
 * checks the statement's shape, then rejects semicolons, comment markers and listed keywords, and
 * reports errors through clsReturn.
 */
using System;
using System.Text.RegularExpressions;
using util.fiscal.io;

namespace data.fiscal.io {
    /// <summary>
    /// Helpers PowerBanner: defaults, limites e SQL do filtro opcional.
    /// </summary>
    public static class clsMktBannerSqlHelper {
        #region Constants
        public const string SQL_COUNT_FROM_PREFIX = "SELECT COUNT(*) FROM ";
        public const string SQL_DBID_TOKEN = "{dbid}";
        public const int SQL_FILTER_MAX = 2000;

        public const int DEFAULT_FIRST_APPEAR = 1;
        public const int DEFAULT_NEXT_APPEAR = 1;
        public const int DEFAULT_HIDE_APPEAR = 60;
        public const int DISPLAYS_MAX = 9999;
        public const int AFTER_LEADDEAL_DAYS_MIN = 15;
        public const int DEFAULT_AFTER_LEADDEAL_DAYS = 15;
        public const int BEHAVIOR_DAYS_MIN = 1;
        public const int BEHAVIOR_DAYS_MAX = 3650;
        public const int BEHAVIOR_MINUTES_MIN = 15;
        public const int BEHAVIOR_MINUTES_MAX = 43200;
        public const int DEFAULT_AFTER_LAST_BANNER_MINUTES = 15;
        public const int COLOR_HEX_MAX = 7;
        #endregion

        #region Public Functions
        /// <summary>
        /// e.g. ' a8d5e5 ' becomes #A8D5E5. Anything that is not # plus six hex digits, once the #
        /// has been added, gives empty.
        /// </summary>
        public static string funcNormalizeColorHex(string pColor) {
            if (clsFunction.IsEmpty(pColor))
                return string.Empty;

            string varColor = pColor.Trim().ToUpperInvariant();
            if (!varColor.StartsWith("#"))
                varColor = "#" + varColor;

            if (varColor.Length != COLOR_HEX_MAX)
                return string.Empty;

            for (int varI = 1; varI < varColor.Length; varI++) {
                char varChar = varColor[varI];
                if ((varChar < '0' || varChar > '9') &&
                    (varChar < 'A' || varChar > 'F'))
                    return string.Empty;
            }

            return varColor;
        }

        /// <summary>
        /// Out-of-range values are not clamped: anything unparseable or outside 1 to 3650 returns
        /// the caller's default.
        /// </summary>
        public static int funcGetBehaviorDays(string pValue, int pDefault) {
            if (clsFunction.IsEmpty(pValue))
                return pDefault;

            int varDays;
            if (!int.TryParse(pValue, out varDays))
                return pDefault;
            if (varDays < BEHAVIOR_DAYS_MIN)
                return pDefault;
            if (varDays > BEHAVIOR_DAYS_MAX)
                return pDefault;

            return varDays;
        }

        /// <summary>
        /// 0 stands for unset. Empty, unparseable, zero, negative and above-9999 values all return
        /// 0.
        /// </summary>
        public static int funcGetMaxDisplays(string pValue) {
            if (clsFunction.IsEmpty(pValue))
                return 0;

            int varCount;
            if (!int.TryParse(pValue, out varCount))
                return 0;
            if (varCount <= 0)
                return 0;
            if (varCount > DISPLAYS_MAX)
                return 0;

            return varCount;
        }

        /// <summary>
        /// Low values are raised to the minimum, but high values fall back to the default; e.g. 5
        /// gives 15, 30 gives 30 and 4000 gives 15.
        /// </summary>
        public static int funcGetAfterLeadDealDays(string pValue) {
            if (clsFunction.IsEmpty(pValue))
                return DEFAULT_AFTER_LEADDEAL_DAYS;

            int varDays;
            if (!int.TryParse(pValue, out varDays))
                return DEFAULT_AFTER_LEADDEAL_DAYS;
            if (varDays < AFTER_LEADDEAL_DAYS_MIN)
                return AFTER_LEADDEAL_DAYS_MIN;
            if (varDays > BEHAVIOR_DAYS_MAX)
                return DEFAULT_AFTER_LEADDEAL_DAYS;

            return varDays;
        }

        /// <summary>Retorna 0 quando nao configurado (opcional).</summary>
        public static int funcGetOptionalBehaviorDays(string pValue) {
            if (clsFunction.IsEmpty(pValue))
                return 0;

            int varDays;
            if (!int.TryParse(pValue, out varDays))
                return 0;
            if (varDays <= 0)
                return 0;
            if (varDays < BEHAVIOR_DAYS_MIN)
                return 0;
            if (varDays > BEHAVIOR_DAYS_MAX)
                return 0;

            return varDays;
        }

        /// <summary>
        /// Follows the same pattern in minutes: below 15 becomes 15, and above 43200 falls back to
        /// 15.
        /// </summary>
        public static int funcGetAfterLastBannerMinutes(string pValue) {
            if (clsFunction.IsEmpty(pValue))
                return DEFAULT_AFTER_LAST_BANNER_MINUTES;

            int varMinutes;
            if (!int.TryParse(pValue, out varMinutes))
                return DEFAULT_AFTER_LAST_BANNER_MINUTES;
            if (varMinutes < BEHAVIOR_MINUTES_MIN)
                return BEHAVIOR_MINUTES_MIN;
            if (varMinutes > BEHAVIOR_MINUTES_MAX)
                return DEFAULT_AFTER_LAST_BANNER_MINUTES;

            return varMinutes;
        }

        /// <summary>
        /// Does no validation. The result is stored under the name Object, e.g. FROM Doc{dbid} with
        /// profile 7 becomes FROM Doc7, and an empty profile ID leaves the token in place.
        /// </summary>
        public static clsReturn funcPrepareCountSql(string pSqlFilter, string pProfileId) {
            clsReturn varReturn = new clsReturn();

            if (clsFunction.IsEmpty(pSqlFilter))
                varReturn.AddValue(new clsValue("Object", string.Empty));
            else {
                string varSql = pSqlFilter.Trim();
                if (!clsFunction.IsEmpty(pProfileId))
                    varSql = varSql.Replace(SQL_DBID_TOKEN, pProfileId);

                varReturn.AddValue(new clsValue("Object", varSql));
            }

            return varReturn;
        }

        public static clsReturn funcValidateSqlCountFilter(string pSql) {
            clsReturn varReturn = new clsReturn();

            // The filter is optional, so empty input returns with no errors.
            if (clsFunction.IsEmpty(pSql))
                return varReturn;

            string varSql = pSql.Trim();

            // Shape is checked before content. Each failure adds one error with code 9999 and
            // returns, so at most one error is reported.
            if (!funcHasSqlCountFromShape(varSql)) {
                varReturn.AddError("9999",
                    "Filtro SQL inválido: deve usar SELECT COUNT(*) FROM com tabela e condições.",
                    null);
                return varReturn;
            }

            if (funcHasBlockedSqlContent(varSql)) {
                varReturn.AddError("9999",
                    "Filtro SQL inválido: comando ou conteúdo não permitido.",
                    null);
                return varReturn;
            }

            return varReturn;
        }

        private static bool funcHasSqlCountFromShape(string pSql) {
            // Matching is done on an upper-cased copy, and the FROM position found there is then
            // used to cut the original text.
            string varUpper = pSql.ToUpper();
            if (!varUpper.StartsWith("SELECT"))
                return false;
            if (!varUpper.Contains("COUNT"))
                return false;

            int varIndex = varUpper.IndexOf("FROM");
            if (varIndex < 0)
                return false;

            // Some text must follow FROM: SELECT COUNT(*) FROM on its own fails, while SELECT
            // COUNT(*) FROM T passes.
            string varAfterFrom = pSql.Substring(varIndex + 4).Trim();
            return !clsFunction.IsEmpty(varAfterFrom);
        }

        private static bool funcHasBlockedSqlContent(string pSql) {
            string varUpper = Regex.Replace(pSql.ToUpper(), @"\s", " ");

            // Checked on the original text, so a semicolon anywhere, even inside a quoted value,
            // blocks the filter.
            if (pSql.Contains(";"))
                return true;
            if (varUpper.Contains("--") || varUpper.Contains("/*"))
                return true;

            // Each word is padded with spaces, so a keyword at the very start or end, or next to a
            // bracket, is not matched; tabs and newlines count as spaces.
            string[] varBlocked = new string[] {
                " DROP ", " DELETE ", " INSERT ", " UPDATE ", " EXEC ",
                " EXECUTE ", " ALTER ", " CREATE ", " TRUNCATE ", " MERGE ",
                " GRANT ", " REVOKE "
            };

            foreach (string varWord in varBlocked) {
                if (varUpper.Contains(varWord))
                    return true;
            }

            return false;
        }
        #endregion
    }
}
