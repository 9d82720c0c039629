/*
 * Serves WorkFlow records from a static in-memory list that holds the whole table, loaded on first
 * use and shared by all instances. Reads return clones of the cached entries. Inserts, updates and
 * deletes write to the database and then clear the list, so the next read reloads it. Text content
 * for each workflow is stored as a binary under the key WORKFLOW- followed by its ID. It also maps
 * work types to display descriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataWorkFlow : clsAbsDataAccess<WorkFlow>
    {
        /// <summary>
        /// Binary store used for content reads. funcSaveContent creates its own instance instead.
        /// </summary>
        private clsDataDocBinary varclsDataDocBin = new clsDataDocBinary();
        private static List<WorkFlow> _clsBufferList = null;
        /// <summary>
        /// Guards every load and reset of _clsBufferList, so only one load runs at a time.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                _clsBufferList = null;
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        /// <summary>
        /// Checks again under the semaphore, so callers that waited behind a finished load do not
        /// query a second time.
        /// </summary>
        private async Task<bool> funcLoadBufferList()
        {
            try
            {
                await _semaphore.WaitAsync();
                if (_clsBufferList != null) return true;

                _clsBufferList = await funcGetByFilterAsync();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        private async Task<List<WorkFlow>> funcGetBufferListAsync()
        {
            var varList = _clsBufferList;
            // Loops because a reset can set the list to null between the load and this read. The
            // load is then repeated.
            while (varList == null)
            {
                await funcLoadBufferList();
                varList = _clsBufferList;
            }

            return varList;
        }

        public async Task<WorkFlow> funcGetItemByWorkTypeAsync(string pWorkType)
        {
            if (clsFunction.IsEmpty(pWorkType)) return null;

            var varList = await funcGetBufferListAsync();

            // Matches the first entry with an equal WorkType. The clone below keeps callers from
            // changing the shared cache.
            var varResult = varList.FirstOrDefault(r => clsFunction.IsEqual(r.WorkType, pWorkType));
            if (varResult == null) return null;

            return varResult.GetClone();
        }

        public async Task<WorkFlow> funcGetItemByKeyAsync(string pID)
        {
            if (clsFunction.IsEmpty(pID)) return null;

            var varList = await funcGetBufferListAsync();

            var varResult = varList.FirstOrDefault(r => clsFunction.IsEqual(r.ID, pID));
            if (varResult == null) return null;

            return varResult.GetClone();
        }

        public async Task<bool> funcExistAsync(string pID)
        {
            if (await funcGetItemByKeyAsync(pID) != null)
                return true;

            return false;
        }

        /// <summary>
        /// An empty work type returns null. The result is a new list of clones.
        /// </summary>
        public async Task<List<WorkFlow>> funcGetListAsync(string pWorkType)
        {
            if (clsFunction.IsEmpty(pWorkType)) return null;

            var varList = await funcGetBufferListAsync();

            var varResult = varList.Where(r => clsFunction.IsEqual(r.WorkType, pWorkType));

            // The base EFD type matches every block subtype by substring, e.g.
            // PROC-EFD-ICMS-IPI-C100, instead of only an exact match.
            if (clsFunction.IsEqual(pWorkType, "PROC-EFD-ICMS-IPI"))
                varResult = varList.Where(r => clsFunction.Contains(r.WorkType, "PROC-EFD-ICMS-IPI"));

            return varResult.Select(r => r.GetClone()).ToList();
        }

        public async Task<WorkFlow> funcInsertAsync(WorkFlow pObject)
        {
            await funcInsertByObjectAsync(pObject);

            // Clearing the cache after the write makes the next read reload and include the new
            // row.
            await funcResetBufferAsync();
            return pObject;
        }

        public async Task<WorkFlow> funcUpdateAsync(WorkFlow pObject)
        {
            // Takes the cached copy as the previous state for the update. It is null if the ID is
            // not in the cache.
            WorkFlow varBuffer = await funcGetItemByKeyAsync(pObject.ID);

            await funcUpdateByObjectAsync(pObject, varBuffer);

            await funcResetBufferAsync();
            return pObject;
        }

        public async Task<int> funcDeleteAsync(WorkFlow pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);

            await funcResetBufferAsync();
            return varResult;
        }

        /// <summary>
        /// Stores the content as UTF-8 bytes under the workflow's binary key and returns the result
        /// of funcPutAsync.
        /// </summary>
        public async Task<int> funcSaveContent(WorkFlow pObject, string pContent)
        {
            byte[] varBytes = Encoding.UTF8.GetBytes(pContent);
            string varBinKey = funcGetBinKey(pObject);

            using (var varMemoryStream = new MemoryStream(varBytes))
                return await new clsDataDocBinary().funcPutAsync(varBinKey, varMemoryStream);
        }

        public async Task<string> funcGetContent(WorkFlow pObject)
        {
            // An empty ID gives an empty string without a lookup. So does missing content.
            if (clsFunction.IsEmpty(pObject.ID)) return String.Empty;

            string varBinKey = funcGetBinKey(pObject);

            using (MemoryStream varMemory = await varclsDataDocBin.funcGetAsync(varBinKey))
            {
                if (varMemory == null) return String.Empty;

                // ToArray copies the whole buffer whatever the stream position, so no rewind is
                // needed here.
                string varResult = Encoding.UTF8.GetString(varMemory.ToArray());
                return varResult;
            }
        }

        public async Task<MemoryStream> funcGetStreamAsync(WorkFlow pObject)
        {
            if (clsFunction.IsEmpty(pObject.ID)) return null;

            string varBinKey = funcGetBinKey(pObject);
            MemoryStream varMemoryStream = await varclsDataDocBin.funcGetAsync(varBinKey);
            if (varMemoryStream == null)
                return varMemoryStream;

            // Rewinds so the caller reads from the start.
            varMemoryStream.Position = 0;
            return varMemoryStream;
        }

        private string funcGetBinKey(WorkFlow pObject)
        {
            string varKey = "WORKFLOW-" + pObject.ID;
            return varKey;
        }

        /// <summary>
        /// Builds a new list on each call with 16 EFD block types and their display names.
        /// </summary>
        public List<clsObjectType> funcGetEfpIcmsIpiFlowTypeListDesc()
        {
            var varResult = new List<clsObjectType>()
            {
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-B020", Name = "Auditor ICMS IPI - Bloco B020" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-C100", Name = "Auditor ICMS IPI - Bloco C100" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-C113", Name = "Auditor ICMS IPI - Bloco C113" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-C116", Name = "Auditor ICMS IPI - Bloco C116" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-C176", Name = "Auditor ICMS IPI - Bloco C176" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-C465", Name = "Auditor ICMS IPI - Bloco C465" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-C800", Name = "Auditor ICMS IPI - Bloco C800" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-D100", Name = "Auditor ICMS IPI - Bloco D100" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-E113", Name = "Auditor ICMS IPI - Bloco E113" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-E240", Name = "Auditor ICMS IPI - Bloco E240" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-E313", Name = "Auditor ICMS IPI - Bloco E313" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-E531", Name = "Auditor ICMS IPI - Bloco E531" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-G130", Name = "Auditor ICMS IPI - Bloco G130" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-1105", Name = "Auditor ICMS IPI - Bloco 1105" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-1110", Name = "Auditor ICMS IPI - Bloco 1110" },
                new clsObjectType() { Value = "PROC-EFD-ICMS-IPI-1923", Name = "Auditor ICMS IPI - Bloco 1923" }
            };

            return varResult;
        }

        public string funcGetTypeDesc(WorkFlow pObject)
        {
            if (clsFunction.IsEqual(pObject.WorkType, "PROC-SETTING-TAG"))
                return "Atribuir Etiqueta";

            if (clsFunction.IsEqual(pObject.WorkType, "PROC-DOWNLOAD-XML"))
                return "Baixar XML da SEFAZ";

            if (clsFunction.IsEqual(pObject.WorkType, "PROC-CHANNEL-INT"))
                return "Integração - Entrada";

            if (clsFunction.IsEqual(pObject.WorkType, "PROC-CHANNEL-OUT"))
                return "Integração - Saída";

            // funcSubString is given offset 18 and length 4. The prefix PROC-EFD-ICMS-IPI- spans
            // 18 characters, so for PROC-EFD-ICMS-IPI-C100 the block code C100 comes right after
            // it.
            if (clsFunction.Contains(pObject.WorkType, "PROC-EFD-ICMS-IPI"))
                return "Auditor ICMS IPI - Bloco " + clsFunction.funcSubString(pObject.WorkType, 18, 4);

            // Unknown work types have no description.
            return string.Empty;
        }
    }
}
