/*
 * Reads, writes, counts and deletes fiscal event rows through the inherited clsAbsDataAccess
 * filter, insert, update and delete calls. Each WHERE clause is built as text, with single quotes
 * in values doubled. Most reads and every write also reset or refill the static _clsBuffer, which
 * funcUpdateAsync treats as the last stored state: in a read-then-update sequence, the new object
 * is compared against that copy and the database is skipped when they are equal. Because
 * _clsBuffer is static, all instances share it, so the last call through any instance sets the
 * baseline for the next update. Successful inserts also increment a per-type counter through
 * clsDataParameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using data.fiscal.io.Classes;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataEvent : clsAbsDataAccess<Event>
    {
        /// <summary>
        /// Baseline for funcUpdateAsync. It holds a clone of the row last read or written, or an
        /// empty Event after deletes, list reads and single reads that find nothing. Being static,
        /// it is shared by every instance.
        /// </summary>
        private static Event _clsBuffer;
        /// <summary>
        /// Default order for list reads: authorization date, then time, ascending, so the first
        /// element of a list is the earliest.
        /// </summary>
        private string _SqlOrder = "DtAut ASC, HrAut ASC";

        public clsDataEvent()
        {
            var _clsBuffer = new Event();
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal; for example,
        /// a'b becomes a''b. A null value stays null and then interpolates as nothing, giving ''.
        /// </summary>
        private static string funcSqlText(string pValue)
        {
            return pValue?.Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into quoted literals for an IN clause. Each item is trimmed
        /// of spaces, then of surrounding quotes, and then escaped, so "A, 'B' ,C" becomes 'A',
        /// 'B', 'C'. A null or blank input is returned unchanged.
        /// </summary>
        private static string funcSqlTextList(string pValueList)
        {
            if (string.IsNullOrWhiteSpace(pValueList))
                return pValueList;

            return string.Join(", ", pValueList.Split(',')
                                               .Select(r => $"'{funcSqlText(r.Trim().Trim('\''))}'"));
        }

        #region [ funcGet ]

        /// <summary>
        /// Looks up by the composite key taken from an existing event; the overload below
        /// normalizes the sequence number.
        /// </summary>
        public async Task<Event> funcGetItemByKeyAsync(Event pclsEvent)
        {
            return await funcGetItemByKeyAsync(pclsEvent.Chave, pclsEvent.tpEvento, pclsEvent.nSeqEvento);
        }

        /// <summary>
        /// Returns all events for one key in _SqlOrder order. A null result from the filter call is
        /// replaced by an empty list. Unlike the other reads, this one leaves the buffer untouched.
        /// </summary>
        public async Task<List<Event>> funcGetEventListByKeyAsync(string pChave)
        {

            string varSql =  $"Chave = '{funcSqlText(pChave)}'";
            
            return await funcGetByFilterAsync(varSql, _SqlOrder) ?? new List<Event>();
        }

        /// <summary>
        /// nSeqEvento may be stored with or without zero padding, so the number is matched in three
        /// forms. For "5" the filter accepts '5', '05' or '005'; for "12" it accepts '12', '12' or
        /// '012'. The first match is cloned into the buffer. When nothing matches, null is returned
        /// and the buffer stays an empty Event.
        /// </summary>
        public async Task<Event> funcGetItemByKeyAsync(string pChave, string ptpEvento, string pSeqEvento)
        {
            _clsBuffer = new Event();

            int varSeq = clsFunction.funcConvStrToInt(pSeqEvento);
            string varSeq02 = varSeq.ToString().PadLeft(2, '0');
            string varSeq03 = varSeq.ToString().PadLeft(3, '0');

            string varSql = $"Chave = '{funcSqlText(pChave)}'";
            varSql += $" AND tpEvento = '{funcSqlText(ptpEvento)}'";
            varSql += $" AND ( nSeqEvento = '{varSeq}' OR nSeqEvento = '{varSeq02}' OR nSeqEvento = '{varSeq03}')";

            var varResult = (await funcGetByFilterAsync(varSql)).FirstOrDefault();

            if(varResult != null)
                _clsBuffer = varResult.GetClone();

            return varResult;
        }

        /// <summary>
        /// Reads at most pLimit events for the key and type, newest emission date and time first,
        /// then picks the one with the highest numeric nSeqEvento among them. Rows beyond those
        /// pLimit are never considered.
        /// </summary>
        public async Task<Event> funcGetLastSeq(string pChave, string ptpEvento, int pLimit)
        {
            _clsBuffer = new Event();

            string varWhere = $"Chave = '{funcSqlText(pChave)}'";

            varWhere += $" AND tpEvento = '{funcSqlText(ptpEvento)}'";
            string varOrder = "DtEmi DESC, HrEmi DESC";

            List<Event> clsCollection = await funcGetByFilterAsync(varWhere, varOrder, pLimit);

            // Sorting on the integer value rather than the text ranks "10" above "9". For example,
            // rows "01", "3" and "002" compare as 1, 3 and 2, so the "3" row wins.
            var varResult = clsCollection?.OrderByDescending(e => clsFunction.funcConvStrToInt(e.nSeqEvento)).FirstOrDefault();
            if( varResult != null )
                _clsBuffer = varResult.GetClone();

            return varResult;
        }

        /// <summary>
        /// Reads this key's events of the given type through a second instance, ordered by
        /// authorization date and time. Rows with an empty Protc are dropped, and the earliest
        /// remaining row is returned, or null. The buffer is static, so the inner list call resets
        /// it before this method sets it.
        /// </summary>
        public async Task<Event> funcGetEventDoneAsync( string pChave, string pEvent )
        {
            clsDataEvent clsData = new clsDataEvent();
            _clsBuffer = new Event();

            var varResult = await clsData.funcGetListByChaveTpEventoAsync(pChave, pEvent);
            varResult.RemoveAll(r => clsFunction.IsEmpty(r.Protc));
            Event varItem = varResult.FirstOrDefault();
           
            if (varItem != null)
                _clsBuffer = varItem.GetClone();

            return varItem;
        }

        /// <summary>
        /// True when at least one event of this type for the key has a non-empty Protc.
        /// </summary>
        public async Task<bool> funcIsEventDoneAsync( string pChave, string pEvent )
        {
            return await funcGetEventDoneAsync( pChave, pEvent ) != null;
        }

        /// <summary>
        /// Sets the baseline that the next funcUpdateAsync compares against, for events obtained
        /// other than through the reads here.
        /// </summary>
        public void funcSetBuffer(Event pclsEvent)
        {
            _clsBuffer = pclsEvent.GetClone();
        }

        /// <summary>
        /// Returns the first row the filter call yields for the key and type; no order is passed. A
        /// clone of that row is buffered.
        /// </summary>
        public async Task<Event> funcGetItemByChaveTpEventoAsync(string pChave, string ptpEvento)
        {
            _clsBuffer = new Event();

            string varSql = $"Chave = '{funcSqlText(pChave)}'";
            varSql += $" AND tpEvento = '{funcSqlText(ptpEvento)}'";


            var varResult = (await funcGetByFilterAsync(varSql)).FirstOrDefault();

            if (varResult != null)
                _clsBuffer = varResult.GetClone();

            return varResult;
        }

        /// <summary>
        /// Same pattern, matching on key and Protc instead of type.
        /// </summary>
        public async Task<Event> funcGetItemByChaveProtcAsync(string pChave, string pProtc)
        {
            _clsBuffer = new Event();

            string varSql = $"Chave = '{funcSqlText(pChave)}'";
            varSql += $" AND Protc = '{funcSqlText(pProtc)}'";


            var varResult = (await funcGetByFilterAsync(varSql)).FirstOrDefault();

            if (varResult != null)
                _clsBuffer = varResult.GetClone();

            return varResult;
        }

        /// <summary>
        /// Adds ProtRef to the key-and-type match; the first match is buffered.
        /// </summary>
        public async Task<Event> funcGetItemByChaveTpEvtProtRefAsync(string pChave, string ptpEvento, string pProtRef)
        {
            _clsBuffer = new Event();

            string varSql = $"Chave = '{funcSqlText(pChave)}'";
            varSql += $" AND tpEvento = '{funcSqlText(ptpEvento)}'";
            varSql += $" AND ProtRef = '{funcSqlText(pProtRef)}'";


            var varResult = (await funcGetByFilterAsync(varSql)).FirstOrDefault();

            if (varResult != null)
                _clsBuffer = varResult.GetClone();

            return varResult;
        }

        public async Task<Event> funcGetItemByChaveTpEvtProtcAsync(string pChave, string ptpEvento, string pProtc)
        {
            _clsBuffer = new Event();

            string varSql = $"Chave = '{funcSqlText(pChave)}'";
            varSql += $" AND tpEvento = '{funcSqlText(ptpEvento)}'";
            varSql += $" AND Protc = '{funcSqlText(pProtc)}'";


            var varResult = (await funcGetByFilterAsync(varSql)).FirstOrDefault();

            if (varResult != null)
                _clsBuffer = varResult.GetClone();

            return varResult;
        }

        /// <summary>
        /// List reads reset the buffer and do not refill it, so an update that follows them has no
        /// stored row as its baseline.
        /// </summary>
        public async Task<List<Event>> funcGetListByChaveAsync(string pChave)
        {
            _clsBuffer = new Event();

            string varSql = $"Chave = '{funcSqlText(pChave)}'";
         
            return await funcGetByFilterAsync(varSql, _SqlOrder);
        }

        public async Task<List<Event>> funcGetListByChaveTpEventoAsync(string pChave, string ptpEvento)
        {
            _clsBuffer = new Event();

            string varSql = $"Chave = '{funcSqlText(pChave)}'";
            varSql += $" AND tpEvento = '{funcSqlText(ptpEvento)}'";

            return await funcGetByFilterAsync(varSql, _SqlOrder);
        }

        public async Task<List<Event>> funcGetListByDocAsync(Document pDocument)
        {
            _clsBuffer = new Event();
            string varSql = $"Chave = '{funcSqlText(pDocument.Chave)}'";
         
            return await funcGetByFilterAsync(varSql, _SqlOrder);
        }

        #endregion

        #region [ funcInsert ]

        /// <summary>
        /// Inserts the events one at a time through funcInsertAsync, so each gets its counter
        /// increment, and the buffer ends up holding a clone of the last item. A null list inserts
        /// nothing.
        /// </summary>
        public async Task<int> funcInsertByRangeAsync(List<Event> pObjectList)
        {
            int varclsReturn = 0;
            if (pObjectList == null)
                return varclsReturn;

            foreach (var item in pObjectList)
                 await funcInsertAsync(item);


            return varclsReturn;
        }

        /// <summary>
        /// The buffer is set to the inserted object even when the insert reports 0. When at least
        /// one row is reported, the counter named TOTAL_EVTS_ plus the event type is incremented;
        /// for type X that is TOTAL_EVTS_X.
        /// </summary>
        public async Task<int> funcInsertAsync(Event pObject)
        {
            int varclsReturn = 0;

            varclsReturn = await funcInsertByObjectAsync(pObject, false);
            _clsBuffer = pObject.GetClone();

            if (varclsReturn >= 1)
            {
                var varCN = new clsDataParameter();
                await varCN.funcAddCounterAsync("TOTAL_EVTS_" + pObject.tpEvento, true);
            }

            return varclsReturn;
        }

        #endregion

        #region [ funcUpdate ]
        public async Task<int> funcUpdateAsync(Event pObject)
        {
            // When funcIsEqual finds the object equal to the buffered baseline, the database is
            // skipped and 1 is reported.
            if (funcIsEqual(typeof(Event), _clsBuffer, pObject))
                return 1;

            // The baseline is passed along with the new object. Afterwards the new state becomes
            // the baseline, so a repeated update with no changes is skipped.
            int varclsReturn = await funcUpdateByObjectAsync(pObject, _clsBuffer, false);

            _clsBuffer = pObject.GetClone();

            return varclsReturn;
        }
        #endregion

        #region [ funcDelete ]
        /// <summary>
        /// Deletes every event of a type across all keys, then clears the baseline.
        /// </summary>
        public async Task<int> funcDeleteByTpEventoAsync(string pTpEvento)
        {
            string varSql = $"tpEvento = '{funcSqlText(pTpEvento)}'";

            var varResult = await funcDeleteByFilterAsync(varSql);
            
            _clsBuffer = new Event();

            return varResult;
        }

        /// <summary>
        /// Clearing the buffer after the delete stops a later update from being compared against
        /// the removed row.
        /// </summary>
        public async Task<int> funcDeleteAsync(Event pObject)
        {
            var varResult = await funcDeleteByObjectAsync(pObject);

            _clsBuffer = new Event();

            return varResult;
        }
        #endregion

        #region [ funcGetTotal ]

        public async Task<long> funcGetTotalByDocAsync(Document pDocument)
        {
            string varSql = $"Chave = '{funcSqlText(pDocument.Chave)}'";
           
            return await funcGetAbsTotalAsync(varSql);
        }

        /// <summary>
        /// Counts a document's events except the listed types; pExceptList "A,B" yields tpEvento
        /// NOT IN ( 'A', 'B' ).
        /// </summary>
        public async Task<long> funcGetTotalByDocAsync(Document pDocument, string pExceptList)
        {
            string varSql = $"Chave = '{funcSqlText(pDocument.Chave)}'";
            varSql += $" AND tpEvento NOT IN ( {funcSqlTextList(pExceptList)} ) ";
           
            return await funcGetAbsTotalAsync(varSql);
        }

        public async Task<long> funcGetTotalAsync(string ptpEvento)
        {
            string varSql = $"tpEvento = '{funcSqlText(ptpEvento)}'";

            return await funcGetAbsTotalAsync(varSql);
        }

        public async Task<long> funcGetTotalAsync(Document pDocument, string ptpEvento01)
        {
            string varSql = $" Chave = '{funcSqlText(pDocument.Chave)}'";
            varSql += $" AND tpEvento = '{funcSqlText(ptpEvento01)}' ";
            
            return await funcGetAbsTotalAsync(varSql);
        }
        /// <summary>
        /// The parentheses around the four OR terms keep the Chave condition applied to all of
        /// them. Without them, AND would bind first, and events of types 2 to 4 from other
        /// documents would also be counted.
        /// </summary>
        public async Task<long> funcGetTotalAsync(Document pDocument, string ptpEvento01, string ptpEvento02 ,string ptpEvento03, string ptpEvento04) 
        {
            string varSql = $" Chave = '{funcSqlText(pDocument.Chave)}'";
            varSql += $" AND ( tpEvento = '{funcSqlText(ptpEvento01)}'";
            varSql += $" OR tpEvento = '{funcSqlText(ptpEvento02)}'";
            varSql += $" OR tpEvento = '{funcSqlText(ptpEvento03)}'";
            varSql += $" OR tpEvento = '{funcSqlText(ptpEvento04)}' )";
           
            return await funcGetAbsTotalAsync(varSql);
        }

        /// <summary>
        /// Runs a full SQL statement rather than a filter and maps the item and quant columns onto
        /// DataQuant: one row per event type with its event count.
        /// </summary>
        public async Task<List<DataQuant>> funcGetTotalGroupByTypeAsync()
        {
            string varSql = $"select tpevento as item, count(chave) as quant ";
            varSql += $" from event group by tpevento";
            return await funcAbsGetByFullSqlWithTypeAsync<DataQuant>(varSql);
        }

        /// <summary>
        /// An empty document list returns 0 before any IN clause is built; duplicate keys are
        /// removed first.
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

        #region [ funcGetList ]

        /// <summary>
        /// Returns every event of the listed documents, unordered, through a single IN filter. An
        /// empty document list gives an empty list.
        /// </summary>
        public async Task<List<Event>> funcGetListAsync(List<Document> pDocList)
        {
            if (pDocList.Count <= 0)
                return new List<Event>();

            var varIdList = pDocList.Select(r => r.Chave).Distinct().ToList();

            string varSql = funcGetSqlIn("Chave", varIdList);

            return await funcGetByFilterAsync(varSql);
        }

        #endregion

        #region [ funcRelease ]

        /// <summary>
        /// Deletes all events of the listed documents in one filtered delete and clears the buffer.
        /// Returns the count that funcDeleteByFilterAsync reports.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<Document> pDocList)
        {
            if (pDocList.Count <= 0)
                return 0;

            var varIdList = pDocList.Select(r => r.Chave).Distinct().ToList();

            string varSql = funcGetSqlIn("Chave", varIdList);
            _clsBuffer = new Event();

            return await funcDeleteByFilterAsync(varSql);
        }
        #endregion
    }
}
