/*
 * Builds and saves DocumentView objects. Each one is a Document row, found by branch and key
 * through clsDataDoc, optionally merged with one event row from clsDataEvent. Lists can come from
 * caller-supplied SQL. Updates copy the view back into a Document and save only that.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDocView : clsAbsDataAccess<Document>
    {
        /// <summary>
        /// Never returns null. Without a document the view is empty, and without an event key or a
        /// matching event only the document fields are filled. Unlike the event-790700 view,
        /// nSeqEvento is matched only as the text given.
        /// </summary>
        public async Task<DocumentView> funcGetItemByKeyAsync(ObjDocView pObjDocView)
        {
            var varDocView = new DocumentView();
            var varData = new clsDataDoc();
            string varSqlStr01 = " Filial = '" + funcSqlText(pObjDocView.FiliaKey) + "' and  Chave = '" + funcSqlText(pObjDocView.DocmtKey) + "'";
            var varDoc = (await varData.funcGetByFilterAsync(varSqlStr01)).FirstOrDefault();
            if (varDoc == null)
            {
                return varDocView;
            }
            varDocView = funcCopy<Document, DocumentView>(varDoc);
            if (clsFunction.IsEmpty(pObjDocView.EventKey) == true)
            {
                return varDocView;
            }
            var varDataEvent = new clsDataEvent();
            varSqlStr01 = " Chave = '" + funcSqlText(pObjDocView.DocmtKey) + "' AND ";
            varSqlStr01 = varSqlStr01 + " tpEvento = '" + funcSqlText(pObjDocView.EventKey) + "' AND ";
            varSqlStr01 = varSqlStr01 + " nSeqEvento = '" + funcSqlText(pObjDocView.SequcKey) + "'";
            var varEvento = (await varDataEvent.funcGetByFilterAsync(varSqlStr01)).FirstOrDefault();
            if (varEvento == null)
            {
                return varDocView;
            }
            varDocView.TpEvento = varEvento.tpEvento;
            varDocView.nSeqEvento = varEvento.nSeqEvento;
            varDocView.EvtDtAut = varEvento.DtAut;
            varDocView.EvtxJust = varEvento.xJust;
            varDocView.EvtxMotivo = varEvento.xMotivo;
            varDocView.EvtxObs = varEvento.xObs;
            return varDocView;
        }

        /// <summary>
        /// Runs the caller's full SQL and maps the rows into DocumentView, passing pPageSize on
        /// unchanged.
        /// </summary>
        public async Task<List<DocumentView>> funcGetListByFullSqlAsync(string pFullSql, long pPageSize)
        {
            return await funcAbsGetByFullSqlWithTypeAsync<DocumentView>(pFullSql, pPageSize);
        }

        /// <summary>
        /// Only the Document columns are saved, so the event fields set on the view are not
        /// written.
        /// </summary>
        public async Task<int> funcUpdateDocAsync(DocumentView pObject)
        {
            Document varDocument = funcCopy<DocumentView, Document>(pObject);
            var varRetFunc = await funcUpdateByObjectAsync(varDocument);
            return varRetFunc;
        }

        private static string funcSqlText(string pValue)
        {
            return clsFunction.funcGetValue(pValue, "").Replace("'", "''");
        }
    }
}
