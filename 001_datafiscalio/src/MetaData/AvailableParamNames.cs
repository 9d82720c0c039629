/*
 * Gathers named string constants so callers can refer to parameter keys through compile-time names
 * instead of repeating literals. The class holds no state and no logic.
 */
using System.Collections.Generic;
using util.fiscal.io;

namespace data.fiscal.io.MetaData
{
    #region public static class AvailableParamNames
    /// <summary>
    /// Const values are copied into each referencing assembly at compile time, so changing a value
    /// here needs those assemblies rebuilt. Lookups by these keys match on the string value, not on
    /// the constant's name.
    /// </summary>
    public static class AvailableParamNames
    {
        public const string SHOW_REPORT_SUMARY = "ShowReportSum";
        public const string CASAS_DECIMAIS_QTD = "CasasDecQtd";
        public const string CASAS_DECIMAIS_VALUE = "CasasDecVal";
        public const string UNIT_VALUE_TYPE = "ModeloUnidValor";
        public const string REQUEST_TIMEOUT = "HttpClientRequestTimeout";
        public const string DATE_FORMAT = "DateFormat";
        public const string COMPLEMENTARY_PDF_DESC = "ComplementaryPDFDesc";
        public const string NFE_DIR_MAIN_CFOP_LIST = "Exp-Dir-NFe-Mae-Cfop-List";
        public const string NFE_IND_MAIN_CFOP_LIST = "Exp-Ind-NFe-Mae-Cfop-List";
        public const string NFE_IND_REME_CFOP_LIST = "Exp-Ind-NFe-Reme-Cfop-List";
        public const string NFE_DIR_REME_CFOP_LIST = "Exp-Dir-NFe-Reme-Cfop-List";
        public const string SHOW_REG_FIELDS = "ShowRegFields";
        public const string DONT_SHOW_DB_MEMORY_SCREEN = "DontShowDBMessageScreen";
        public const string SECURE_TRANSPORT_HOST_ENGINE = "SecureTransportEngine";
    }
    #endregion
}
