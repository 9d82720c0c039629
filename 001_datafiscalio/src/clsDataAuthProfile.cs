using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using data.fiscal.io.Models;
using util.fiscal.io;

namespace data.fiscal.io
{
    /// <summary>
    /// Keeps one static profile list shared by every instance, so a reset from any instance clears
    /// the cache for all of them.
    /// </summary>
    public class clsDataAuthProfile : clsAbsDataAccess<AuthProfile>
    {
        #region Buffer

        /// <summary>
        /// Semafóro
        /// </summary>
        static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1); 

        /// <summary>
        /// Buffer dos perfis
        /// </summary>
        private static List<AuthProfile> _clsBufferList = new List<AuthProfile>();

        /// <summary>
        /// Função responsável por carregar o buffer de dados desta classe
        /// </summary>
        private async Task<bool> funcLoadBufferListAsync()
        {
            try
            {
             
                // The count is checked again after taking the semaphore, so callers that queued up
                // while the first load ran reuse its result instead of querying again.
                await _semaphore.WaitAsync();

                if (_clsBufferList.Count > 0)
                    return true;

                // An empty filter loads every row; if the table is empty the list stays empty and
                // the next call queries again.
                _clsBufferList = await this.funcGetByFilterAsync("");
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        /// <summary>
        /// Descarrega o Buffer desta classe de forma assíncrona, recomendado utilizar quando ocorrer mudanças na tabela, como inserção, delete ou update
        /// </summary>
        /// <returns>Retorna verdadeiro caso seja executado com sucesso</returns>
        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();
                // A new list replaces the old one, so a reader still holding the old one is not
                // cleared under it.
                _clsBufferList = new List<AuthProfile>();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }


        #endregion

        /// <summary>
        /// Obtêm as informações de acordo com a chave primária especificada
        /// </summary>
        /// <param name="pPflId">Código</param>
        /// <returns>Retorna um objeto da classe AuthProfile</returns>
        public async Task<AuthProfile> funcGetItemByKeyAsync(string pPflId)
        {
            // The list is read through a local reference, which a reset on another thread
            // replaces instead of clearing.
            var varList = _clsBufferList;
            if (varList.Count <= 0)
            {
                await this.funcLoadBufferListAsync();
                varList = _clsBufferList;
            }

            // A clone is returned, so callers can edit the profile without changing the cached
            // copy.
            AuthProfile varOject = varList.FirstOrDefault(r => clsFunction.IsEqual(r.pflId, pPflId));

            return varOject?.GetClone();
        }
        
        /// <summary>
        /// Obtêm a lista de registro da classe AuthProfile
        /// </summary>
        /// <returns>Lista da classe AuthProfile</returns>
        public async Task<List<AuthProfile>> funcGetListAsync()
        {
            var varList = _clsBufferList;
            if (varList.Count <= 0)
            {
                await this.funcLoadBufferListAsync();
                varList = _clsBufferList;
            }
            // ToList returns a new list, but the items in it are the cached objects themselves.
            return varList.ToList();
        }

        /// <summary>
        /// Insere um registro
        /// </summary>
        /// <param name="pObject">Informe o parametro</param>
        /// <returns>Retorna o objeto inserido</returns>
        public async Task<AuthProfile> funcInsertAsync(AuthProfile pObject)
        {
            // The key comes from the shared counter for the AuthProfile type name; any value
            // already set in pflId is overwritten.
            pObject.pflId = await new clsDataObjNum().funcGetNextIdAsync(typeof(AuthProfile));
            await this.funcInsertByObjectAsync(pObject);
            // The cache is cleared after every write, so the next read reloads from the table.
            await this.funcResetBufferAsync();
            return pObject;
        }

        /// <summary>
        /// Atualiza um registro
        /// </summary>
        /// <param name="pObject">Informe o parametro</param>
        /// <returns>Retorna o objeto atualizado</returns>
        public async Task<AuthProfile> funcUpdateAsync(AuthProfile pObject)
        {
            await this.funcUpdateByObjectAsync(pObject);
            await this.funcResetBufferAsync();
            return pObject;
        }

        /// <summary>
        /// Remove um registro
        /// </summary>
        /// <param name="pObject">Informe o parametro</param>
        /// <returns>Retorna o resultado da exclusão</returns>
        public async Task<int> funcDeleteAsync(AuthProfile pObject)
        {
            int varResult = await this.funcDeleteByObjectAsync(pObject);
            await this.funcResetBufferAsync();
            return varResult;
        }

    }
}
