/*
 * Caches the states list in static fields shared by all instances: the full list, loaded once with
 * two added entries, and the last item found. Code and Sigla lookups first compare against that
 * last item. Failing that, they search the list, loading it on first use. They return clones, or
 * null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataEstado : clsAbsDataAccess<Estado>
    {
        /// <summary>
        /// Guards only the replacement of the shared list. The reads and the last-item slot are not
        /// locked.
        /// </summary>
        static object varObjLock = new object();
        static Estado _clsBuffer = new Estado();
        static List<Estado> _clsBufferList = new List<Estado>();

        public async Task<Estado> funcGetItemByKeyAsync(string pCode)
        {
            if (string.IsNullOrEmpty(pCode))
            {
                return null;
            }
            // Reads the shared slot once, so the compare and the clone use the same object even if
            // another call replaces it meanwhile.
            var varBuffer = _clsBuffer;
            if (pCode.Equals(varBuffer.Code))
            {
                // Returns a clone here, as the lookup below does.
                return varBuffer.GetClone();
            }
            // Cleared before the search, so a code that is not found leaves an empty last item
            // behind.
            _clsBuffer = new Estado();
            if (_clsBufferList.Count <= 0)
            {
                await funcGetListAsync(true);
            }
            var varEstado = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Code, pCode));
            if (varEstado != null)
            {
                _clsBuffer = varEstado.GetClone();
            }
            return varEstado?.GetClone();
        }

        /// <summary>
        /// Same flow as the code lookup, matched on Sigla, and it shares the same last-item slot.
        /// </summary>
        public async Task<Estado> funcGetItemBySiglaAsync(string pSigla)
        {
            if (string.IsNullOrEmpty(pSigla))
            {
                return null;
            }
            var varBuffer = _clsBuffer;
            if (pSigla.Equals(varBuffer.Sigla))
            {
                return varBuffer.GetClone();
            }
            _clsBuffer = new Estado();
            if (_clsBufferList.Count <= 0)
            {
                await funcGetListAsync(true);
            }
            var varEstado = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Sigla, pSigla));
            if (varEstado != null)
            {
                _clsBuffer = varEstado.GetClone();
            }
            return varEstado?.GetClone();
        }

        public async Task<List<Estado>> funcGetListAsync(bool pWthAN)
        {
            // Only the list with the added entries is cached, and callers get the shared list
            // itself; a list without them is read from the database each time.
            if (pWthAN && _clsBufferList.Count > 0)
            {
                return _clsBufferList;
            }
            // Order clause for the query, which has no filter.
            string varSqlStr = "Sigla ASC";
            var varRetFunc = await funcGetByFilterAsync("", varSqlStr);
            if (pWthAN)
            {
                // Adds a national entry and a blank one. After the sort by Nome, the blank entry
                // comes first.
                varRetFunc.Add(new Estado { Code = "00", Sigla = "AN", Nome = "Nacional" });
                varRetFunc.Add(new Estado { Code = "", Sigla = "", Nome = "" });
            }
            varRetFunc = varRetFunc.OrderBy(r => clsFunction.funcGetValue(r.Nome, "")).ToList();
            if (pWthAN)
            {
                lock (varObjLock)
                {
                    _clsBufferList = varRetFunc;
                }
            }
            return varRetFunc;
        }
    }
}
