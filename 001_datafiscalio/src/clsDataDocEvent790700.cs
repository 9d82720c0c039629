/*
 * Reads and updates the data behind the event-790700 view: a Document row merged with one matching
 * Event790700 row. Document lookups go through a separate clsDataDoc instance, while event lookups
 * use this class's own table. Updates write only the Document part back. Filters are built as SQL
 * text, with every value passed through funcSqlText first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDocEvent790700 : clsAbsDataAccess<Event790700>
    {
        /// <summary>
        /// Never returns null. A missing document gives an empty DocEvent790700, and a missing or
        /// unrequested event gives the document fields alone. When an event is found, its fields
        /// overwrite the event part of the view.
        /// </summary>
        public async Task<DocEvent790700> funcGetItemByKeyAsync(ObjDocView pObjDocView)
        {
            var varDocView = new DocEvent790700();
            string varSqlStr01 = " Filial = '" + funcSqlText(pObjDocView.FiliaKey) + "' and  Chave = '" + funcSqlText(pObjDocView.DocmtKey) + "'";
            var varDoc = (await new clsDataDoc().funcGetByFilterAsync(varSqlStr01, "", 0, 0, typeof(Document))).FirstOrDefault();
            if (varDoc == null)
            {
                return varDocView;
            }
            varDocView = funcCopy<Document, DocEvent790700>(varDoc);
            if (string.IsNullOrEmpty(pObjDocView.EventKey))
            {
                return varDocView;
            }
            varSqlStr01 = " Chave = '" + funcSqlText(pObjDocView.DocmtKey) + "' AND tpEvento = '" + funcSqlText(pObjDocView.EventKey) + "'  AND  ";
            // Sequence and item are each matched both as the text given and in their
            // funcConvStrToInt form. A stored value written either way can therefore match.
            varSqlStr01 = varSqlStr01 + string.Format(" ( nSeqEvento = '{0}' OR nSeqEvento = '{1}' ) AND  ", funcSqlText(pObjDocView.SequcKey), clsFunction.funcConvStrToInt(pObjDocView.SequcKey));
            varSqlStr01 = varSqlStr01 + string.Format(" ( nItem = '{0}' OR nItem = '{1}' )", funcSqlText(pObjDocView.NItemKey), clsFunction.funcConvStrToInt(pObjDocView.NItemKey));
            // If several events match, only the first returned row is used.
            var varEvento = (await funcGetByFilterAsync(varSqlStr01, "", 0, 0)).FirstOrDefault();
            if (varEvento == null)
            {
                return varDocView;
            }
            varDocView.TpEvento = varEvento.tpEvento;
            varDocView.nSeqEvento = varEvento.nSeqEvento;
            varDocView.nDue = varEvento.nDue;
            varDocView.nItem = varEvento.nItem;
            varDocView.nItemDue = varEvento.nItemDue;
            varDocView.qItem = varEvento.qItem;
            varDocView.dtEmbarque = varEvento.dtEmbarque;
            varDocView.hrEmbarque = varEvento.hrEmbarque;
            varDocView.dtAverbacao = varEvento.dtAverbacao;
            varDocView.hrAverbacao = varEvento.hrAverbacao;
            varDocView.motAlteracao = varEvento.motAlteracao;
            return varDocView;
        }

        public async Task<List<Event790700>> funcGetListByChaveAsync(string pChave)
        {
            string varSqlStr01 = " Chave = '" + funcSqlText(pChave) + "'";
            return await funcGetByFilterAsync(varSqlStr01, "", 0, 0);
        }

        public async Task<List<Event790700>> funcGetListByDueItemAsync(string pnDue, string nItemDue)
        {
            string varSqlStr01 = " nDue = '" + funcSqlText(pnDue) + "' AND ";
            // Matches nItemDue both as text and in its funcConvStrToInt form, as the item lookup
            // above does.
            varSqlStr01 = varSqlStr01 + string.Format(" ( nItemDue = '{0}' OR nItemDue = '{1}' )", funcSqlText(nItemDue), clsFunction.funcConvStrToInt(nItemDue));
            return await funcGetByFilterAsync(varSqlStr01, "", 0, 0);
        }

        public async Task<List<DocEvent790700>> funcGetListByFullSqlAsync(string pFullSql, long pPageSize)
        {
            return await funcAbsGetByFullSqlWithTypeAsync<DocEvent790700>(pFullSql, pPageSize);
        }
        
        /// <summary>
        /// Saves only the Document columns. The view is copied into a Document and updated through
        /// that object, so event fields set on the view are not written.
        /// </summary>
        public async Task<int> funcUpdateDocAsync(DocEvent790700 pObject)
        {
            Document varDocument = funcCopy<DocEvent790700, Document>(pObject);
            var varRetFunc = await funcUpdateByObjectAsync(varDocument);
            return varRetFunc;
        }

        /// <summary>
        /// When the IN filter comes back empty, no query runs and an empty list is returned.
        /// </summary>
        public async Task<List<Event790700>> funcGetListByChaveListAsync(List<string> pDocList)
        {
            var varFilterSql = clsDataGeral.funcGetSqlIn("Chave", pDocList);
            List<Event790700> varRetFunc = new List<Event790700>();
            if (clsFunction.IsEmpty(varFilterSql) == false)
            {
                varRetFunc = await funcGetByFilterAsync(varFilterSql);
            }
            return varRetFunc;
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted SQL literal.
        /// </summary>
        private static string funcSqlText(string pValue)
        {
            return clsFunction.funcGetValue(pValue, "").Replace("'", "''");
        }
    }
}
