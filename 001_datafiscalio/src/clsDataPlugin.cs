/*
 * Caches all plugins, sorted by plName, in a static list, and the last-seen plugin in a static
 * single buffer; every instance shares both. A key lookup checks the single buffer, then the list,
 * and returns clones. Insert, update and delete write to the database, refresh or clear the single
 * buffer, and empty the list so that the next read reloads it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
	using static clsFunction;

	public class clsDataPlugin : clsAbsDataAccess<Plugin>
	{
		/// <summary>
		/// Guards only the assignment of the loaded list.
		/// </summary>
		private static object varObjLock = new object();

		private static Plugin _clsBuffer = new Plugin();

		private static List<Plugin> _clsBufferList = new List<Plugin>();

		public async Task<Plugin> funcGetItemByKeyAsync(string pGuid)
		{
			if (string.IsNullOrEmpty(pGuid))
			{
				return null;
			}

			var varBuffer = _clsBuffer;
			// An exact, case-sensitive match against the single buffer.
			if (pGuid.Equals(varBuffer.plGuid))
			{
				return varBuffer.GetClone();
			}
			// Cleared before the list search, so a miss leaves it empty.
			_clsBuffer = new Plugin();

			if (_clsBufferList.Count <= 0)
			{
				await funcGetListAsync();
			}

			var varclsItem = _clsBufferList.FirstOrDefault(r => r.plGuid.IsEqual(pGuid));

			if (varclsItem != null)
			{
				_clsBuffer = varclsItem.GetClone();
			}

			// Returns a copy of the list entry, so changes by the caller do not reach the shared
			// list.
			return varclsItem?.GetClone();
		}

		/// <summary>
		/// Once the list is loaded, this returns the shared list itself, not a copy. Two calls that
		/// both find it empty each query the database, and the lock only orders their assignments.
		/// </summary>
		public async Task<List<Plugin>> funcGetListAsync()
		{
			if (_clsBufferList.Count > 0)
			{
				return _clsBufferList;
			}

			string varOrderBy = "plName" + " ASC";

			List<Plugin> varObjList = await this.funcGetByFilterAsync("", varOrderBy, 0, 0, null);

			lock (varObjLock)
			{
				_clsBufferList = varObjList;
			}


			return varObjList;
		}

		public async Task<int> funcInsertAsync(Plugin pObject)
		{
			int varResult = await this.funcInsertByObjectAsync(pObject);
			_clsBuffer = pObject.GetClone();
			_clsBufferList = new List<Plugin>();
			return varResult;
		}

		public async Task<int> funcUpdateAsync(Plugin pObject)
		{
			// Returns 1 without writing when the object equals the single buffer, the same value
			// as one updated row.
			if (this.funcIsEqual(_clsBuffer, pObject))
			{
				return 1;
			}

			int varResult = await this.funcUpdateByObjectAsync(pObject, _clsBuffer);
			_clsBuffer = pObject.GetClone();
			_clsBufferList = new List<Plugin>();
			return varResult;
		}

		public async Task<int> funcDeleteAsync(Plugin pObject)
		{
			int varResult = await this.funcDeleteByObjectAsync(pObject);
			// The single buffer is reset and the list emptied, so the next lookup reloads it from
			// the database.
			_clsBuffer = new Plugin();
			_clsBufferList = new List<Plugin>();
			return varResult;
		}
	}
}
