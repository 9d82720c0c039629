using System.Collections.Generic;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    /// <summary>
    /// Declared over Document, but rows are mapped to DocEventCancel through the typed query.
    /// </summary>
    public class clsDataDocEventCancel : clsAbsDataAccess<Document>
    {
        /// <summary>
        /// Pesquisa por sql
        /// </summary>
        /// <param name="pFullSql">SQl</param>
        /// <param name="pPageSize">(LIMIT)</param>
        /// <returns>Lista de DocEventCancel</returns>
        public async Task<List<DocEventCancel>> funcGetListByFullSqlAsync(string pFullSql, long pPageSize)
        {
            // The SQL text is run exactly as the caller passes it, with pPageSize as the row
            // limit.
            return await this.funcAbsGetByFullSqlWithTypeAsync<DocEventCancel>(pFullSql, pPageSize);
        }
    }
}
