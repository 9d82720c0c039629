/*
 * Manages DocStatus rows, one per branch (Filial), document key (Chave) and status value. Lookups
 * and deletes build SQL filters from those three columns, with the values escaped by funcSqlText.
 * An insert treats a database constraint failure as the row already being there. Batch count and
 * release match on Chave alone, so they cover the keys in every branch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDocStatus : clsAbsDataAccess<DocStatus>
    {
        public async Task<DocStatus> funcGetItemByKeyAsync(string pFilial, string pChave, string pStatus)
        {
            var varSqlStr = "Filial = '" + funcSqlText(pFilial) +
                            "' AND Chave  = '" + funcSqlText(pChave) +
                            "' AND Status = '" + funcSqlText(pStatus) + "'";
            var varRetFunc = (await funcGetByFilterAsync(varSqlStr)).FirstOrDefault();
            return varRetFunc;
        }

        /// <summary>
        /// Ignores the branch and returns the first row with this key and status from any Filial,
        /// or null.
        /// </summary>
        public async Task<DocStatus> funcGetItemByKeyStatAsync(string pChave, string pStatus)
        {
            var varSqlStr = "Chave  = '" + funcSqlText(pChave) +
                            "' AND Status = '" + funcSqlText(pStatus) + "'";
            var varRetFunc = (await funcGetByFilterAsync(varSqlStr)).FirstOrDefault();
            return varRetFunc;
        }

        /// <summary>
        /// An exception whose message contains "constraint failed" is taken as a duplicate and
        /// reported as 1 row, as if the insert had succeeded. Any other exception is rethrown. The
        /// check is a plain text match on the message.
        /// </summary>
        public async Task<int> funcInsertAsync(DocStatus pObject)
        {
            var varRetFunc = 0;
            try
            {
                varRetFunc = await funcInsertByObjectAsync(pObject);
            }
            catch (System.Exception ex)
            {
                if (clsFunction.funcGetValue(ex.Message, "").Contains("constraint failed"))
                {
                    varRetFunc = 1;
                }
                else
                {
                    throw;
                }
            }
            return varRetFunc;
        }

        /// <summary>
        /// For example, branch "01", key "K" and statuses A and B give the branch and key
        /// conditions joined by AND to funcGetSqlIn's filter for the two statuses.
        /// </summary>
        public async Task<int> funcDeleteByStatusListAsync(string pFilial, string pChave, List<string> pStatList)
        {
            var varSqlStr = "Filial  = '" + funcSqlText(pFilial) +
                            "' AND Chave = '" + funcSqlText(pChave) + "'";
            var varSqlXxx = funcGetSqlIn("Status", pStatList);
            // With an empty status list nothing is deleted.
            if (clsFunction.IsEmpty(varSqlXxx))
            {
                return 0;
            }
            varSqlStr += " AND " + varSqlXxx;
            var varRetFunc = await funcDeleteByFilterAsync(varSqlStr);
            return varRetFunc;
        }

        public async Task<int> funcDeleteByStatusAsync(string pFilial, string pChave, string pStatus)
        {
            var varSqlStr = "Filial  = '" + funcSqlText(pFilial) +
                            "' AND Chave = '" + funcSqlText(pChave) +
                            "' AND Status = '" + funcSqlText(pStatus) + "'";
            var varRetFunc = await funcDeleteByFilterAsync(varSqlStr);
            return varRetFunc;
        }
        
        /// <summary>
        /// Removes every status of the document in its own branch.
        /// </summary>
        public async Task<int> funcDeleteByDocAsync(Document pclsDoc)
        {
            string varFilterSql = "Filial  = '" + funcSqlText(pclsDoc.Filial) + "' AND Chave = '" + funcSqlText(pclsDoc.Chave) + "'";
            var varRetFunc = await funcDeleteByFilterAsync(varFilterSql);
            return varRetFunc;
        }

        public async Task<int> funcDeleteAsync(DocStatus pObject)
        {
            var varRetFunc = await funcDeleteByObjectAsync(pObject);
            return varRetFunc;
        }

        public async Task<long> funcGetTotalAsync(List<Document> pDocList)
        {
            long varRetFunc = 0;
            if (pDocList.Count <= 0)
            {
                return 0;
            }
            var varListStr = pDocList.Select(r => r.Chave).Distinct().ToList();
            string varSqlStr = funcGetSqlIn("Chave", varListStr);
            varRetFunc = await funcGetAbsTotalAsync(varSqlStr);
            return varRetFunc;
        }
        
        /// <summary>
        /// Deletes all statuses for the documents' distinct keys in every branch. An empty list
        /// returns 0.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<Document> pDocList)
        {
            var varRetFunc = 0;
            if (pDocList.Count <= 0)
            {
                return 0;
            }
            var varListStr = pDocList.Select(r => r.Chave).Distinct().ToList();
            string varSqlStr = funcGetSqlIn("Chave", varListStr);
            varRetFunc = await funcDeleteByFilterAsync(varSqlStr);
            return varRetFunc;
        }

        private static string funcSqlText(string pValue)
        {
            return clsFunction.funcGetValue(pValue, "").Replace("'", "''");
        }
    }
}
