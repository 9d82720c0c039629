/*
 * Reads and writes Document records through the inherited data-access base, building SQL WHERE
 * clauses as strings whose values are quote-escaped by funcSqlText. A static _clsBuffer holds a
 * clone of the document most recently read or written. Key lookups return a clone of it on a hit,
 * and most queries reset it to an empty Document. funcUpdateAsync compares against it to skip
 * unchanged writes and passes it as the prior state, so the tag, note and fiscal helpers call
 * funcSetBuffer before changing a document. Batch syncing splits a list into chunks sized by a
 * stored parameter, queries them concurrently under a semaphore, and copies each matched record's
 * fields back onto the caller's objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    /// <summary>
    /// Document store; every write path and most reads replace or clear the shared buffer, so a
    /// query's outcome can depend on which call ran last.
    /// </summary>
    public class clsDataDoc : clsAbsDataAccess<Document>
    {
        /// <summary>
        /// Static, so one buffer is shared by every instance; it holds a clone, never a caller's
        /// object, and an empty Document means nothing is cached.
        /// </summary>
        private static Document _clsBuffer = new Document();
        private static clsDataConfig _clsDataConfig = new clsDataConfig();
        /// <summary>
        /// Parameter store holding MAX_SQL_PARAM, which the batch lookup reads and may halve after
        /// a timeout.
        /// </summary>
        private static clsDataParameter _clsDataParam = new clsDataParameter();

        /// <summary>
        /// Creating any instance clears the shared buffer for all instances.
        /// </summary>
        public clsDataDoc()
        {
            _clsBuffer = new Document();
            var clsDataConfig = new clsDataConfig();
        }

        /// <summary>
        /// Doubles each single quote, so O'Neil becomes O''Neil inside a quoted literal; null
        /// returns null, and concatenating null yields nothing, so "Filial = '" + null + "'"
        /// becomes Filial = ''.
        /// </summary>
        private static string funcSqlText(string pValue)
        {
            return pValue?.Replace("'", "''");
        }

        /// <summary>
        /// Collects Chave from each document and drops duplicates, so a null Chave appears at most
        /// once; a null list throws.
        /// </summary>
        public List<string> funcGetDocKeyList(List<Document> pDocList)
        {
            var varKeyList = new List<string>();
            foreach (var varDoc in pDocList) varKeyList.Add(varDoc.Chave);
            return varKeyList.Distinct().ToList();
        }

        /// <summary>
        /// A cache hit needs both Filial and Chave to match the buffer. On a miss the buffer is
        /// cleared before querying, so a lookup that finds nothing leaves it empty.
        /// </summary>
        public async Task<Document> funcGetItemByKeyAsync(string pFilial, string pChave)
        {
            var varBuffer = _clsBuffer;
            if (varBuffer.Filial.IsEqual(pFilial) &&  varBuffer.Chave.IsEqual(pChave)) return varBuffer.GetClone();
            _clsBuffer = new Document();

            string varClause = "Filial = '" + funcSqlText(pFilial) + "'";
            varClause = varClause + " AND Chave = '" + funcSqlText(pChave) + "'";

            // Only the first matching row is used and cached; the caller gets the fetched instance
            // and the buffer gets a clone, so edits to one do not reach the other.
            var varDoc = (await funcGetByFilterAsync(varClause).ConfigureAwait(false)).FirstOrDefault();
            if (varDoc != null) _clsBuffer = varDoc.GetClone();
            return varDoc;
        }

        /// <summary>
        /// Never checks the buffer; it always queries on Filial, Ano, Mes, Num and Serie together.
        /// </summary>
        public async Task<Document> funcGetItemByMainDocAsync(Document pclsDoc)
        {
            _clsBuffer = new Document();

            string varClause = "Filial = '" + funcSqlText(pclsDoc.Filial) + "'";
            varClause = varClause + " AND Ano = '"+funcSqlText(pclsDoc.Ano)+"' AND Mes = '" + funcSqlText(pclsDoc.Mes) + "'";
            varClause = varClause + " AND Num = '" + funcSqlText(pclsDoc.Num) + "' AND Serie = '"+funcSqlText(pclsDoc.Serie)+"'";

            var varDoc = (await funcGetByFilterAsync(varClause).ConfigureAwait(false)).FirstOrDefault();
            if (varDoc != null) _clsBuffer = varDoc.GetClone();
            return varDoc;
        }


        /// <summary>
        /// Sets emitida to 'X' on rows whose filial equals emitid and whose emitida is empty or
        /// null, and returns the count from funcUpdateBySqlAsync; the buffer is cleared because
        /// rows change outside it.
        /// </summary>
        public async Task<int> funcFixDataTableDoc04Async()
        {
            _clsBuffer = new Document();

            string varSql = " UPDATE document SET emitida = 'X' ";
            varSql += " WHERE ( filial = emitid ) ";
            varSql += " AND ( emitida = '' OR emitida IS NULL ) ";
            return await funcUpdateBySqlAsync(varSql).ConfigureAwait(false);
        }


        /// <summary>
        /// Deletes model '95' rows whose filial differs from emitid, tomaid and every other party
        /// ID; an empty or null optional party ID counts as differing. Because emitid and tomaid
        /// have no null allowance, and filial &lt;&gt; NULL is not true in SQL, a row with either
        /// of them null is kept.
        /// </summary>
        public async Task<int> funcDeleteDocNFSeWithFiliaisIncorrectAsync()
        {
            _clsBuffer = new Document();

            string varSqlWhere = " ( filial<> emitid )  AND ";
            varSqlWhere += " ( filial<> tomaid) AND ";
            varSqlWhere += " ( filial<> destinid OR destinid = '' OR destinid is null)  AND ";
            varSqlWhere += " ( filial<> retiraid OR retiraid = '' OR retiraid is null)  AND ";
            varSqlWhere += " ( filial<> entregid OR entregid = '' OR entregid is null)  AND ";
            varSqlWhere += " ( filial<> remeteid OR remeteid = '' OR remeteid is null)  AND ";
            varSqlWhere += " ( filial<> expediid OR expediid = '' OR expediid is null)  AND ";
            varSqlWhere += " ( filial<> transpid OR transpid = '' OR transpid is null)  AND ";
            varSqlWhere += " ( filial<> prestid OR prestid = '' OR prestid is null )  AND ";
            varSqlWhere += " ( filial<> recebeid OR recebeid = '' OR recebeid is null)  AND ";
            varSqlWhere += " ( filial<> interid OR interid = '' OR interid is null)  AND ";
            varSqlWhere += " ( model = '95' ) ";
            return await funcDeleteByFilterAsync(varSqlWhere).ConfigureAwait(false);
        }

        /// <summary>
        /// Clones so later edits to pclsDoc leave the buffer holding the pre-edit state, which
        /// funcUpdateAsync compares against; null resets to an empty Document.
        /// </summary>
        public void funcSetBuffer(Document pclsDoc)
        {
            if (pclsDoc != null)
            {
                _clsBuffer = pclsDoc.GetClone();
                return;
            }
            _clsBuffer = new Document();
        }

        /// <summary>
        /// Static and buffer-free; returns each distinct Filial, and a null list throws.
        /// </summary>
        public static List<string> funcGetFilialList(List<Document> pclsDocList)
        {
            var varList = new List<string>();
            foreach (var varDoc in pclsDocList) varList.Add(varDoc.Filial);
            varList = varList.Distinct().ToList();
            return varList;
        }


        /// <summary>
        /// Same as funcGetFilialList but collects Tag.
        /// </summary>
        public static List<string> funcGetTagList(List<Document> pclsDocList)
        {
            var varList = new List<string>();
            foreach (var varDoc in pclsDocList) varList.Add(varDoc.Tag);
            varList = varList.Distinct().ToList();
            return varList;
        }

        /// <summary>
        /// Builds an IN clause from the CNPJ of each non-null item; for CNPJ values A and B it
        /// gives " Filial IN ( 'A','B' ) " after funcClearEnd trims the last comma. An empty list,
        /// or one with only null items, gives a clause that matches only empty or null Filial
        /// rather than no filter.
        /// </summary>
        public static string funcGetFilialSql(List<FilialView> pFilialList)
        {
            var varSql = string.Empty;
            var varListSql = string.Empty;

            foreach (var varItem in pFilialList)
            {
                if(varItem == null) continue;
                varListSql += "'" + funcSqlText(varItem.CNPJ) + "',";
            }

            if (!string.IsNullOrEmpty(varListSql))
            {
                varSql += " Filial IN ( " + varListSql.funcClearEnd(",") + " ) ";
            }
            else
            {
                varSql += " ( Filial = '' OR Filial IS NULL ) ";
            }
            return varSql;
        }


        /// <summary>
        /// A hit needs the buffer's HasXml to be "X" as well as a matching Chave, mirroring the
        /// query's condition, so a cached record without that flag forces a database read.
        /// </summary>
        public async Task<Document> funcGetItemByChaveHasXmlAsync(string pChave)
        {
            var varBuffer = _clsBuffer;
            if (varBuffer.Chave.IsEqual(pChave) && varBuffer.HasXml.IsEqual("X"))
                return varBuffer.GetClone();

            _clsBuffer = new Document();
            var varStrWhere = "Chave = '" + funcSqlText(pChave) + "' AND HasXml = 'X'";
            var varboDoc = (await funcGetByFilterAsync(varStrWhere).ConfigureAwait(false)).FirstOrDefault();
            if (varboDoc != null) _clsBuffer = varboDoc.GetClone();
            return varboDoc;
        }

        /// <summary>
        /// Matches on Chave alone, so a buffer from any Filial counts as a hit, and with several
        /// Filial rows the query takes the first.
        /// </summary>
        public async Task<Document> funcGetItemByChaveAsync(string pChave)
        {
            // As in the other lookups, this hit returns a clone of the buffer, so a caller that
            // changes the result does not change the cached copy.
            var varBuffer = _clsBuffer;
            if (varBuffer.Chave.IsEqual(pChave)) return varBuffer.GetClone();
            _clsBuffer = new Document();
            var varStrWhere = "Chave = '" + funcSqlText(pChave) + "'";
            var varClsDoc = (await funcGetByFilterAsync(varStrWhere).ConfigureAwait(false)).FirstOrDefault();
            if (varClsDoc != null) _clsBuffer = varClsDoc.GetClone();
            return varClsDoc;
        }

        /// <summary>
        /// Returns every row with this Chave within the given Filial set; with an empty Filial list
        /// only rows with empty or null Filial can match.
        /// </summary>
        public async Task<List<Document>> funcGetListKeyAsync(List<FilialView> pFilialList, string pChave)
        {
            var varFilialSql = funcGetFilialSql(pFilialList);
            _clsBuffer = new Document();
            varFilialSql = varFilialSql + " AND Chave = '" + funcSqlText(pChave) + "'";
            var varObjList = await funcGetByFilterAsync(varFilialSql).ConfigureAwait(false);
            return varObjList;
        }

        /// <summary>
        /// Fetches stored copies of the given documents by Filial and Chave in chunks. With 2000
        /// documents and a limit of 900, varCounter is 2 and the loop makes chunks of 900, 900 and
        /// 200; with 1800 the third chunk is empty and yields nothing. Chunks finish in any order,
        /// so the result does not follow input order, and documents with no stored row are absent.
        /// </summary>
        private async Task<List<Document>> funcGetListByListAsync(List<Document> pDocList)
        {
            var varDocList = new List<Document>();
            if (pDocList == null) return varDocList;
            var varObjLock = new object();


            // The stored limit is capped: empty becomes "900" and anything above 900 becomes
            // "900"; lower stored values, including halved ones, are used as they are.
            var varParamLimitStr =
                await _clsDataParam.funcGetAsync("MAX_SQL_PARAM", true, true).ConfigureAwait(false);
            if (varParamLimitStr.IsEmpty()) varParamLimitStr = "900";
            else if (varParamLimitStr.funcConvStrToInt() > 900) varParamLimitStr = "900";

            var varParamLimit = varParamLimitStr.funcConvStrToInt();
            var varCounter = pDocList.Count / varParamLimit;

            var varclsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true).ConfigureAwait(false);
            var varParallelThreads = varclsConfig.ParallelThreads.funcConvStrToInt();
            // Runs one chunk at a time unless the config says parallel and gives ParallelThreads
            // of at least 1.
            if(varclsConfig.IsParallel() == false || varParallelThreads < 1) varParallelThreads = 1;

            var varPartList = new List<IEnumerable<Document>>();
            for (var varIndex = 0; varIndex <= varCounter; varIndex++)
            {
                IEnumerable<Document> varPartItem = pDocList.Skip(varIndex * varParamLimit).Take(varParamLimit);
                varPartList.Add(varPartItem);
            }


            // The semaphore limits how many chunk queries run at once to varParallelThreads; every
            // chunk task starts at once but waits here for a slot.
            var varSemaphore = new SemaphoreSlim(varParallelThreads);
            await Task.WhenAll(varPartList.Select(async varObjItem =>
            {
                try
                {
                    await varSemaphore.WaitAsync();
                    var varPart = await funcGetListBySplitListAsync(varObjItem, varParamLimit).ConfigureAwait(false);
                    // The lock is needed because several chunk tasks append to the one result list
                    // concurrently.
                    lock (varObjLock)
                    {
                        varDocList.AddRange(varPart);
                    }
                }
                finally
                {
                    // Released in finally so a failing chunk still frees its slot; otherwise later
                    // chunks could wait forever.
                    varSemaphore.Release();
                }
            }));

            return varDocList;

        }

        /// <summary>
        /// ORs one (filial AND chave) pair per document into a single filter; funcClearEnd removes
        /// the trailing OR, and an empty chunk returns an empty list without querying.
        /// </summary>
        private async Task<List<Document>> funcGetListBySplitListAsync(IEnumerable<Document> pDocList, int pParLimit)
        {
            var varDocList = new List<Document>();


            var varStrSql = string.Empty;
            foreach (var varDocItem in pDocList)
                varStrSql += " ( filial = '" + funcSqlText(varDocItem.Filial) + "' AND chave = '" + funcSqlText(varDocItem.Chave) + "' ) OR";
            varStrSql = varStrSql.funcClearEnd("OR");

            if (varStrSql.IsEmpty()) return varDocList;
            varStrSql = "( " + varStrSql + " )";
            try
            {
                varDocList = await funcGetByFilterAsync(varStrSql).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // On a failure whose message passes the "timeout"/"expirou" check, the stored
                // limit is halved for later calls (900 becomes 450); limits below 100 are not
                // lowered.
                if (clsFunction.funcGetExceptionMessage("", ex).Contains("timeout", "expirou") && pParLimit >= 100)
                    await _clsDataParam.funcSetAsync("MAX_SQL_PARAM", $"{pParLimit / 2}", true).ConfigureAwait(false);
                // Fallback after any exception: one query per document, run in sequence; an
                // exception here propagates to the caller.
                foreach (var varDocItem in pDocList)
                {
                    var varStrWhere = "Filial = '" + funcSqlText(varDocItem.Filial) + "' AND Chave = '" + funcSqlText(varDocItem.Chave) + "'";
                    varDocList.AddRange(await funcGetByFilterAsync(varStrWhere).ConfigureAwait(false));
                }
            }

            return varDocList;
        }

        /// <summary>
        /// Fetches stored copies of the list, then for each input document copies every field
        /// listed in the Document metadata from its match onto the input object by reflection. With
        /// no stored match, a document with empty Model and Num gets values parsed from its key
        /// instead; others are left unchanged. Returns the same list, updated in place.
        /// </summary>
        public async Task<List<Document>> funcGetSyncListByListAsync(List<Document> pDocList)
        {
            var varZalnolixDocList =
                await funcGetListByListAsync(pDocList).ConfigureAwait(false);
            var varFieldList = clsObjectBuffer.funcGet<Document>().Fields;

            await Task.WhenAll(pDocList.Select(async varclsDocItem =>
            {
                Document varclsZalnolixItem = null;
                varclsZalnolixItem = varZalnolixDocList.FirstOrDefault(r =>
                    r.Filial.IsEqual(varclsDocItem.Filial) && r.Chave.IsEqual(varclsDocItem.Chave));
                if (varclsZalnolixItem == null)
                {
                    if (varclsDocItem.Model.IsEmpty() && varclsDocItem.Num.IsEmpty())
                        varclsZalnolixItem = funcGetDocFromKey(varclsDocItem.Filial, varclsDocItem.Chave);
                    if (varclsZalnolixItem == null) return;
                }

                // Each field is copied in its own Task.Run; the tasks write different properties
                // of the same target object.
                await Task.WhenAll(varFieldList.Select(varclsField =>
                    Task.Run(() =>
                    {
                        var varobjProp = varclsField.Property;
                        var varobjValue = varobjProp.GetValue(varclsZalnolixItem);
                        varobjProp.SetValue(varclsDocItem, varobjValue);
                    })));
            }));

            return pDocList;
        }

        /// <summary>
        /// Uses the Filial's CNPJ as the Filial value and also fills TomaID and TomaNome from it.
        /// </summary>
        public Document funcGetDocFromKey(FilialView pFilial, string pDocKey)
        {
            var varObjDoc = funcGetDocFromKey(pFilial.CNPJ, pDocKey);
            if (varObjDoc == null) return varObjDoc;
            varObjDoc.TomaID = pFilial.CNPJ;
            varObjDoc.TomaNome = pFilial.Nome;
            return varObjDoc;
        }

        /// <summary>
        /// Builds a Document from the key alone without a database read or buffer change. An empty
        /// key returns a blank Document with no Filial. A non-empty key shorter than two characters
        /// throws in Substring when cUF is read.
        /// </summary>
        public Document funcGetDocFromKey(string pFilial, string pDocKey)
        {
            var varXmlHelper = new clsXmlHelper();
            var varDoc = new Document();
            if (pDocKey.IsEmpty()) return varDoc;

            varDoc.Filial = pFilial;
            varDoc.Chave = pDocKey;

            varDoc.Model = pDocKey.funcGetDFeModel();
            varDoc.EmitID = varDoc.Chave.funcGetDFeIdent();
            varDoc.Num = varDoc.Chave.funcGetDFeNum();
            varDoc.cUF = varDoc.Chave.Substring(0, 2);
            varDoc.Ano = varDoc.Chave.funcGetDFeYear();
            varDoc.Mes = varDoc.Chave.funcGetDFeMonth();
            varDoc.Serie = varDoc.Chave.funcGetDFeSerie();
            varDoc.DtEmi = varDoc.Chave.funcGetDateFromDocKey();
            // The time uses a 24-hour clock, and it is the current time,
            // not a time read from the key.
            varDoc.HrEmi = DateTime.Now.ToString("HH:mm:ss");

            return varDoc;
        }

        /// <summary>
        /// Processes documents one at a time. Each read goes through funcGetItemByKeyAsync, so the
        /// buffer ends on the last document found. Each hit is copied to a DocToPlugin with its
        /// items by Chave, and a null item list becomes empty. Documents not found are left out.
        /// </summary>
        public async Task<List<DocToPlugin>> funcGetListToPluginAsync(List<Document> pDocList)
        {
            var varObjList = new List<DocToPlugin>();

            var varclsDataDocItem = new clsDataDocItem();
            foreach (var varclsItem in pDocList)
            {
                var varItemDoc = await funcGetItemByKeyAsync(varclsItem.Filial, varclsItem.Chave).ConfigureAwait(false);
                if (varItemDoc != null)
                {
                    var varclsObject = funcCopy<Document, DocToPlugin>(varItemDoc);
                    varclsObject.ItemList =
                        await varclsDataDocItem.funcGetListByChaveAsync(varclsItem.Chave).ConfigureAwait(false);
                    if (varclsObject.ItemList == null)
                    {
                        varclsObject.ItemList = new List<DocItem>();
                    }

                    varObjList.Add(varclsObject);
                }
            }

            return varObjList;
        }

        /// <summary>
        /// Returns all rows for the key across every Filial value.
        /// </summary>
        public async Task<List<Document>> funcGetListByChaveAsync(string pChave)
        {

            _clsBuffer = new Document();

            string varlStrSql = "Chave = '" + funcSqlText(pChave) + "'";
            return await funcGetByFilterAsync(varlStrSql).ConfigureAwait(false);
        }

        /// <summary>
        /// Always filters on Num and Model. When InOutDoc is non-empty, it adds EmitID, DtEmi and a
        /// Valor equal to either pValor or pVlLiq as given. Otherwise it adds EmitID and, only if
        /// funcGetValue returns something, Valor with dots turned into commas, so a returned
        /// "10.50" is compared as "10,50". InOutDoc is only tested for emptiness.
        /// </summary>
        public async Task<List<Document>> funcGetListByExtDocModelFieldsAsync(string pNum, string pModel,
            string pEmitente, string pValor = "", string pDataEmit = "", string pVlLiq = "", string InOutDoc = null)
        {

            _clsBuffer = new Document();

            string varlStrSql = "Num = '" + funcSqlText(pNum) + "'" + "  AND Model = '" + funcSqlText(pModel) + "'";

            if (!InOutDoc.IsEmpty())
            {
                varlStrSql = varlStrSql + " AND EmitID = '" + funcSqlText(pEmitente) + "'";
                varlStrSql = varlStrSql + " AND DtEmi = '" + funcSqlText(pDataEmit) + "'";
                varlStrSql = varlStrSql + " AND (Valor = '" + funcSqlText(pValor) + "' OR Valor = '" + funcSqlText(pVlLiq) + "')";
            }
            else
            {
                varlStrSql = varlStrSql + " AND EmitID = '" + funcSqlText(pEmitente) + "'";

                string varFmtValue = pValor.funcGetValue().Replace('.', ',');
                if (!varFmtValue.IsEmpty()) varlStrSql = varlStrSql + " AND Valor = '" + funcSqlText(varFmtValue) + "'";
            }

            return await funcGetByFilterAsync(varlStrSql).ConfigureAwait(false);
        }


        /// <summary>
        /// Passes the SQL and paging straight to the base; the buffer is untouched.
        /// </summary>
        public async Task<List<Document>> funcGetListByFullSqlAsync(string pFullSql, long pPageSize, long pStart = 0)
        {
            return await funcAbsGetByFullSqlAsync(pFullSql, pPageSize, pStart).ConfigureAwait(false);
        }

        /// <summary>
        /// When the flag is set, the list is replaced by the stored copies, so documents with no
        /// stored row are skipped. Each document is then tagged one at a time, and the result is
        /// always true.
        /// </summary>
        public async Task<bool> funcSetTagAsync(List<Document> pDocList, string pTagCode, bool pSyncFromZalnolixFirst)
        {
            if (pSyncFromZalnolixFirst) pDocList = await funcGetListByListAsync(pDocList).ConfigureAwait(false);

            foreach (var varclsDoc in pDocList)
                await funcSetTagAsync(varclsDoc, pTagCode).ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// An unchanged tag returns without a write. The buffer is set before the tag changes so
        /// funcUpdateAsync sees the old state and writes the difference; it is cleared afterwards.
        /// </summary>
        public async Task<bool> funcSetTagAsync(Document pclsDoc, string pTagCode)
        {
            if (pclsDoc.Tag.IsEqual(pTagCode)) return true;
            funcSetBuffer(pclsDoc);
            pclsDoc.Tag = pTagCode;
            pclsDoc = await funcSetUserAndDateTagAsync(pclsDoc).ConfigureAwait(false);
            await funcUpdateAsync(pclsDoc).ConfigureAwait(false);
            _clsBuffer = new Document();
            return true;
        }

        /// <summary>
        /// Stamps local time in the form yyyy-MM-ddTHH:mm:ss, where T is literal text, and the
        /// config's UserEmail; it changes and returns the same object.
        /// </summary>
        public async Task<Document> funcSetUserAndDateTagAsync(Document pclsDoc)
        {
            var varclsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true).ConfigureAwait(false);
            pclsDoc.TagDtHr = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            pclsDoc.TagUser = varclsConfig.UserEmail;
            return pclsDoc;
        }

        /// <summary>
        /// Same stamping as the tag version, but on the DocNote date and user fields.
        /// </summary>
        public async Task<Document> funcSetUserAndDateDocNoteAsync(Document pclsDoc)
        {
            var varclsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true).ConfigureAwait(false);
            pclsDoc.DocNoteDtHr = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            pclsDoc.DocNoteUser = varclsConfig.UserEmail;
            return pclsDoc;
        }


        /// <summary>
        /// The note is cut by funcSubString(1000) before saving; the equality check uses the
        /// untruncated input.
        /// </summary>
        public async Task<bool> funcSetDocNoteAsync(Document pclsDoc, string pDocNote)
        {
            if (pclsDoc.DocNote.IsEqual(pDocNote)) return true;
            funcSetBuffer(pclsDoc);
            pclsDoc.DocNote = pDocNote.funcSubString(1000);
            pclsDoc = await funcSetUserAndDateDocNoteAsync(pclsDoc).ConfigureAwait(false);
            await funcUpdateAsync(pclsDoc).ConfigureAwait(false);
            _clsBuffer = new Document();
            return true;
        }

        /// <summary>
        /// Each document is buffered before its note is cleared, so every update writes only the
        /// changed note, date and user.
        /// </summary>
        public async Task<bool> funcRemoveDocNoteAsync(List<Document> pDocList, bool pSyncFromZalnolixFirst)
        {
            if (pSyncFromZalnolixFirst) pDocList = await funcGetListByListAsync(pDocList).ConfigureAwait(false);

            foreach (var varclsDoc in pDocList)
            {
                funcSetBuffer(varclsDoc);
                varclsDoc.DocNote = string.Empty;
                await funcSetUserAndDateDocNoteAsync(varclsDoc).ConfigureAwait(false);
                await funcUpdateAsync(varclsDoc).ConfigureAwait(false);
            }

            _clsBuffer = new Document();
            return true;
        }


        /// <summary>
        /// Clears the four fiscal registration fields on each document without stamping a user or
        /// time.
        /// </summary>
        public async Task<bool> funcResetFiscalAsync(List<Document> pDocList, bool pSyncFromZalnolixFirst)
        {
            if (pSyncFromZalnolixFirst) pDocList = await funcGetListByListAsync(pDocList).ConfigureAwait(false);
            foreach (var varclsDoc in pDocList)
            {
                funcSetBuffer(varclsDoc);
                varclsDoc.DtRegFisc = string.Empty;
                varclsDoc.UsRegFisc = string.Empty;
                varclsDoc.DtEntFisc = string.Empty;
                varclsDoc.DcNumFisc = string.Empty;
                await funcUpdateAsync(varclsDoc).ConfigureAwait(false);
            }

            _clsBuffer = new Document();
            return true;
        }

        /// <summary>
        /// Normalizes Emitida and caps DocNote before inserting, then buffers a clone of what was
        /// inserted. The TOTAL_DOCS_ counter for the document's Model is raised only when the
        /// insert reports at least one row.
        /// </summary>
        public async Task<int> funcInsertAsync(Document pObject)
        {
            pObject.Emitida = pObject.Emitida.funcGetValue();
            pObject.DocNote = pObject.DocNote.funcSubString(1000);
            var varclsReturn = await funcInsertByObjectAsync(pObject).ConfigureAwait(false);
            _clsBuffer = pObject.GetClone();

            if (varclsReturn >= 1)
                await new clsDataParameter().funcAddCounterAsync("TOTAL_DOCS_" + pObject.Model).ConfigureAwait(false);

            clsDataGeral.funcClearDummyDocAsync(pObject).ConfigureAwait(false);

            return varclsReturn;
        }

        /// <summary>
        /// Returns 1 without touching the database when the object equals the buffer. Otherwise the
        /// buffer is passed as the prior state and then replaced by the new one, so repeated
        /// updates of the same object write only what changed since the last call.
        /// </summary>
        public async Task<int> funcUpdateAsync(Document pObject)
        {
            if (funcIsEqual(typeof(Document), _clsBuffer, pObject)) return 1;
            pObject.DocNote = pObject.DocNote.funcSubString(1000);
            pObject.Emitida = pObject.Emitida.funcGetValue();
            var varclsReturn = await funcUpdateByObjectAsync(pObject, _clsBuffer).ConfigureAwait(false);
            _clsBuffer = pObject.GetClone();
            return varclsReturn;
        }

        /// <summary>
        /// Clears the buffer after deleting so a later lookup cannot return the removed record.
        /// </summary>
        public async Task<int> funcDeleteAsync(Document pObject)
        {
            var varclsReturn = await funcDeleteByObjectAsync(pObject).ConfigureAwait(false);
            _clsBuffer = new Document();
            return varclsReturn;
        }


        /// <summary>
        /// These count helpers only read and never touch the buffer; the raw-SQL overloads pass the
        /// caller's filter through unescaped.
        /// </summary>
        public async Task<long> funcGetTotalByModelAsync(string pModel)
        {
            string varStrWhere = "Model = '" + funcSqlText(pModel) + "'";
            return await funcGetAbsTotalAsync(varStrWhere).ConfigureAwait(false);
        }


        public async Task<long> funcGetTotalBySqlAsync(string pSqlStr)
        {
            return await funcGetAbsTotalAsync(pSqlStr).ConfigureAwait(false);
        }


        public async Task<long> funcGetTotalByFilialDocKeyAsync(string pFilial, string pDocKey)
        {
            string varStrWhere = "Filial = '" + funcSqlText(pFilial) + "'";
            varStrWhere = varStrWhere + " AND Chave = '" + funcSqlText(pDocKey) + "'";
            return await funcGetAbsTotalAsync(varStrWhere).ConfigureAwait(false);
        }

        public async Task<long> funcGetTotalByDocKeyAsync(string pDocKey)
        {
            string varStrWhere = "Chave = '" + funcSqlText(pDocKey) + "'";
            return await funcGetAbsTotalAsync(varStrWhere).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the SQL and reads each row as a dictionary, summing the column named pFldQuant into
        /// Quant and pFldValue into Value, ignoring case. Rows with quant 3 and 5 give Quant 8. A
        /// null value adds 0, and if both names are the same only Quant is summed.
        /// </summary>
        public async Task<DataResume> funcGetQuantValueByFullSqlAsync(string pFldQuant, string pFldValue, string pStrSql)
        {
            var varclsDataResume = new DataResume();

            var varList = await funcAbsGetByFullSqlWithTypeAsync<object>(pStrSql).ConfigureAwait(false);

            foreach (var varItem in varList)
            {
                foreach (var varField in (IDictionary<string, object>)varItem)
                {
                    if (varField.Key.Equals(pFldQuant, StringComparison.OrdinalIgnoreCase))
                        varclsDataResume.Quant += Convert.ToInt64(varField.Value);
                    else if (varField.Key.Equals(pFldValue, StringComparison.OrdinalIgnoreCase))
                        varclsDataResume.Value += Convert.ToDouble(varField.Value);
                }
            }

            return varclsDataResume;
        }

        /// <summary>
        /// The aliases item and quant match DataQuant's property names, giving one entry per model
        /// with its document count.
        /// </summary>
        public async Task<List<DataQuant>> funcGetTotalGroupByModelAsync()
        {
            string varlFullSql = "select model as item, count(chave) as quant ";
            varlFullSql += " from document group by model";
            return await funcAbsGetByFullSqlWithTypeAsync<DataQuant>(varlFullSql).ConfigureAwait(false);
        }

        /// <summary>
        /// An empty IN clause skips the query and returns an empty list.
        /// </summary>
        public async Task<List<Document>> funcGetListByKeyListAsync(List<string> pKeyList)
        {
            string varSqlIn = clsDataGeral.funcGetSqlIn("Chave", pKeyList);
            var varList = new List<Document>();
            if (!varSqlIn.IsEmpty())
                varList = await funcGetByFilterAsync(varSqlIn).ConfigureAwait(false);
            return varList;
        }


        public async Task<long> funcGetTotalAsync()
        {
            return await funcGetAbsTotalAsync().ConfigureAwait(false);
        }

        public async Task<long> funcGetTotalBySql(string pStrSql)
        {
            return await funcGetAbsTotalAsync(pStrSql).ConfigureAwait(false);
        }


        /// <summary>
        /// DtAut is compared as text with both bounds included, so the bounds must use the same
        /// format as the stored values.
        /// </summary>
        public async Task<long> funcGetTotalAsync(string pDateStart, string pDateEndOf)
        {
            string varStrWhere = "DtAut >= '" + funcSqlText(pDateStart) + "' AND DtAut <= '" + funcSqlText(pDateEndOf) + "' ";
            return await funcGetAbsTotalAsync(varStrWhere).ConfigureAwait(false);
        }


        /// <summary>
        /// Same date filter as the count, returning at most pPageSize rows.
        /// </summary>
        public async Task<List<Document>> funcGetListAsync(string pDateStart, string pDateEndOf, long pPageSize)
        {
            string varStrWhere = "DtAut >= '" + funcSqlText(pDateStart) + "' AND DtAut <= '" + funcSqlText(pDateEndOf) + "' ";
            return await funcGetByFilterAsync(varStrWhere, "", pPageSize).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes every row whose Chave is in the list, across all Filial values; an empty list
        /// returns 0 without a query.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<Document> pDocList)
        {
            if (pDocList.Count <= 0) return 0;
            var varKeyList = pDocList.Select(r => r.Chave).Distinct().ToList();
            string varSqlIn = funcGetSqlIn("Chave", varKeyList);
            _clsBuffer = new Document();
            return await funcDeleteByFilterAsync(varSqlIn).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Totals filled by funcGetQuantValueByFullSqlAsync; both start at zero.
    /// </summary>
    public class DataResume
    {
        public long Quant { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// One row of the per-model count: Item holds the model and Quant its count.
    /// </summary>
    public class DataQuant
    {
        public string Item { get; set; }
        public long Quant { get; set; }
    }
}
