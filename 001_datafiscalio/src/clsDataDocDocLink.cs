/*
 * Passes caller-built SQL for DocDocLink rows to the inherited full-SQL query, adding no filter,
 * ordering or caching.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    public class clsDataDocDocLink : clsAbsDataAccess<DocDocLink>
    {
        /// <summary>
        /// The page size is forwarded as given, and the caller's SQL text is used unchanged.
        /// </summary>
        public async Task<List<DocDocLink>> funcGetListByFullSqlAsync(
                                               string pFullSql, long pPageSize)// -----
        {                                                                      // -----
            return await funcAbsGetByFullSqlAsync(pFullSql, pPageSize, 0);     // -----
        }                                                                      // -----
    }
}
