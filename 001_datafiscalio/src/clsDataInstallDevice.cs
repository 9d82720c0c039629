/*
 * Wraps the inherited clsAbsDataAccess calls for InstallDevice rows: lookup by InsId, unfiltered
 * list, insert, update and delete. Results and counts are passed back exactly as the base returns
 * them, with no caching or field filling.
 */
using System;
using System.Collections.Generic;
using util.fiscal.io;
using System.Linq;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    /// <summary>
    /// Keeps no state; each call builds at most one filter and forwards it.
    /// </summary>
    public class clsDataInstallDevice : clsAbsDataAccess<InstallDevice>
    {
  
        //
        // ----- Métodos que atendem as rotas do Web-Api
        //

        // -----
        // ----- GET - api/InstallDevice/{InsId}
        public async Task<InstallDevice> funcGetItemByKeyAsync(string pInsId)  // -----
        {                                                                      // -----
          // Quotes are doubled in the id; a null id gives InsId = ''. The first matching row is
          // returned, or null when none match.
          string varSqlStr = $"InsId = '{pInsId?.Replace("'", "''")}'";        // -----
          return
             (await funcGetByFilterAsync(varSqlStr, "", 0, 0))                 // -----
             .FirstOrDefault();                                                // -----
        }                                                                      // -----

        // -----
        // ----- GET - api/InstallDevice
        public async Task<List<InstallDevice>> funcGetListAsync()              // -----
        {                                                                      // -----
            // Empty filter and empty order, so every row is returned in whatever order the query
            // yields.
            return await funcGetByFilterAsync(
                                          "", "", 0, 0);                       // -----
        }                                                                      // -----

        // -----
        // ----- POST - api/InstallDevice/{Object}
        public async Task<int> funcInsertAsync(InstallDevice pObject)          // -----
        {                                                                      // -----
            // Insert, update and delete pass the object through untouched and return the base's
            // int result.
            return await funcInsertByObjectAsync(pObject);                     // -----
        }                                                                      // -----

        // -----
        // ----- PUT - api/InstallDevice
        public async Task<int> funcUpdateAsync(InstallDevice pObject)          // -----
        {                                                                      // -----
            return await funcUpdateByObjectAsync(pObject);                     // -----
        }                                                                      // -----

        // -----
        // ----- DELETE - api/InstallDevice
        public async Task<int> funcDeleteAsync(InstallDevice pObject)          // -----
        {                                                                      // -----
            return await funcDeleteByObjectAsync(pObject);                     // -----
        }                                                                      // -----

    }
}
