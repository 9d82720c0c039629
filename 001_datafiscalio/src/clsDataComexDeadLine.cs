using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using data.fiscal.io.Models.Comex;
using util.fiscal.io;

namespace data.fiscal.io
{
    /// <summary>
    /// Export deadline rules, looked up by NCM, state and report scope, with "*" as the wildcard in
    /// each field.
    /// </summary>
    public class clsDataComexDeadLine : clsAbsDataAccess<ComexDeadLine>
    {
        #region Buffer

        /// <summary>
        /// Buffer dos prazos e das consultas já resolvidas
        /// </summary>
        private static List<ComexDeadLine> _clsBufferList = null;
        /// <summary>
        /// Remembers resolved lookups by NCM list, state code and report. It is replaced on reset,
        /// not cleared, so callers still holding the old dictionary do not change it.
        /// </summary>
        private static ConcurrentDictionary<string, ComexDeadLine> _ScanBufferList = new ConcurrentDictionary<string, ComexDeadLine>();

        /// <summary>
        /// Semafóro
        /// </summary>
        static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1); 


        /// <summary>
        /// Descarrega o Buffer desta classe de forma assíncrona, recomendado utilizar quando ocorrer mudanças na tabela, como inserção, delete ou update
        /// </summary>
        /// <returns>Retorna verdadeiro caso seja executado com sucesso</returns>
        public async Task<bool> funcResetBufferAsync()
        {

            try
            {
                await _semaphore.WaitAsync();
                _clsBufferList = null;
                _ScanBufferList = new ConcurrentDictionary<string, ComexDeadLine>();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        /// <summary>
        /// Função responsável por carregar o buffer de dados desta classe
        /// </summary>
        public async Task<bool> funcLoadBufferListAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                // A null list means not loaded, so an empty table is loaded only once until the
                // next reset.
                if (_clsBufferList != null)
                    return true;

                _clsBufferList = await funcGetByFilterAsync("");

            }
            finally
            {
                _semaphore.Release();
            }


            return true;
        }


        /// <summary>
        /// Obtêm a lista de registro da classe ComexDeadLine
        /// </summary>
        /// <returns>Lista da classe ComexDeadLine</returns>
        public async Task<List<ComexDeadLine>> funcGetListAsync()
        {
            List<ComexDeadLine> varList;
            while ((varList = _clsBufferList) == null)
                await funcLoadBufferListAsync();

            // The list is read through a local reference, which a reset on another thread does
            // not clear.
            return varList.ToList();
        }


        /// <summary>
        /// Sincroniza as informações do ultimo post da contabil, essa função faz a diferença entre os itens
        /// do servidor e do disco, exclui, atualiza ou insere as informações de acordo com o resultado
        /// </summary>
        /// <param name="pclsNewList"></param>
        /// <returns></returns>
        public async Task<bool> funcSyncAsync(List<ComexDeadLine> pclsNewList)
        {
            // The reset forces a fresh read of the table, so the comparison below uses the stored
            // rows and not cached ones.
            await funcResetBufferAsync();

            var varclsZalnolixList = await funcGetListAsync();

            foreach (ComexDeadLine varclsItemView in pclsNewList)
            {
                // A row with NCM, state and deadline all empty is skipped on insert, but it can
                // still match during the delete pass.
                if ((varclsItemView.NCM + varclsItemView.State + varclsItemView.DeadLine).IsEmpty())
                    continue;

                // Empty state and NCM become the "*" wildcard and the warning defaults to 20, so
                // the matching below and later lookups see normalized values.
                if (varclsItemView.State.IsEmpty())
                    varclsItemView.State = "*";

                if (varclsItemView.NCM.IsEmpty())
                    varclsItemView.NCM = "*";

                if (varclsItemView.Warning.IsEmpty())
                    varclsItemView.Warning = "20";

                varclsItemView.NCM = varclsItemView.NCM.Replace(" ","");
                varclsItemView.State = varclsItemView.State.Replace(" ", "");

                // Rows match on state, NCM and scope only; a match is updated from the incoming
                // item, otherwise the item is inserted.
                var varclsItemZalnolix = varclsZalnolixList.FirstOrDefault(r => (r.State.IsEqual(varclsItemView.State) && r.NCM.IsEqual(varclsItemView.NCM) && r.Scope.IsEqual(varclsItemView.Scope)));

                //Insert
                if (varclsItemZalnolix == null)
                {
                    await funcInsertAsync(varclsItemView);
                    continue;
                }

                //Update
                await funcUpdateAsync(varclsItemView);
            }

            // Stored rows with no incoming match are deleted. This compares against the incoming
            // items after they were normalized above.
            foreach (ComexDeadLine varclsItemZalnolix in varclsZalnolixList)
            {
                var varclsItemView = pclsNewList.FirstOrDefault(r => (r.State.IsEqual(varclsItemZalnolix.State) && r.NCM.IsEqual(varclsItemZalnolix.NCM) && r.Scope.IsEqual(varclsItemZalnolix.Scope)));

                //Delete
                if (varclsItemView == null)
                {
                    await funcDeleteAsync(varclsItemZalnolix);
                }
            }

            // Each insert, update and delete already resets the cache; this final reset ensures
            // the next read reloads after the whole sync.
            await funcResetBufferAsync();

            return true;
        }

        #endregion


        #region FUNÇÕES PRINCIPAIS

