/*
 * Reads and writes DueHeader records through the inherited data-access methods, building each
 * WHERE filter as text, with single quotes doubled in every value. A static single-record buffer
 * holds a clone of the last record read by key, inserted or updated. Key lookups answer from it
 * when Filial and Num match, and list queries and deletes clear it. Bulk lookups split the input
 * into pages sized by the MAX_SQL_PARAM parameter and run them under a concurrency limit taken
 * from the configuration. JSON content is stored separately as a binary in the docbinary table,
 * keyed by the record's GuidJsonBin.
 */
using MySql.Data.MySqlClient;
using ObjectsComparer;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace data.fiscal.io
{
    public class clsDataDueHeader : clsAbsDataAccess<DueHeader>
    {
        /// <summary>
        /// Static, so every instance of this class shares one buffer. It holds a clone, never a
        /// caller's object, so later edits by callers do not change it.
        /// </summary>
        private static DueHeader _clsBuffer = new DueHeader();
        private static clsDataConfig _clsDataConfig = new clsDataConfig();
        private static clsDataParameter _clsDataParam = new clsDataParameter();

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Brien
        /// becomes O''Brien. A null value passes through as null.
        /// </summary>
        private static string funcSqlValue(string pValue)
        {
            return pValue?.Replace("'", "''");
        }

        public async Task<DueHeader> funcGetItemByKeyAsync(DueHeader pclsObject)
        {
            return await funcGetItemByKeyAsync(pclsObject.Filial, pclsObject.Num);
        }

        /// <summary>
        /// A null argument resets the buffer to an empty DueHeader, which then matches no real key.
        /// </summary>
        public void funcSetBuffer(DueHeader pclsDueHeader)
        {
            if (pclsDueHeader != null)
            {
                _clsBuffer = pclsDueHeader.GetClone();
                return;
            }

            _clsBuffer = new DueHeader();
        }

        /// <summary>
        /// An empty Filial or Num returns null without a query. A buffer hit returns a clone, so
        /// the caller cannot change the cached record.
        /// </summary>
        public async Task<DueHeader> funcGetItemByKeyAsync(string pFilial, string pDueNum)
        {
            if (clsFunction.IsEmpty(pFilial)) return null;
            if (clsFunction.IsEmpty(pDueNum)) return null;

            // Reads the static field once, so both comparisons and the clone use the same object
            // even if another call replaces the buffer meanwhile.
            var varBuffer = _clsBuffer;
            if (clsFunction.IsEqual(varBuffer.Filial, pFilial))
                if (clsFunction.IsEqual(varBuffer.Num, pDueNum))
                    return varBuffer.GetClone();

            string varSql = " Filial = '" + funcSqlValue(pFilial) + "' AND Num = '" + funcSqlValue(pDueNum) + "'";

            // Only the first row is kept if the filter matches several. A miss leaves the buffer
            // unchanged.
            DueHeader varObject = (await funcGetByFilterAsync(varSql)).FirstOrDefault();
            if (varObject != null)
                _clsBuffer = varObject.GetClone();

            return varObject;
        }

        public async Task<DueHeader> funcGetItemByRootKeyAsync(DueHeader pclsObject)
        {
            return await funcGetItemByRootKeyAsync(pclsObject.Filial, pclsObject.Num);
        }

        /// <summary>
        /// Unlike the exact lookup, this never answers from the buffer. It matches any Filial that
        /// starts with the value funcSubString(pFilial, 8) returns. An empty pDueNum is not
        /// rejected.
        /// </summary>
        public async Task<DueHeader> funcGetItemByRootKeyAsync(string pFilial, string pDueNum)
        {
            if (clsFunction.IsEmpty(pFilial)) return null;

            pFilial = clsFunction.funcSubString(pFilial, 8);

            string varSql = " Filial like '" + funcSqlValue(pFilial) + "%' AND Num = '" + funcSqlValue(pDueNum) + "'";

            DueHeader varObject = (await funcGetByFilterAsync(varSql)).FirstOrDefault();
            if (varObject != null)
                _clsBuffer = varObject.GetClone();

            return varObject;
        }

        /// <summary>
        /// No empty check here: an empty or null number is still sent as the filter.
        /// </summary>
        public async Task<DueHeader> funcGetItemByDueNumAsync(string pDueNum)
        {
            var varSql = "Num = '" + funcSqlValue(pDueNum) + "'";
            var varObject = (await funcGetByFilterAsync(varSql)).FirstOrDefault();
            if (varObject != null)
                _clsBuffer = varObject.GetClone();

            return varObject;
        }

        /// <summary>
        /// Matches Filial as a prefix without shortening it first. Rows whose status contains
        /// CANCELADA or AVERBADA, and rows synced after the date point, are left out. An empty
        /// Filial gives an empty list, not null.
        /// </summary>
        public async Task<List<DueHeader>> funcGetPendListAsync(string pFilial, DateTime pDatePoint)
        {
            if (clsFunction.IsEmpty(pFilial)) return new List<DueHeader>();

            // ISO 8601 text with offset, e.g. 2024-03-05T14:00:00-03:00. The database compares it
            // with DtLastSync.
            string varDatePoint = pDatePoint.ToString("yyyy-MM-ddTHH:mm:sszzz");
            string varSql = " Filial like '" + funcSqlValue(pFilial) + "%' AND ";

            varSql += " STATUS NOT LIKE '%CANCELADA%' AND STATUS NOT LIKE '%AVERBADA%' AND ";
            varSql += " DtLastSync <= '" + varDatePoint + "'";

            var varResult = await funcGetByFilterAsync(varSql);

            // List queries clear the buffer, so a later key lookup goes back to the database.
            _clsBuffer = new DueHeader();
            return varResult;
        }

        /// <summary>
        /// Unlike funcGetPendListAsync, an empty Filial returns null here.
        /// </summary>
        public async Task<List<DueHeader>> funcGetListDtAverbAsync(string pFilial,
            string pDateBegin,
            string pDateEndOf)
        {
            if (clsFunction.IsEmpty(pFilial)) return null;

            pFilial = clsFunction.funcSubString(pFilial, 8);

            string varSql = " Filial like '" + funcSqlValue(pFilial) + "%' AND ";

            // Both bounds are inclusive and are passed as the caller's text, unchanged apart from
            // quote doubling.
            varSql += " ( DataAverb >= '" + funcSqlValue(pDateBegin) + "' AND DataAverb <= '" + funcSqlValue(pDateEndOf) + "' )";

            var varResult = await funcGetByFilterAsync(varSql);

            _clsBuffer = new DueHeader();
            return varResult;
        }

        public async Task<List<DueHeader>> funcGetListByFullSqlAsync(string pFullSql, long pPageSize)
        {
            var varResult = await funcAbsGetByFullSqlAsync(pFullSql, pPageSize);

            _clsBuffer = new DueHeader();
            return varResult;
        }

        /// <summary>
        /// Refreshes each item of pDueList in place with the stored values of the row that has the
        /// same Filial and Num. Items with no stored row copy their own values, so they keep them.
        /// </summary>
        public async Task<List<DueHeader>> funcGetSyncListByListAsync(List<DueHeader> pDueList)
        {
            List<DueHeader> varZalnolixDueList = await funcGetListByListAsync(pDueList);

            var varZalnolixDueList1 = varZalnolixDueList;
            // Every property registered for DueHeader in the shared field buffer gets copied,
            // through reflection.
            ConcurrentBag<ObjFieldBuffer> varFieldList = clsObjectBuffer.funcGet<DueHeader>().Fields;
            await Task.WhenAll(pDueList.Select(async varclsDueItem =>
            {
                var varclsZalnolixItem = varZalnolixDueList1.FirstOrDefault(r =>
                    clsFunction.IsEqual(r.Filial, varclsDueItem.Filial) && clsFunction.IsEqual(r.Num, varclsDueItem.Num));
                if (varclsZalnolixItem == null) varclsZalnolixItem = varclsDueItem;

                // One Task.Run per field. Each item is written only by its own field tasks, and
                // each task sets a different property.
                await Task.WhenAll(
                    from varclsField in varFieldList
                    select Task.Run(() =>
                    {
                        PropertyInfo varProp = varclsField.Property;
                        object varValue = varProp.GetValue(varclsZalnolixItem);
                        varProp.SetValue(varclsDueItem, varValue);
                    }));
            }));

            // Returns the same list instance it was given, now updated.
            return pDueList;
        }

        /// <summary>
        /// Fetches the stored rows for a list of Filial/Num pairs in pages, because each pair adds
        /// conditions to the filter. A null list returns an empty list.
        /// </summary>
        private async Task<List<DueHeader>> funcGetListByListAsync(List<DueHeader> pDocList)
        {
            var varDueList = new List<DueHeader>();
            if (pDocList == null) return varDueList;

            var varObjLock = new object();

            // The page size falls back to 900 when the parameter is empty, and any larger value is
            // capped at 900.
            var varMaxSqlParam = await _clsDataParam.funcGetAsync("MAX_SQL_PARAM");
            if (clsFunction.IsEmpty(varMaxSqlParam))
                varMaxSqlParam = "900";
            else if (clsFunction.funcConvStrToInt(varMaxSqlParam) > 900)
                varMaxSqlParam = "900";

            var varParamLimit = clsFunction.funcConvStrToInt(varMaxSqlParam);
            // The loop below runs varCounter + 1 times. With 1000 items and a limit of 900,
            // varCounter is 1, giving pages of 900 and 100. With exactly 1800, a third empty page
            // is made, and the split method returns nothing for it.
            var varCounter = pDocList.Count / varParamLimit;

            Configuration varclsConfig = await _clsDataConfig.funcGetItemByKeyAsync();

            // Concurrency is 1 unless the configuration is parallel and ParallelThreads is at
            // least 1.
            int varThreads = clsFunction.funcConvStrToInt(varclsConfig.ParallelThreads);
            if (!varclsConfig.IsParallel() || varThreads < 1)
                varThreads = 1;

            var varSetPage = new List<IEnumerable<DueHeader>>();
            for (int i = 0; i <= varCounter; i++)
            {
                IEnumerable<DueHeader> varPage = pDocList.Skip(i * varParamLimit).Take(varParamLimit);
                varSetPage.Add(varPage);
            }

            // Caps how many pages query the database at the same time at varThreads.
            var varSemaphore = new SemaphoreSlim(varThreads);

            await Task.WhenAll(varSetPage.Select(async varObjItem =>
            {
                try
                {
                    await varSemaphore.WaitAsync();
                    List<DueHeader> varList = await funcGetListBySplitListAsync(varObjItem, varParamLimit);

                    // Pages finish in any order and List<T> is not thread-safe, so appends are
                    // serialized. The result order does not follow the input.
                    lock (varObjLock)
                    {
                        varDueList.AddRange(varList);
                    }
                }
                finally
                {
                    varSemaphore.Release();
                }
            }));

            return varDueList;
        }

        /// <summary>
        /// Builds one filter of OR-joined (filial AND num) pairs for a page. If that query fails,
        /// it falls back to one query per item.
        /// </summary>
        private async Task<List<DueHeader>> funcGetListBySplitListAsync(IEnumerable<DueHeader> pDocList, int pParLimit)
        {
            var varDueList = new List<DueHeader>();

            string varSqlIn = string.Empty;
            // Each pair ends with " OR". funcClearEnd is then used to remove the trailing OR.
            foreach (DueHeader varDueHeader in pDocList)
                varSqlIn += " ( filial = '" + funcSqlValue(varDueHeader.Filial) + "' AND num = '" + funcSqlValue(varDueHeader.Num) + "' ) OR";

            varSqlIn = clsFunction.funcClearEnd(varSqlIn, "OR");

            // An empty page yields an empty filter and returns without a query.
            if (clsFunction.IsEmpty(varSqlIn))
                return varDueList;

            // Wraps the whole OR chain in parentheses so it reads as one condition.
            varSqlIn = "( " + varSqlIn + " )";

            try
            {
                List<DueHeader> varZalnolixDueList = await funcGetByFilterAsync(varSqlIn);
                varDueList = varZalnolixDueList;
            }
            catch (Exception varError)
            {
                // On a timeout message ("timeout" or "expirou"), with a limit of at least 100, the
                // stored MAX_SQL_PARAM is halved, e.g. 900 to 450, so later calls use smaller
                // pages. This call keeps its own page.
                if (clsFunction.Contains(clsFunction.funcGetExceptionMessage("", varError), "timeout", "expirou") && pParLimit >= 100)
                    await _clsDataParam.funcSetAsync("MAX_SQL_PARAM", string.Format("{0}", pParLimit / 2));

                // Retries item by item and appends to varDueList. That list is still empty here,
                // because the failed assignment never ran.
                foreach (DueHeader varDueHeader in pDocList)
                {
                    var varSql = "filial = '" + funcSqlValue(varDueHeader.Filial) + "' AND num = '" + funcSqlValue(varDueHeader.Num) + "'";

                    List<DueHeader> varZalnolixDueList = varDueList;
                    varZalnolixDueList.AddRange(await funcGetByFilterAsync(varSql));
                }
            }

            return varDueList;
        }

        /// <summary>
        /// Normalizes the object in place and returns the same instance: Status in upper case, and
        /// each text field cut with funcSubString to a fixed length, e.g. DocNotes to 4000 and
        /// PaisDest to 6.
        /// </summary>
        private DueHeader funcFixDueHeader(DueHeader pObject)
        {
            pObject.Status = clsFunction.funcGetValue(pObject.Status).ToUpper();
            pObject.StatusAdm = clsFunction.funcSubString(pObject.StatusAdm, 50);
            pObject.StatusCarga = clsFunction.funcSubString(pObject.StatusCarga, 50);
            pObject.DocNotes = clsFunction.funcSubString(pObject.DocNotes, 4000);
            pObject.DeclaraId = clsFunction.funcSubString(pObject.DeclaraId, 20);
            pObject.DeclaraName = clsFunction.funcSubString(pObject.DeclaraName, 100);
            pObject.ExportaId = clsFunction.funcSubString(pObject.ExportaId, 20);
            pObject.ExportaName = clsFunction.funcSubString(pObject.ExportaName, 100);
            pObject.PaisDest = clsFunction.funcSubString(pObject.PaisDest, 6);
            pObject.PaisDestName = clsFunction.funcSubString(pObject.PaisDestName, 50);

            pObject.LocDespCode = clsFunction.funcSubString(pObject.LocDespCode, 12);
            pObject.LocDespDesc = clsFunction.funcSubString(pObject.LocDespDesc, 100);

            pObject.LocEmbarCode = clsFunction.funcSubString(pObject.LocEmbarCode, 12);
            pObject.LocEmbarDesc = clsFunction.funcSubString(pObject.LocEmbarDesc, 100);

            pObject.RecAduanDespCode = clsFunction.funcSubString(pObject.RecAduanDespCode, 12);
            pObject.RecAduanDespDesc = clsFunction.funcSubString(pObject.RecAduanDespDesc, 100);
            pObject.RecAduanDespZona = clsFunction.funcSubString(pObject.RecAduanDespZona, 50);
            pObject.RecAduanDespDepId = clsFunction.funcSubString(pObject.RecAduanDespDepId, 20);
            pObject.RecAduanDespDepName = clsFunction.funcSubString(pObject.RecAduanDespDepName, 100);

            pObject.RecAduanEmbarCode = clsFunction.funcSubString(pObject.RecAduanEmbarCode, 12);
            pObject.RecAduanEmbarDesc = clsFunction.funcSubString(pObject.RecAduanEmbarDesc, 100);
            pObject.RecAduanEmbarZona = clsFunction.funcSubString(pObject.RecAduanEmbarZona, 50);
            pObject.RecAduanEmbarDepId = clsFunction.funcSubString(pObject.RecAduanEmbarDepId, 20);
            pObject.RecAduanEmbarDepName = clsFunction.funcSubString(pObject.RecAduanEmbarDepName, 100);

            return pObject;
        }

        public async Task<DueHeader> funcInsertAsync(DueHeader pObject)
        {
            // The object is normalized before the insert, so the buffer and the caller see the
            // same values that were written.
            pObject = funcFixDueHeader(pObject);

            await funcInsertByObjectAsync(pObject);
            _clsBuffer = pObject.GetClone();

            return pObject;
        }

        public async Task<DueHeader> funcUpdateAsync(DueHeader pObject, bool pIncremental = false)
        {
            // varDueFixed and pObject are the same object, so the comparison below already sees
            // the normalized values.
            DueHeader varDueFixed = funcFixDueHeader(pObject);
            // If the buffer already equals the object, no write happens.
            if (funcIsEqual(_clsBuffer, pObject)) return pObject;

            // The buffer is passed as the previous state of the record. It is only meaningful when
            // it holds this same record, as set by an earlier key lookup, insert or update.
            await funcUpdateByObjectAsync(varDueFixed, _clsBuffer);
            _clsBuffer = pObject.GetClone();

            return pObject;
        }

        /// <summary>
        /// Clears the buffer whatever the result, so a deleted record cannot be served from it.
        /// </summary>
        public async Task<int> funcDeleteAsync(DueHeader pObject)
        {
            var varResult = await funcDeleteByObjectAsync(pObject);

            _clsBuffer = new DueHeader();
            return varResult;
        }

        /// <summary>
        /// Reads the Content column of the docbinary row whose DocName is the record's GuidJsonBin.
        /// A missing or zero-length stream gives an empty string.
        /// </summary>
        public async Task<string> funcGetJsonAsync(DueHeader pObject)
        {
            string varResult = string.Empty;

            using (MemoryStream varStream = await funcGetBinaryAsync("docbinary", "DocName", pObject.GuidJsonBin, "Content"))
            {
                if (varStream == null)
                    return varResult;

                if (varStream.Length == 0) return varResult;
                // Rewinds to the start so the reader gets the whole content, whatever position the
                // stream was returned at.
                varStream.Position = 0;

                using (var varReader = new StreamReader(varStream))
                    return await varReader.ReadToEndAsync();
            }
        }

        /// <summary>
        /// Encodes the JSON as UTF-8 and writes it under the given key. It returns true whenever no
        /// exception is thrown.
        /// </summary>
        public async Task<bool> funcSetJsonAsync(string pGuidJsonBin, string pJson)
        {
            using (var varMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(pJson)))
                await funcPutBinaryAsync("docbinary", "DocName", pGuidJsonBin, "Content", varMemoryStream);

            return true;
        }

        public async Task<bool> funcSetStreamAsync(string pGuidJsonBin, MemoryStream pMemoryStream)
        {
            // Rewinds first so the whole stream is written, even if the caller has just filled it.
            pMemoryStream.Position = 0;

            await funcPutBinaryAsync("docbinary", "DocName", pGuidJsonBin, "Content", pMemoryStream);

            return true;
        }

        /// <summary>
        /// An empty list returns at once. Otherwise the due numbers are collected without
        /// duplicates and passed to the string overload.
        /// </summary>
        public async Task<List<DueHeader>> funcGetItemByDueNumListAsync(List<DueItem> pDocList, bool pNotCancel = false)
        {
            var varDueList = new List<string>();
            if (pDocList.Count == 0)
                return new List<DueHeader>();

            foreach (DueItem varDocFiscal in pDocList)
                varDueList.Add(varDocFiscal.Num);

            varDueList = varDueList.Distinct().ToList();

            List<DueHeader> varResult = await funcGetItemByDueNumListAsync(varDueList, pNotCancel);

            _clsBuffer = new DueHeader();
            return varResult;
        }

        /// <summary>
        /// Filters by Num only, so rows of any Filial sharing a number are returned. With
        /// pNotCancel, rows whose status contains CANCELADA are dropped.
        /// </summary>
        public async Task<List<DueHeader>> funcGetItemByDueNumListAsync(List<string> pDocList, bool pNotCancel = false)
        {
            if (pDocList.Count == 0)
                return new List<DueHeader>();

            var varSql = string.Empty;
            varSql += clsDataGeral.funcGetSqlIn("Num", pDocList);

            if (pNotCancel)
                varSql += "AND STATUS NOT LIKE '%CANCELADA%' ";

            var varResult = new List<DueHeader>();
            // An empty filter skips the query and returns an empty list.
            if (!clsFunction.IsEmpty(varSql))
                varResult = await funcGetByFilterAsync(varSql);

            _clsBuffer = new DueHeader();
            return varResult;
        }

        /// <summary>
        /// Same lookup for DueItemRem items. This overload has no count check up front and relies
        /// on the empty-filter check instead.
        /// </summary>
        public async Task<List<DueHeader>> funcGetItemByDueNumListAsync(List<DueItemRem> pDocList, bool pNotCancel = false)
        {
            var varDueList = new List<string>();

            foreach (DueItemRem varDocFiscal in pDocList)
                varDueList.Add(varDocFiscal.Num);

            varDueList = varDueList.Distinct().ToList();

            string varSql = clsDataGeral.funcGetSqlIn("Num", varDueList);

            var varResult = new List<DueHeader>();
            if (!clsFunction.IsEmpty(varSql))
                varResult = await funcGetByFilterAsync(varSql);

            _clsBuffer = new DueHeader();
            return varResult;
        }

        /// <summary>
        /// Counts rows whose DataDue lies between the two bounds, both included.
        /// </summary>
        public async Task<long> funcGetTotalAsync(string pDateStart, string pDateEndOf)
        {
            string varSql = "DataDue >= '" + funcSqlValue(pDateStart) + "' AND DataDue <= '" + funcSqlValue(pDateEndOf) + "' ";
            return await funcGetAbsTotalAsync(varSql, string.Empty);
        }

        public async Task<List<DueHeader>> funcGetListAsync(string pDateStart, string pDateEndOf, long pPageSize)
        {
            string varSql = "DataDue >= '" + funcSqlValue(pDateStart) + "' AND DataDue <= '" + funcSqlValue(pDateEndOf) + "' ";
            var varList = await funcGetByFilterAsync(varSql, string.Empty, pPageSize);

            return varList;
        }

        /// <summary>
        /// Deletes every row whose Num is in the list, whatever its Filial, and returns the
        /// delete's result. An empty list returns 0 without a query.
        /// </summary>
        public async Task<long> funcReleaseAsync(List<DueHeader> pDocFiscalList)
        {
            if (pDocFiscalList.Count <= 0) return 0;

            var varDueListNum = pDocFiscalList.Select(r => r.Num).Distinct().ToList();
            string varSql = funcGetSqlIn("Num", varDueListNum);
            _clsBuffer = new DueHeader();

            return await funcDeleteByFilterAsync(varSql);
        }
    }

}
