/*
 * Stores LpcoDueLink rows keyed by LPCO number, due number and due item, and builds lookups as
 * quoted filter strings with doubled single quotes. funcSaveAsync reads the stored row first, then
 * inserts, updates or writes nothing. The list, count and release methods act on every link whose
 * DueNum appears in a list of DueHeader objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataLpcoDueLink : clsAbsDataAccess<LpcoDueLink>
    {
        public async Task<LpcoDueLink> funcGetItemByKeyAsync(string pLpcoNum, string pDueNum, string pDueItem)
        {
            // Null parts become empty literals; the first matching row, or null, is returned.
            string varFilter = "LpcoNum = '" + pLpcoNum?.Replace("'", "''") + "' AND DueNum = '" + pDueNum?.Replace("'", "''") + "' and DueItem = '" + pDueItem?.Replace("'", "''") + "'";
            return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
        }
        public async Task<List<LpcoDueLink>> funcGetListByDueNumAsync(string pDueNum)
        {
            if (clsFunction.IsEmpty(pDueNum))
            {
                return new List<LpcoDueLink>();
            }
            string varFilter = "DueNum = '" + pDueNum.Replace("'", "''") + "'";
            return await funcGetByFilterAsync(varFilter);
        }

        public async Task<LpcoDueLink> funcInsertAsync(LpcoDueLink pObject)
        {
            await funcInsertByObjectAsync(pObject);
            return pObject;
        }

        public async Task<LpcoDueLink> funcUpdateAsync(LpcoDueLink pObject)
        {
            await funcUpdateByObjectAsync(pObject);
            return pObject;
        }

        public async Task<LpcoDueLink> funcSaveAsync(LpcoDueLink pObject)
        {
            // Reads the stored row by its key first, so the method can choose between insert and
            // update.
            LpcoDueLink varItem = await funcGetItemByKeyAsync(pObject.LpcoNum, pObject.DueNum, pObject.DueItem);
            if (varItem == null)
            {
                await funcInsertByObjectAsync(pObject);
            }
            else
            {
                // When funcIsEqual reports the stored row unchanged, no write is issued and the
                // given object is returned as is.
                if (funcIsEqual(pObject, varItem))
                {
                    return pObject;
                }
                // Passes the stored row along with the new one to funcUpdateByObjectAsync.
                await funcUpdateByObjectAsync(pObject, varItem);
            }
            return pObject;
        }

        public async Task<List<LpcoDueLink>> funcGetListAsync(List<DueHeader> pDueHeaderList)
        {
            if (pDueHeaderList.Count <= 0)
            {
                return new List<LpcoDueLink>();
            }
            List<string> varInTagList = pDueHeaderList.Select(r => r.Num).Distinct().ToList();
            // Header numbers are deduplicated and matched against DueNum, not Num.
            string varIn = funcGetSqlIn("DueNum", varInTagList);
            return await funcGetByFilterAsync(varIn);
        }

        public async Task<long> funcGetTotalAsync(List<DueHeader> pDocFiscalList)
        {
            if (pDocFiscalList.Count <= 0)
            {
                return 0;
            }
            List<string> varInTagList = pDocFiscalList.Select(r => r.Num).Distinct().ToList();
            string varIn = funcGetSqlIn("DueNum", varInTagList);
            return await funcGetAbsTotalAsync(varIn);
        }

        public async Task<long> funcReleaseAsync(List<DueHeader> pDocFiscalList)
        {
            if (pDocFiscalList.Count <= 0)
            {
                return 0;
            }
            List<string> varInTagList = pDocFiscalList.Select(r => r.Num).Distinct().ToList();
            string varIn = funcGetSqlIn("DueNum", varInTagList);
            // Deletes every link for the given due numbers and returns what
            // funcDeleteByFilterAsync reports. An empty list deletes nothing and returns 0.
            return await funcDeleteByFilterAsync(varIn);
        }
    }
}
