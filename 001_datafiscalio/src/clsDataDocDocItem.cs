/*
 * Passes caller-built SQL for DocDocItem rows to the inherited full-SQL query, adding no filter,
 * ordering or caching.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    public class clsDataDocDocItem : clsAbsDataAccess<DocDocItem>
    {
        /// <summary>
        /// The page size is forwarded as given, and the caller's SQL text is used unchanged.
        /// </summary>
        public async Task<List<DocDocItem>> funcGetListByFullSqlAsync(
                                               string pFullSql, long pPageSize)// -----
        {                                                                      // -----
            return await funcAbsGetByFullSqlAsync(pFullSql, pPageSize, 0);     // -----
        }                                                                      // -----
    }
}
