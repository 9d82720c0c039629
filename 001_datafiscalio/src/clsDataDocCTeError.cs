using System.Collections.Generic;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    /// <summary>
    /// CTe document errors, read only through caller-supplied SQL.
    /// </summary>
    public class clsDataDocCTeError : clsAbsDataAccess<DocCTeError>
    {
        /// <summary>
        /// Obtêm a lista de erros por sql
        /// </summary>
        /// <param name="pFullSql">SQl</param>
        /// <param name="pPageSize">(LIMIT)</param>
        /// <returns>Lista de DocCTeError</returns>
        public async Task<List<DocCTeError>> funcGetListByFullSqlAsync(string pFullSql, long pPageSize)
        {
            // The SQL text is run exactly as the caller passes it, with pPageSize as the row
            // limit.
            return await this.funcAbsGetByFullSqlAsync(pFullSql, pPageSize);
        }
    }
}
