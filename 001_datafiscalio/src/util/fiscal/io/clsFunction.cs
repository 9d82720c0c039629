using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace util.fiscal.io
{
    /// <summary>
    /// Shared helpers of the library; clsStringExtension offers the string helpers as extension methods.
    /// </summary>
    public static class clsFunction
    {
        #region Flags
        /// <summary>
        /// Set by the host: the user runs as administrator; the script then creates its indexes in place.
        /// </summary>
        public static bool IsAdmin { get; set; }
        /// <summary>
        /// Set by the host: every SQL command is traced with its time.
        /// </summary>
        public static bool IsSqlTracer { get; set; }
        /// <summary>
        /// Set by the host when it runs as the background service; access checks then let all pass.
        /// </summary>
        public static bool IsService { get; set; }
        /// <summary>
        /// Set by the host in demo mode; branch ids and names are then masked.
        /// </summary>
        public static bool isDemoMode { get; set; }
        #endregion

        #region Strings
        public static bool IsEmpty(string pValue)
        {
            return string.IsNullOrWhiteSpace(pValue);
        }

        public static bool IsEmpty(object pValue)
        {
            return pValue == null || pValue is DBNull || IsEmpty(pValue.ToString());
        }

        /// <summary>
        /// True when pValue equals pCompare (null and empty are equal); the last argument tells
        /// whether case is ignored.
        /// </summary>
        public static bool IsEqual(string pValue, string pCompare, bool pIgnoreCase = true)
        {
            return string.Equals(pValue ?? string.Empty, pCompare ?? string.Empty, pIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// True when pValue equals one of the values given.
        /// </summary>
        public static bool IsEqual(string pValue, string pCompare1, string pCompare2, bool pIgnoreCase = true)
        {
            return IsEqual(pValue, pCompare1, pIgnoreCase) || IsEqual(pValue, pCompare2, pIgnoreCase);
        }

        public static bool IsEqual(string pValue, string pCompare1, string pCompare2, string pCompare3, bool pIgnoreCase = true)
        {
            return IsEqual(pValue, pCompare1, pCompare2, pIgnoreCase) || IsEqual(pValue, pCompare3, pIgnoreCase);
        }

        /// <summary>
        /// True when pValue holds pFind (an empty pFind is not found); the last argument tells
        /// whether case is ignored.
        /// </summary>
        public static bool Contains(string pValue, string pFind, bool pIgnoreCase = true)
        {
            if (pValue == null || IsEmpty(pFind))
            {
                return false;
            }
            return pValue.IndexOf(pFind, pIgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// True when pValue holds one of the values given.
        /// </summary>
        public static bool Contains(string pValue, string pFind1, string pFind2, bool pIgnoreCase = true)
        {
            return Contains(pValue, pFind1, pIgnoreCase) || Contains(pValue, pFind2, pIgnoreCase);
        }

        public static bool Contains(string pValue, string pFind1, string pFind2, string pFind3, bool pIgnoreCase = true)
        {
            return Contains(pValue, pFind1, pFind2, pIgnoreCase) || Contains(pValue, pFind3, pIgnoreCase);
        }

        /// <summary>
        /// The value, or pDefault when it is null.
        /// </summary>
        public static string funcGetValue(string pValue, string pDefault = "")
        {
            return pValue ?? pDefault;
        }

        public static string funcGetValue(object pValue, string pDefault = "")
        {
            if (pValue == null || pValue is DBNull)
            {
                return pDefault;
            }
            return pValue.ToString();
        }

        /// <summary>
        /// The first pLength characters; null gives empty.
        /// </summary>
        public static string funcSubString(string pValue, int pLength)
        {
            return funcSubString(pValue, 0, pLength);
        }

        /// <summary>
        /// Like Substring, but never out of range: what lies past the end is left out.
        /// </summary>
        public static string funcSubString(string pValue, int pStart, int pLength)
        {
            if (pValue == null || pStart >= pValue.Length || pLength <= 0)
            {
                return string.Empty;
            }
            pStart = Math.Max(0, pStart);
            return pValue.Substring(pStart, Math.Min(pLength, pValue.Length - pStart));
        }

        /// <summary>
        /// Removes trailing blanks and then pEnd where the value ends with it: ("a OR b OR ", "OR") gives "a OR b ".
        /// </summary>
        public static string funcClearEnd(string pValue, string pEnd)
        {
            if (pValue == null || IsEmpty(pEnd))
            {
                return pValue;
            }
            var varValue = pValue.TrimEnd();
            if (varValue.EndsWith(pEnd, StringComparison.OrdinalIgnoreCase))
            {
                varValue = varValue.Substring(0, varValue.Length - pEnd.Length);
            }
            return varValue;
        }

        /// <summary>
        /// Collapses doubled backslashes; running the replace twice turns a run of four into one.
        /// </summary>
        public static string funcFixFilePath(string pFilePath)
        {
            if (pFilePath == null)
            {
                return pFilePath;
            }
            return pFilePath.Replace("\\\\", "\\").Replace("\\\\", "\\");
        }

        /// <summary>
        /// Trimmed and in lower case; null gives empty.
        /// </summary>
        public static string funcFixEmail(string pEmail)
        {
            return funcGetValue(pEmail).Trim().ToLower();
        }

        /// <summary>
        /// Only the letters and digits, with their accents removed.
        /// </summary>
        public static string funcClearSpecialCaracter(string pValue)
        {
            var varNormal = funcGetValue(pValue).Normalize(NormalizationForm.FormD);
            var varBuilder = new StringBuilder();
            foreach (var varChar in varNormal)
            {
                if (varChar < 128 && char.IsLetterOrDigit(varChar))
                {
                    varBuilder.Append(varChar);
                }
            }
            return varBuilder.ToString();
        }

        /// <summary>
        /// The digital root of the digits of pValue (the sum of its digits with nines cast out), one digit.
        /// </summary>
        public static string funcGetValueMinusNine(string pValue)
        {
            var varSum = funcGetValue(pValue).Where(char.IsDigit).Sum(c => c - '0');
            return (varSum == 0 ? 0 : 1 + (varSum - 1) % 9).ToString();
        }

        /// <summary>
        /// The flag form used by the tables: "X" for true, empty for false.
        /// </summary>
        public static string funcConvBoolToStr(bool pValue)
        {
            return pValue ? "X" : string.Empty;
        }

        /// <summary>
        /// The message of the exception and of its inner exceptions, after pPrefix.
        /// </summary>
        public static string funcGetExceptionMessage(string pPrefix, Exception pException)
        {
            var varBuilder = new StringBuilder(funcGetValue(pPrefix));
            for (var varException = pException; varException != null; varException = varException.InnerException)
            {
                if (varBuilder.Length > 0)
                {
                    varBuilder.Append(" ");
                }
                varBuilder.Append(varException.Message);
            }
            return varBuilder.ToString();
        }
        #endregion

        #region Conversions
        public static int funcConvStrToInt(string pValue)
        {
            return (int)Math.Truncate(funcConvStrToDec(pValue));
        }

        public static long funcConvStrToLong(string pValue)
        {
            return (long)Math.Truncate(funcConvStrToDec(pValue));
        }

        /// <summary>
        /// Reads "1.234,56", "1234,56" and "1234.56" alike; empty or unreadable text gives 0.
        /// </summary>
        public static decimal funcConvStrToDec(string pValue)
        {
            var varValue = funcGetValue(pValue).Trim();
            if (varValue.Contains(","))
            {
                varValue = varValue.Replace(".", "").Replace(",", ".");
            }
            decimal varResult;
            return decimal.TryParse(varValue, NumberStyles.Number, CultureInfo.InvariantCulture, out varResult) ? varResult : 0;
        }

        /// <summary>
        /// Reads "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "dd/MM/yyyy" and the like; empty or
        /// unreadable text gives DateTime.MinValue.
        /// </summary>
        public static DateTime funcGetDateTime(string pValue)
        {
            var varValue = funcGetValue(pValue).Trim();
            DateTime varResult;
            if (DateTime.TryParse(varValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out varResult))
            {
                return varResult;
            }
            if (DateTime.TryParse(varValue, new CultureInfo("pt-BR"), DateTimeStyles.None, out varResult))
            {
                return varResult;
            }
            return DateTime.MinValue;
        }

        public static DateTime funcGetDate(string pValue)
        {
            return funcGetDateTime(pValue).Date;
        }
        #endregion

        #region Fiscal documents
        /// <summary>
        /// True for 14 digits (points, bars and dashes aside) whose two check digits are right.
        /// </summary>
        public static bool funcIsCNPJ(string pValue)
        {
            var varDigits = new string(funcGetValue(pValue).Where(char.IsDigit).ToArray());
            if (varDigits.Length != 14 || varDigits.Distinct().Count() == 1 || funcGetValue(pValue).Any(c => char.IsLetter(c)))
            {
                return false;
            }
            int[] varWeight1 = { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] varWeight2 = { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            Func<int[], int> funcDigit = pWeight =>
            {
                var varSum = pWeight.Select((w, i) => w * (varDigits[i] - '0')).Sum();
                var varRest = varSum % 11;
                return varRest < 2 ? 0 : 11 - varRest;
            };
            return funcDigit(varWeight1) == varDigits[12] - '0' && funcDigit(varWeight2) == varDigits[13] - '0';
        }
        #endregion

        #region Database errors
        /// <summary>
        /// Command timeout of the database calls, in seconds.
        /// </summary>
        public static int funcGetZalnolixCommandTimeout()
        {
            return 600;
        }

        public static bool funcIsDuplicKey(string pMessage)
        {
            return Contains(pMessage, "DUPLICATE", "UNIQUE", "23505") || Contains(pMessage, "DUPLICAD");
        }

        public static bool funcIsTimeOut(string pMessage)
        {
            return Contains(pMessage, "TIMEOUT", "TIME OUT", "TIMED OUT") || Contains(pMessage, "TEMPO LIMITE", "EXPIROU");
        }

        public static bool funcIsDeadLock(string pMessage)
        {
            return Contains(pMessage, "DEADLOCK", "DATABASE IS LOCKED", "DATABASE TABLE IS LOCKED");
        }

        public static bool funcIsCorrupted(string pMessage)
        {
            return Contains(pMessage, "MALFORMED", "CORRUPT", "NOT A DATABASE");
        }

        /// <summary>
        /// True when the error says that the database to create exists already.
        /// </summary>
        public static bool funcIsZalnolixExist(Exception pException)
        {
            var varMessage = funcGetExceptionMessage("", pException);
            return Contains(varMessage, "ALREADY EXISTS", "JÁ EXISTE", "ALREADY IN USE");
        }
        #endregion

        #region Registry
        /// <summary>
        /// The logger type of clsLogService (LOGDET, LOGRES, AWSERW), kept in the registry value
        /// LoggerType; empty when none is set.
        /// </summary>
        public static string funcGetLoggerType()
        {
            return funcGetValue(funcGetRegisterValue("LoggerType", true, true)).ToUpper();
        }

        /// <summary>
        /// With pGlobal the machine-wide key is read first. If that key is missing or the read
        /// throws, the per-user key is tried. Returns null when the key exists but the value does
        /// not, and empty when nothing could be read. Without pIgnoreError a failed read throws.
        /// </summary>
        public static string funcGetRegisterValue(string pParameter, bool pGlobal, bool pIgnoreError = true)
        {
            string varRegisterPath = funcGetRegisterPath();
            if (pGlobal)
            {
                try
                {
                    using (RegistryKey varKey = Registry.LocalMachine.OpenSubKey(varRegisterPath, false))
                    {
                        if (varKey != null)
                        {
                            return varKey.GetValue(pParameter)?.ToString();
                        }
                    }
                }
                catch
                {
                    if (!pIgnoreError) throw;
                }
            }
            try
            {
                using (RegistryKey varKey = Registry.CurrentUser.OpenSubKey(varRegisterPath, false))
                {
                    if (varKey != null)
                    {
                        return varKey.GetValue(pParameter)?.ToString();
                    }
                }
            }
            catch
            {
                if (!pIgnoreError) throw;
            }
            return string.Empty;
        }

        /// <summary>
        /// With pGlobal the value is written to the machine key, else to the user key. A failed
        /// write gives false.
        /// </summary>
        public static bool funcSetRegisterValue(string pParameter, string pValue, bool pGlobal)
        {
            string varRegisterPath = funcGetRegisterPath();
            try
            {
                var varRoot = pGlobal ? Registry.LocalMachine : Registry.CurrentUser;
                using (RegistryKey varKey = varRoot.CreateSubKey(varRegisterPath))
                {
                    varKey.SetValue(pParameter, pValue ?? string.Empty);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// For company "A" and title "B" of this library this gives Software\A\B\SLFProfile; with
        /// no company, Software\B\SLFProfile.
        /// </summary>
        private static string funcGetRegisterPath()
        {
            Assembly varAssembly = typeof(clsFunction).Assembly;
            var varCompany = varAssembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
            var varTitle = varAssembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? varAssembly.GetName().Name;
            return !string.IsNullOrEmpty(varCompany) ? string.Format(@"Software\{0}\{1}\SLFProfile", varCompany, varTitle) : string.Format(@"Software\{0}\SLFProfile", varTitle);
        }
        #endregion
    }
}