        /// <summary>
        /// Insere o registro de deadline
        /// </summary>
        /// <param name="pObject"></param>
        /// <returns></returns>
        private async Task<ComexDeadLine> funcInsertAsync(ComexDeadLine pObject)
        {
            if (pObject == null)
                return null;

            await funcInsertByObjectAsync(pObject);
            await funcResetBufferAsync();
            return pObject;
        }

        /// <summary>
        /// Atualiza o registro de deadline
        /// </summary>
        /// <param name="pObject"></param>
        /// <returns></returns>
        private async Task<ComexDeadLine> funcUpdateAsync(ComexDeadLine pObject)
        {
            if (pObject == null)
                return null;

            await funcUpdateByObjectAsync(pObject);
            await funcResetBufferAsync();
            return pObject;
        }

        /// <summary>
        /// Deleta um registro de deadline
        /// </summary>
        /// <param name="pObject"></param>
        /// <returns></returns>
        private async Task<int> funcDeleteAsync(ComexDeadLine pObject)
        {
            if (pObject == null)
                return 0;

            int varResult = await funcDeleteByObjectAsync(pObject);

            await funcResetBufferAsync();
            return varResult;
        }

        /// <summary>
        /// Retorna o deadline de acordo com o NCM, ESTADO  e TIPO DE CONTROLE
        /// </summary>
        /// <param name="pDocument"></param>
        /// <param name="pReport"></param>
        /// <param name="pStateList"></param>
        /// <returns></returns>
        public async Task<ComexDeadLine> funcGetAsync(Document pDocument, string pReport, List<Estado> pStateList)
        {
            ComexDeadLine obj = null;

            // Null NCM list and state code become empty strings before the cache key is built.
            pDocument.NCMList = clsFunction.funcGetValue(pDocument.NCMList, "");
            pDocument.cUF = clsFunction.funcGetValue(pDocument.cUF, "");


            // Example key: "0101,0202-35-DirRem".
            string varScanKey = pDocument.NCMList + "-" + pDocument.cUF + "-" + pReport;
            _ScanBufferList.TryGetValue(varScanKey, out obj);
            if (obj != null)
                return obj;

            try
            {
                var varLst = await funcGetListAsync();

                var varNcmThis = pDocument.NCMList.Replace(" ", "").Split(',').Where(x => !string.IsNullOrEmpty(x)).ToList();

                var varclsState = pStateList.FirstOrDefault(x => x.Code == pDocument.cUF);

                //Parcial
                foreach (var varNcm in varNcmThis)
                {
                    // The search goes from most to least specific. First, NCM, state and report
                    // scope must all match. Contains is a substring match, so a short code can
                    // match inside a longer NCM list.
                    obj = varLst.FirstOrDefault(r => r.NCM.Contains(varNcm) && (r.State == varclsState?.Sigla) && (r.Scope == pReport));
                    if (obj != null)
                        return obj;
                }

                foreach (var varNcm in varNcmThis)
                {
                    obj = varLst.FirstOrDefault(r => r.NCM.Contains(varNcm) && (r.State == "*") && (r.Scope == pReport));
                    if (obj != null)
                        return obj;
                }

                // When no NCM matches, a rule with NCM "*" is tried, first for the document's
                // state and then for any state.
                obj = varLst.FirstOrDefault(r => (r.NCM == "*") && (r.State == varclsState?.Sigla) && (r.Scope == pReport));
                if (obj != null)
                    return obj;

                obj = varLst.FirstOrDefault(r => (r.NCM == "*") && (r.State == "*") && (r.Scope == pReport));
                if (obj != null)
                    return obj;

                // Rules with scope "*" are tried only after every rule for the specific report
                // scope.
                foreach (var varNcm in varNcmThis)
                {
                    obj = varLst.FirstOrDefault(r => r.NCM.Contains(varNcm) && (r.State == varclsState?.Sigla) && (r.Scope == "*"));
                    if (obj != null)
                        return obj;
                }

                foreach (var varNcm in varNcmThis)
                {
                    obj = varLst.FirstOrDefault(r => r.NCM.Contains(varNcm) && (r.State == "*") && (r.Scope == "*"));
                    if (obj != null)
                        return obj;
                }

                // Like the earlier steps, this step compares against the sigla of the state
                // looked up from cUF.
                obj = varLst.FirstOrDefault(r => (r.NCM == "*") && (r.State == varclsState?.Sigla) && (r.Scope == "*"));
                if (obj != null)
                    return obj;

                obj = varLst.FirstOrDefault(r => (r.NCM == "*") && (r.State == "*") && (r.Scope == "*"));
                if (obj != null)
                    return obj;

                // With no matching rule, built-in defaults are used for the three known reports.
                // Any other report gets an object with no deadline set.
                obj = new ComexDeadLine();

                //Default Geral
                if (pReport == "ExpBalance") //Balanço orignal Port 557
                {
                    obj.DeadLine = "30";
                    obj.Warning = "10";
                    return obj;
                }

                if (pReport == "DirRem") //Exportação direta Port 566
                {
                    obj.DeadLine = "90";
                    obj.Warning = "20";
                    return obj;
                }

                if (pReport == "IndRem") //Exportação Indireta Port 441
                {
                    obj.DeadLine = "180";
                    obj.Warning = "20";
                }
            }
            finally
            {
                // Every result, defaults included, is cached until the next reset. A null is
                // cached only if an exception happens before a result is set.
                _ScanBufferList.TryAdd(varScanKey, obj);
            }

            return obj;
        }
        #endregion
    }
}
