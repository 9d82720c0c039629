/*
 * Reads and writes Event790700 detail rows through the inherited clsAbsDataAccess calls. Each row
 * carries a parent event's Chave, tpEvento and nSeqEvento, plus nDue, nItem and nItemDue. Unlike
 * clsDataEvent, it keeps no buffer, and updates pass null as the prior state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io.Classes;
using util.fiscal.io;


namespace data.fiscal.io
{
    public class clsDataEvent790700 : clsAbsDataAccess<Event790700>
    {
        private static string funcSqlText(string pValue)
        {
            return pValue?.Replace("'", "''");
        }

        #region [ funcGet ]

        /// <summary>
        /// Numeric parts may be stored padded or unpadded, so each is matched either as given or in
        /// its integer form. For example, nSeqEvento "03" matches '03' or '3', and nItem "007"
        /// matches '007' or '7'. nDue must match exactly. Returns the first hit, or null.
        /// </summary>
        public async Task<Event790700> funcGetItemByKeyAsync(Event790700 pclsEvent)
        {

            string varSql = $"Chave = '{funcSqlText(pclsEvent.Chave)}' AND tpEvento = '{funcSqlText(pclsEvent.tpEvento)}'";
            varSql += $" AND ( nSeqEvento = '{funcSqlText(pclsEvent.nSeqEvento)}' OR nSeqEvento = '{clsFunction.funcConvStrToInt(pclsEvent.nSeqEvento)}' )";
            varSql += $" AND nDue = '{funcSqlText(pclsEvent.nDue)}'";
            varSql += $" AND ( nItem = '{funcSqlText(pclsEvent.nItem)}' OR  nItem = '{clsFunction.funcConvStrToInt(pclsEvent.nItem)}' ) ";
            varSql += $" AND ( nItemDue = '{funcSqlText(pclsEvent.nItemDue)}' OR  nItemDue = '{clsFunction.funcConvStrToInt(pclsEvent.nItemDue)}' ) ";

            var varResult = await funcGetByFilterAsync(varSql);

            return varResult.FirstOrDefault();
        }

        /// <summary>
        /// Unordered list of every detail row stored under one key.
        /// </summary>
        public async Task<List<Event790700>> funcGetListByChaveAsync(string pChave)
        {
            string varSql = $"Chave = '{funcSqlText(pChave)}'";

            return await funcGetByFilterAsync(varSql);
        }

        /// <summary>
        /// Returns all detail rows of one parent event, matched on its key, its type and its
        /// sequence number in the same two forms.
        /// </summary>
        public async Task<List<Event790700>> funcGetListByEventAsync(Event pclsEvent)
        {

            string varSql = $"Chave = '{funcSqlText(pclsEvent.Chave)}' AND tpEvento = '{funcSqlText(pclsEvent.tpEvento)}'";
            varSql += $" AND ( nSeqEvento = '{funcSqlText(pclsEvent.nSeqEvento)}' OR nSeqEvento = '{clsFunction.funcConvStrToInt(pclsEvent.nSeqEvento)}' )";

            return await funcGetByFilterAsync(varSql);
        }

        /// <summary>
        /// Delegates to funcGetListByChaveAsync using the document's key.
        /// </summary>
        public async Task<List<Event790700>> funcGetListByDocAsync(Document pDocument)
        {
            return await funcGetListByChaveAsync(pDocument.Chave);
        }
        #endregion

        #region [ funcInsert ]

        public async Task<int> funcInsertAsync(Event790700 pObject)
        {
            return await funcInsertByObjectAsync(pObject, false);
        }

        #endregion

        #region [ funcUpdate ]
        public async Task<int> funcUpdateAsync(Event790700 pObject)
        {
            return await funcUpdateByObjectAsync(pObject, null, false);
        }
        #endregion

        #region [ funcDelete ]
        public async Task<int> funcDeleteAsync(Event790700 pObject)
        {
            return await funcDeleteByObjectAsync(pObject);
        }
        #endregion

        #region [ funcGetTotal ]

        public async Task<long> funcGetTotalAsync(string ptpEvento)
        {
            string varSql = $"tpEvento = '{funcSqlText(ptpEvento)}'";

            return await funcGetAbsTotalAsync(varSql);
        }

        /// <summary>
        /// An empty document list returns 0 without a query; duplicate keys are dropped before the
        /// IN clause is built.
        /// </summary>
        public async Task<long> funcGetTotalAsync(List<Document> pDocList)
        {
            if (pDocList.Count <= 0)
                return 0;

            var varIdList = pDocList.Select(r => r.Chave).Distinct().ToList();

            string varSql = funcGetSqlIn("Chave", varIdList);

            return await funcGetAbsTotalAsync(varSql);
        }
        #endregion

        #region [ funcRelease ]

        /// <summary>
        /// Deletes every detail row of the listed documents in one filtered delete. An empty list
        /// returns 0 without touching the store.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<Document> pDocList)
        {
            if (pDocList.Count <= 0)
                return 0;

            var varIdList = pDocList.Select(r => r.Chave).Distinct().ToList();

            string varSql = funcGetSqlIn("Chave", varIdList);

            return await funcDeleteByFilterAsync(varSql);
        }
        #endregion

    }
}
