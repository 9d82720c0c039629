using System.Collections.Generic;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    /// <summary>
    /// CCe document events, read only through caller-supplied SQL.
    /// </summary>
    public class clsDataDocEventCCe : clsAbsDataAccess<DocEventCCe>
    {
        /// <summary>
        /// Pesquisa por sql
        /// </summary>
        /// <param name="pFullSql">SQL</param>
        /// <param name="pPageSize">(LIMIT)</param>
        /// <returns>Lista de DocEventCCe</returns>
        public async Task<List<DocEventCCe>> funcGetListByFullSqlAsync(string pFullSql, long pPageSize)
        {
            // The SQL text is run exactly as the caller passes it, with pPageSize as the row
            // limit.
            return await this.funcAbsGetByFullSqlAsync(pFullSql, pPageSize);
        }
    }
}
