/*
 * Queries and maintains Processes records through the inherited data-access base, writing filter
 * text by hand for single-key lookups. Key lookups return the first matching row or null. An
 * active variant also requires ProcActive = 'Sim'. List lookups use an IN filter, a list of IDs
 * checked one by one, or the whole table ordered by procname. Insert takes the next number from
 * clsDataObjNum before writing, and delete by ID reads the row first. Unlike the driver class,
 * nothing is cached here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io {
    public class clsDataProcesses : clsAbsDataAccess<Processes> {
        #region Query Methods
        public async Task<Processes> funcGetItemByKeyAsync(string pProcId) {
            if (String.IsNullOrEmpty(pProcId)) return null;

            // Single quotes in the key are doubled so the value stays inside the SQL string
            // literal; e.g. A'1 becomes ProcID = 'A''1'.
            string varWhere = "ProcID = '" + pProcId.Replace("'", "''") + "'";
            List<Processes> varObjList = await funcGetByFilterAsync(varWhere);
            return varObjList.FirstOrDefault();
        }

        public async Task<Processes> funcGetActiveItemByKeyAsync(string pProcId) {
            if (String.IsNullOrEmpty(pProcId)) return null;
            string varWhere = "( ( ProcID = '" + pProcId.Replace("'", "''") + "' ) AND ( ProcActive = 'Sim' ) )";
            List<Processes> varObjList = await funcGetByFilterAsync(varWhere);
            return varObjList.FirstOrDefault();
        }

        public async Task<List<Processes>> funcGetListBySubProcListAsync(List<SubProc> pSubProcList) {
            // Takes procID from each sub-process and passes the list to funcGetSqlIn as is,
            // duplicates included.
            List<string> varProcIdList = pSubProcList.Select(r => r.procID).ToList();
            string varWhere = funcGetSqlIn("ProcID", varProcIdList);
            return await funcGetByFilterAsync(varWhere);
        }

        public async Task<List<Processes>> funcGetListAsync() {
            return await funcGetByFilterAsync("", "procname ASC");
        }

        public async Task<List<Processes>> funcGetListByProcIdListAsync(List<string> pProcIdList) {
            List<Processes> varProcessList = new List<Processes>();
            // Runs one active-item query per ID, in sequence. Empty, unknown or inactive IDs are
            // skipped, so the result keeps input order but can be shorter than the input.
            foreach (string varProcId in pProcIdList) {
                Processes varItem = await funcGetActiveItemByKeyAsync(varProcId);
                if (varItem != null)
                    varProcessList.Add(varItem);
            }
            return varProcessList;
        }

        public async Task<Processes> funcInsertAsync(Processes pProcesso) {
            Processes varProcess = pProcesso;
            // A new numbering object supplies the next ID for the Processes type, and any ProcID
            // the caller set is overwritten.
            string varNextId = await new clsDataObjNum().funcGetNextIdAsync(typeof(Processes));
            varProcess.ProcID = varNextId;

            // If ProcID is still empty at this point, an upper-case GUID is used instead.
            if (clsFunction.IsEmpty(pProcesso.ProcID))
                pProcesso.ProcID = Guid.NewGuid().ToString().ToUpper();

            await funcInsertByObjectAsync(pProcesso);
            return pProcesso;
        }

        public async Task<Processes> funcUpdateAsync(Processes pProcesso) {
            await funcUpdateByObjectAsync(pProcesso);
            return pProcesso;
        }

        public async Task<int> funcDeleteByIdAsync(string pProcID) {
            if (clsFunction.IsEmpty(pProcID)) return 0;
            // Loads the row first, so an unknown ID returns 0 without calling delete.
            Processes varItem = await funcGetItemByKeyAsync(pProcID);
            if (varItem == null) return 0;
            return await funcDeleteByObjectAsync(varItem);
        }

        public async Task<int> funcDeleteAsync(Processes pProcesso) {
            return await funcDeleteByObjectAsync(pProcesso);
        }
        #endregion Query Methods
    }
}
