/*
 * Data access for DocLink rows, each pairing a document key (DocKey) with a referenced key
 * (RefKey). Lookups work from either side: one DocKey, a list of them, or a RefKey. Inserts cut
 * both keys to 50 characters. Count and release work on the DocKey of a batch of documents.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDocLink : clsAbsDataAccess<DocLink>
    {
        public async Task<List<DocLink>> funcGetListByDocKeyAsync(string pDocKey)
        {
            List<DocLink> varRetFunct = null;
            string varSqlStr = "DocKey = '" + funcSqlText(pDocKey) + "'";
            varRetFunct = await funcGetByFilterAsync(varSqlStr);
            return varRetFunct;
        }

        public async Task<List<DocLink>> funcGetListByDocKeyListAsync(List<string> pKeyList)
        {
            var varSqlStr = clsDataGeral.funcGetSqlIn("DocKey", pKeyList);
            List<DocLink> varRetFunc = new List<DocLink>();
            // When the IN filter is empty, no query runs and an empty list is returned.
            if (clsFunction.IsEmpty(varSqlStr) == false)
            {
                varRetFunc = await funcGetByFilterAsync(varSqlStr);
            }
            return varRetFunc;
        }

        public async Task<List<DocLink>> funcGetListRefKeyAsync(string pRefKey)
        {
            string varSqlStr = "RefKey = '" + funcSqlText(pRefKey) + "'";
            var varRetFunct = await funcGetByFilterAsync(varSqlStr);
            return varRetFunct;
        }

        public async Task<int> funcInsertAsync(DocLink pObject)
        {
            // funcGetValue supplies an empty default for a missing key, and anything past 50
            // characters is cut, so a 60-character key keeps its first 50.
            pObject.DocKey = clsFunction.funcGetValue(pObject.DocKey, "");
            if (pObject.DocKey.Length > 50)
            {
                pObject.DocKey = pObject.DocKey.Substring(0, 50);
            }
            pObject.RefKey = clsFunction.funcGetValue(pObject.RefKey, "");
            if (pObject.RefKey.Length > 50)
            {
                pObject.RefKey = pObject.RefKey.Substring(0, 50);
            }
            var varRetFunc = await funcInsertByObjectAsync(pObject);
            return varRetFunc;
        }

        public async Task<int> funcDeleteAsync(DocLink pObject)
        {
            var varRetFunc = await funcDeleteByObjectAsync(pObject);
            return varRetFunc;
        }

        /// <summary>
        /// Counts the links whose DocKey is one of the documents' distinct keys. An empty list
        /// returns 0.
        /// </summary>
        public async Task<long> funcGetTotalAsync(List<Document> pDocList)
        {
            long varRetFunc = 0;
            if (pDocList.Count <= 0)
            {
                return 0;
            }
            var varListStr = pDocList.Select(r => r.Chave).Distinct().ToList();
            string varSqlStr = funcGetSqlIn("DocKey", varListStr);
            varRetFunc = await funcGetAbsTotalAsync(varSqlStr);
            return varRetFunc;
        }
        
        /// <summary>
        /// Deletes the links owned by the given documents, matching on DocKey only. Links that
        /// point to them through RefKey remain.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<Document> pDocList)
        {
            var varRetFunc = 0;
            if (pDocList.Count <= 0)
            {
                return 0;
            }
            var varListStr = pDocList.Select(r => r.Chave).Distinct().ToList();
            string varSqlStr = funcGetSqlIn("DocKey", varListStr);
            varRetFunc = await funcDeleteByFilterAsync(varSqlStr);
            return varRetFunc;
        }

        private static string funcSqlText(string pValue)
        {
            return clsFunction.funcGetValue(pValue, "").Replace("'", "''");
        }
    }
}
