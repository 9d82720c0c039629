using System.Collections.Generic;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    /// <summary>
    /// Duplicate CTe records, read only through caller-supplied SQL.
    /// </summary>
    public class clsDataCTeDuplicado : clsAbsDataAccess<DocCTeDuplicado>
    {
        /// <summary>
        /// Pesquisa por sql
        /// </summary>
        /// <param name="pFullSql">SQl</param>
        /// <param name="pPageSize">(LIMIT)</param>
        /// <returns>Lista de DocCTeDuplicado</returns>
        public async Task<List<DocCTeDuplicado>> funcGetListByFullSqlAsync(string pFullSql, long pPageSize)
        {
            // The SQL text is run exactly as the caller passes it, with pPageSize as the row
            // limit.
            return await this.funcAbsGetByFullSqlAsync(pFullSql, pPageSize);
        }
    }
}
