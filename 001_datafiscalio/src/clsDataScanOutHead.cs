/*
 * Reads and writes ScanOutHead rows and answers count questions from an in-memory table of totals.
 * funcLoadBufferList runs one grouped query that counts rows per filial, docstate and model, then
 * stores the result in a static list and sets _BufferLoaded. The total methods load that list on
 * first need and then sum the matching groups without querying the database. A static
 * SemaphoreSlim serialises loading and resetting. Insert, update and delete each write the row,
 * record a sync entry through funcAddSyncAsync and reset the totals; a separate static ScanOutHead
 * caches the last row read or written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using util.fiscal.io;
using System.Threading;

namespace data.fiscal.io
{
    public class clsDataScanOutHead : clsAbsDataAccess<ScanOutHead>
    {
        /// <summary>
        /// Per instance; its buffer is reset each time the totals are loaded.
        /// </summary>
        private clsDataFilial _clsDataFilial = new clsDataFilial();

        /// <summary>
        /// Shared by all instances and replaced as a whole, never changed in place, so a reader
        /// summing it keeps a complete list.
        /// </summary>
        private static List<clsScanOutHeadTotal> _clsBufferTotalList = new List<clsScanOutHeadTotal>();
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// False means the next total request must run the grouped query.
        /// </summary>
        private static bool _BufferLoaded = false;
        private static ScanOutHead _clsBuffer = new ScanOutHead();

        public clsDataScanOutHead()
        {
            ScanOutHead varItem = new ScanOutHead();
        }

        private static string funcSqlValue(string pValue)
        {
            return pValue?.Replace("'", "''");
        }

        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                // A new list replaces the old one, so any reader still summing the previous list
                // is unaffected.
                _clsBufferTotalList = new List<clsScanOutHeadTotal>();

                _BufferLoaded = false;
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        private async Task<bool> funcLoadBufferList()
        {
            try
            {
                await _semaphore.WaitAsync();

                // Checked again under the semaphore: callers that all saw _BufferLoaded false
                // queue here, and only the first one runs the query.
                if (_BufferLoaded) { return true; }

                // Returns one row per filial, docstate and model combination with its row count,
                // in the shape of clsScanOutHeadTotal.
                string varSqlStr = "select filial, docstate, model, count(*) as total ";
                varSqlStr += " from scanouthead group by filial, docstate, model";
                await _clsDataFilial.funcResetBufferAsync();
                List<clsScanOutHeadTotal> varTmpList = await funcAbsGetByFullSqlWithTypeAsync<clsScanOutHeadTotal>(varSqlStr, 0, 0);

                _BufferLoaded = false;
                // Each row is cloned into a new list before it replaces the static one.
                List<clsScanOutHeadTotal> varList = new List<clsScanOutHeadTotal>(); foreach (clsScanOutHeadTotal item in varTmpList) { varList.Add(item.GetClone()); }
                _clsBufferTotalList = varList;
                _BufferLoaded = true;
            }
            finally
            {
                _semaphore.Release();
            }
            return true;
        }

        public async Task<ScanOutHead> funcGetItemByKeyAsync(string pFilial, string pState, string pModel, string pSerie)
        {
            var varBuffer = _clsBuffer;
            if (clsFunction.IsEqual(varBuffer.Filial, pFilial) &&
                clsFunction.IsEqual(varBuffer.DocState, pState) &&
                clsFunction.IsEqual(varBuffer.Model, pModel) &&
                clsFunction.IsEqual(varBuffer.Serie, pSerie)
               )
            {
                return varBuffer.GetClone();
            }

            _clsBuffer = new ScanOutHead();

            string varWhere = "Filial = '" + funcSqlValue(pFilial) + "' AND ";
            // Rows with an empty or NULL DocState are fetched too, as fallbacks for the requested
            // state.
            varWhere += " ( DocState = '" + funcSqlValue(pState) + "' OR DocState = '' OR DocState IS NULL ) AND ";
            varWhere += " Model = '" + funcSqlValue(pModel) + "' AND ";
            varWhere += " Serie = '" + funcSqlValue(pSerie) + "'";
            List<ScanOutHead> varList = await funcGetByFilterAsync(varWhere);
            // An exact state match wins; otherwise the first remaining row is used. Example:
            // asking for state A with rows in state A and in empty state returns the A row; with
            // only the empty-state row present, that row is returned.
            ScanOutHead varHead = varList.FirstOrDefault(r => clsFunction.IsEqual(r.DocState, pState));
            if (varHead == null) { varHead = varList.FirstOrDefault(); }

            if (varHead != null)
            {
                // The cached copy keeps the row's own DocState, so a fallback row is cached with
                // its empty state rather than the requested one.
                _clsBuffer = varHead.GetClone();
            }

            return varHead;
        }

        public async Task<List<ScanOutHead>> funcGetListAsync()
        {
            _clsBuffer = new ScanOutHead();
            // An empty filter reads every row.
            string varWhere = "";
            return await funcGetByFilterAsync(varWhere);
        }

        public async Task<List<ScanOutHead>> funcGetListAsync(string pFilial)
        {
            _clsBuffer = new ScanOutHead();
            string varWhere = "Filial = '" + funcSqlValue(pFilial) + "'";

            return await funcGetByFilterAsync(varWhere);
        }

        public async Task<List<ScanOutHead>> funcGetListAsync(string pFilial, string pModel)
        {
            _clsBuffer = new ScanOutHead();
            string varWhere = "Filial = '" + funcSqlValue(pFilial) + "'";
            varWhere += " AND Model = '" + funcSqlValue(pModel) + "'";

            return await funcGetByFilterAsync(varWhere);
        }

        public async Task<List<ScanOutHead>> funcGetListAsync(string pFilial, string pModel01, string pModel02)
        {
            _clsBuffer = new ScanOutHead();
            string varWhere = "Filial = '" + funcSqlValue(pFilial) + "'";
            varWhere += " AND ( Model = '" + funcSqlValue(pModel01) + "' OR Model = '" + funcSqlValue(pModel02) + "' ) ";

            return await funcGetByFilterAsync(varWhere);
        }

        public async Task<ScanOutHead> funcInsertAsync(ScanOutHead pObject)
        {
            // A state that clsFunction.IsEmpty treats as empty is stored as an empty string, which
            // the DocState = '' branch of the key lookup matches.
            if (clsFunction.IsEmpty(pObject.DocState))
            {
                pObject.DocState = string.Empty;
            }
            await funcInsertByObjectAsync(pObject);
            await funcAddSyncAsync(pObject, enSyncType.INSERT);
            _clsBuffer = pObject.GetClone();
            // Runs after the write so the next total request rereads counts that include the new
            // row.
            await funcResetBufferAsync();
            return pObject;
        }

        public async Task<ScanOutHead> funcUpdateAsync(ScanOutHead pObject, bool pLogUserFields)
        {
            // Normalised before the comparison so a null state and an empty cached state count as
            // equal.
            if (clsFunction.IsEmpty(pObject.DocState))
            {
                pObject.DocState = string.Empty;
            }
            // An unchanged row returns at once, with no write, no sync entry and no reset of the
            // totals.
            if (funcIsEqual(typeof(ScanOutHead), pObject, _clsBuffer))
            { return pObject; }

            await funcUpdateByObjectAsync(pObject, _clsBuffer, pLogUserFields);
            await funcAddSyncAsync(pObject, enSyncType.UPDATE);
            _clsBuffer = pObject.GetClone();
            await funcResetBufferAsync();
            return pObject;
        }

        public async Task<int> funcDeleteAsync(ScanOutHead pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);
            await funcAddSyncAsync(pObject, enSyncType.DELETE);
            _clsBuffer = new ScanOutHead();
            await funcResetBufferAsync();
            return varResult;
        }

        public async Task<long> funcGetTotalByFilialDocStateModelAsync(string pFilial, string pDocState, string pModel)
        {
            // The flag is read without the semaphore; funcLoadBufferList checks it again under the
            // lock.
            if (!_BufferLoaded)
            {
                await funcLoadBufferList();
            }

            return _clsBufferTotalList.Where(x => clsFunction.IsEqual(x.Filial, pFilial) &&
                                                    clsFunction.IsEqual(x.DocState, pDocState) &&
                                                    clsFunction.IsEqual(x.Model, pModel)).Sum(y => y.Total);
        }

        public async Task<long> funcGetTotalByFilialDocStateModelAsync(string pFilial, string pDocState, string pModel01, string pModel02)
        {
            if (!_BufferLoaded)
            {
                await funcLoadBufferList();
            }

            // An empty second model falls back to the first, so the filter then matches a single
            // model.
            if (clsFunction.IsEmpty(pModel02)) { pModel02 = pModel01; }

            // The model is compared with both values through the four-argument
            // clsFunction.IsEqual, and the totals of all passing groups are added.
            return _clsBufferTotalList.Where(x => clsFunction.IsEqual(x.Filial, pFilial) &&
                                                    clsFunction.IsEqual(x.DocState, pDocState) &&
                                                    clsFunction.IsEqual(x.Model, pModel01, pModel02, false)).Sum(y => y.Total);
        }

        public async Task<long> funcGetTotalByFilialModelAsync(string pFilial, string pModel)
        {
            if (!_BufferLoaded)
            {
                await funcLoadBufferList();
            }

            // There is no state filter, so the sum covers every DocState of the filial and model,
            // e.g. groups of 3 and 5 in two states give 8.
            return _clsBufferTotalList.Where(x => clsFunction.IsEqual(x.Filial, pFilial) &&
                                                    clsFunction.IsEqual(x.Model, pModel)).Sum(y => y.Total);
        }

        public async Task<long> funcGetTotalByFilialModelAsync(string pFilial, string pModel01, string pModel02)
        {
            if (!_BufferLoaded)
            {
                await funcLoadBufferList();
            }

            return _clsBufferTotalList.Where(x => clsFunction.IsEqual(x.Filial, pFilial) &&
                                                    clsFunction.IsEqual(x.Model, pModel01, pModel02, false)).Sum(y => y.Total);
        }

        /// <summary>
        /// One row of the grouped count query; GetClone makes a memberwise copy that shares nothing
        /// changeable, since the members are strings and a long.
        /// </summary>
        public class clsScanOutHeadTotal : ICloneable
        {
            public string Filial { get; set; }
            public string DocState { get; set; }
            public string Model { get; set; }
            public long Total { get; set; }

            public clsScanOutHeadTotal GetClone() { return (clsScanOutHeadTotal)this.MemberwiseClone(); }
            object ICloneable.Clone() { return this.MemberwiseClone(); }
        }

    }
}
