/*
 * Reads, writes and counts DocItem rows through the base class clsAbsDataAccess. It builds its SQL
 * filters as text around the Chave document key and the nItem item number. A single static
 * DocItem, shared by every instance, remembers the last item read or written.
 * funcGetItemByKeyAsync serves repeat lookups from it, and funcUpdateAsync compares against it to
 * skip unchanged writes. List reads, range writes and deletes clear it, so before an update the
 * caller should read the item or pass it to funcSetBuffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDocItem : clsAbsDataAccess<DocItem>
    {
        /// <summary>
        /// Holds a copy, never the caller's object; an empty DocItem means nothing is cached.
        /// </summary>
        private static DocItem _clsBuffer = new DocItem();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. a'b
        /// becomes a''b; null comes back as null, which string concatenation then writes as
        /// nothing.
        /// </summary>
        private static string funcSqlValue(string pValue)
        {
            return pValue?.Replace("'", "''");
        }

        /// <summary>
        /// Clones the given item so later changes by the caller do not alter the cache; null resets
        /// it to an empty DocItem.
        /// </summary>
        public void funcSetBuffer(DocItem pclsDocItem)
        {
            if(pclsDocItem != null)
            {
                _clsBuffer = pclsDocItem.GetClone();
                return;
            }
            _clsBuffer = new DocItem();
        }

        public async Task<DocItem> funcGetItemByKeyAsync(string pChave, string pNItem)
        {
            // Reads the static field once into a local, so the check and the clone use the same
            // object even if another call replaces the field meanwhile.
            var varBuffer = _clsBuffer;
            if(clsFunction.IsEqual(varBuffer.Chave, pChave) &&
               clsFunction.IsEqual(varBuffer.nItem, pNItem)
               )
            {
                // A clone is returned so the caller can edit it without touching the cached copy
                // that funcUpdateAsync compares against.
                return varBuffer.GetClone();
            }

            // Cleared before the query so a miss leaves no stale item cached.
            _clsBuffer = new DocItem();

            string varWhere = "Chave = '" + funcSqlValue(pChave) + "' AND " ;
            // The item number matches both as given and in the integer form from
            // clsFunction.funcConvStrToInt, so a padded 001 can also find a row stored as 1 when
            // the conversion yields 1.
            varWhere += string.Format(" ( nItem = '{0}' OR nItem = '{1}' )",funcSqlValue(pNItem),clsFunction.funcConvStrToInt(pNItem));
            DocItem varDocItem = (await funcGetByFilterAsync(varWhere)).FirstOrDefault();

            if (varDocItem != null)
            {
                _clsBuffer = varDocItem.GetClone();
            }

            // Returns null when no row matches; only a found row is cached.
            return varDocItem;
        }

        public async Task<List<DocItem>> funcGetListByChaveAsync(string pChave)
        {
            _clsBuffer = new DocItem();

            string varWhere = "Chave = '" + funcSqlValue(pChave) + "'";

            return await funcGetByFilterAsync(varWhere);
        }

        public async Task<List<DocItem>> funcGetListByChaveListAsync(List<string> pDocList)
        {
            _clsBuffer = new DocItem();
            string varWhere = clsDataGeral.funcGetSqlIn("Chave", pDocList);

            List<DocItem> varDocItemList = new List<DocItem>();

            // When the IN clause comes back empty no query runs and an empty list is returned.
            if (!clsFunction.IsEmpty(varWhere))
            {
                varDocItemList = await funcGetByFilterAsync(varWhere);
            }

            return varDocItemList.OrderBy(x => x.Chave).ToList();
        }

        public async Task<List<DocItem>> funcGetListByFullSqlAsync(string pFullSql, long pPageSize)
        {
            _clsBuffer = new DocItem();

            List<DocItem> varList = await funcAbsGetByFullSqlAsync(pFullSql, pPageSize, 0);

            return varList;
        }

        public async Task<int> funcInsertAsync(DocItem pObject)
        {
            bool pInsertByteField = false;

            // Shortens the additional product text with funcSubString to 500 before writing; the
            // caller's object is changed too.
            pObject.infAdProd = clsFunction.funcSubString(pObject.infAdProd, 500);

            int varResult = await funcInsertByObjectAsync(pObject, pInsertByteField);

            // The inserted object becomes the cached item, so a following update compares against
            // it.
            _clsBuffer = pObject.GetClone();

            return varResult;
        }

        public async Task<int> funcInsertRangeAsync(List<DocItem> pObjectList)
        {
            int varResult = 0;
            if (pObjectList == null) { return varResult; }

            foreach (DocItem varObject in pObjectList)
            {
                varObject.infAdProd = clsFunction.funcSubString(varObject.infAdProd, 500);
            }

            varResult = await funcInsertByObjectAsync(pObjectList);

            // A range leaves no single current item, so the cache is cleared.
            _clsBuffer = new DocItem();

            return varResult;
        }

        public async Task<int> funcUpdateAsync(DocItem pObject)
        {
            int varResult = 0;

            // When every field equals the cached copy, nothing is written and 0 is returned.
            if (funcIsEqual(typeof(DocItem), _clsBuffer, pObject))
            {
                return varResult;
            }

            pObject.infAdProd = clsFunction.funcSubString(pObject.infAdProd, 500);

            // Both the new object and the cached copy are handed to the base update.
            varResult = await funcUpdateByObjectAsync(pObject, _clsBuffer);

            _clsBuffer = pObject.GetClone();

            return varResult;
        }

        public async Task<int> funcUpdateRangeAsync(List<DocItem> pObjectList)
        {
            int varResult = 0;
            if (pObjectList == null) { return varResult; }

            foreach (DocItem varObject in pObjectList)
            {
                varObject.infAdProd = clsFunction.funcSubString(varObject.infAdProd, 500);
            }

            varResult = await funcUpdateByObjectAsync(pObjectList);

            _clsBuffer = new DocItem();

            return varResult;
        }

        public async Task<int> funcDeleteAsync(DocItem pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);

            _clsBuffer = new DocItem();

            return varResult;
        }

        public async Task<int> funcDeleteByDocAsync(Document pclsDoc)
        {
            return await funcDeleteByDocKeyAsync(pclsDoc.Chave);
        }
        public async Task<int> funcDeleteByDocKeyAsync(string pDocKey)
        {
            string varWhere = "Chave = '" + funcSqlValue(pDocKey) + "'";
            _clsBuffer = new DocItem();
            return await funcDeleteByFilterAsync(varWhere);
        }
        public async Task<long> funcGetTotalByDocKeyAsync(string pDocKey)
        {
            string varWhere = "Chave = '" + funcSqlValue(pDocKey) + "'";
            return await funcGetAbsTotalAsync(varWhere);
        }

        public async Task<long> funcGetTotalAsync(List<Document> pDocList)
        {
            // An empty list returns 0 without a query.
            if (pDocList.Count <= 0) { return 0; }

            // Distinct keys keep each document only once in the IN list.
            List<string> varDocList = pDocList.Select(r => r.Chave).Distinct().ToList();
            string varWhere = funcGetSqlIn("Chave", varDocList);

            return await funcGetAbsTotalAsync(varWhere);
        }

        /// <summary>
        /// Deletes every item of the listed documents and returns the count from the delete; an
        /// empty list returns 0 without a query.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<Document> pDocList)
        {
            if (pDocList.Count <= 0) { return 0; }

            List<string> varDocList = pDocList.Select(r => r.Chave).Distinct().ToList();
            string varWhere = funcGetSqlIn("Chave", varDocList);

            _clsBuffer = new DocItem();
            return await funcDeleteByFilterAsync(varWhere);
        }

        //----------------------------------------------------------------
        //ISSQN
        //----------------------------------------------------------------

        public async Task<long> funcGetTotalByISSBase(string pChave, string pNItem, string pBaseISS)
        {
            string varWhere = "Chave = '" + funcSqlValue(pChave) + "' ";
            // Uses the same two-form item match as funcGetItemByKeyAsync, narrowed further to the
            // given ISSQN base.
            varWhere += string.Format(" AND ( nItem = '{0}' OR nItem = '{1}' ) ", funcSqlValue(pNItem), clsFunction.funcConvStrToInt(pNItem));
            varWhere += " AND ISSQNBase = '" + funcSqlValue(pBaseISS) + "' ";

            return await funcGetAbsTotalAsync(varWhere);
        }
    }
}
