/*
 * Returns the ScanOutHead_Old01 records matched by an empty filter through the inherited
 * funcGetByFilterAsync, queried again on every call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    public class clsDataScanOutHead_01 : clsAbsDataAccess<ScanOutHead_Old01>
    {
        /// <summary>
        /// Obtêm a lista de registro
        /// </summary>
        /// <returns>Lista</returns>
        public async Task<List<ScanOutHead_Old01>> funcGetListAsync()
        {
            return await this.funcGetByFilterAsync("");
        }
    }
}
