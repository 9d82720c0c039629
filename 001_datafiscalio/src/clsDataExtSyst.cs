/*
 * Reads, counts and writes external-system rows. The total count is cached per instance, and this
 * instance's insert, update and delete clear it. Machine filters treat an empty machine as rows
 * whose Machine is empty or null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
	using static clsFunction;


	public class clsDataExtSyst : clsAbsDataAccess<ExtSyst>
	{
		/// <summary>
		/// Per instance, not static, so writes made through other instances do not clear it. Null
		/// means the count must be read again.
		/// </summary>
		private long? _TotalRecords = null;

		public async Task<ExtSyst> funcGetItemByKeyAsync(string pID)
		{
			if (clsFunction.IsEmpty(pID))
			{
				return null;
			}

			string varSqlKey = "ID = " + "'" + pID?.Replace("'", "''") + "'";
			var varObject = (await this.funcGetByFilterAsync(varSqlKey)).FirstOrDefault();
			return varObject;
		}

		public async Task<List<ExtSyst>> funcGetListAsync()
		{
			// An empty filter reads every row.
			var varObjList = await this.funcGetByFilterAsync("");
			return varObjList;
		}

		/// <summary>
		/// A null or empty pMachine selects rows with no machine. A value such as "A'B" is sent as
		/// 'A''B'.
		/// </summary>
		public async Task<List<ExtSyst>> funcGetListAsync(string pMachine)
		{
			string varSqlWhere = string.Empty;
			if (!string.IsNullOrEmpty(pMachine))
			{
				varSqlWhere += " Machine = " + "'" + pMachine.Replace("'", "''") + "'";
			}
			else 
			{
				varSqlWhere += " ( Machine = '' OR Machine IS NULL )";
			}
			var varObjList = await this.funcGetByFilterAsync(varSqlWhere);
			return varObjList;
		}

		/// <summary>
		/// Selects only rows whose DFeRecycle flag is exactly 'X'.
		/// </summary>
		public async Task<List<ExtSyst>> funcGetListDFeRecycleAsync()
		{
			string varSqlWhere = " DFeRecycle = 'X' ";
			var varObjList = await this.funcGetByFilterAsync(varSqlWhere);
			return varObjList;
		}

		public async Task<int> funcInsertAsync(ExtSyst pObject)
		{
			_TotalRecords = null;
			int varResult = await this.funcInsertByObjectAsync(pObject);
			return varResult;
		}

		public async Task<int> funcUpdateAsync(ExtSyst pObject)
		{
			_TotalRecords = null;
			int varResult = await this.funcUpdateByObjectAsync(pObject, null);
			return varResult;
		}

		public async Task<int> funcDeleteAsync(ExtSyst pObject)
		{
			_TotalRecords = null;
			int varResult = await this.funcDeleteByObjectAsync(pObject);
			return varResult;
		}

		/// <summary>
		/// Uses the same machine rule as the list read, and the result is never cached.
		/// </summary>
		public async Task<long> funcGetTotalByMachineAsync(string pMachine)
		{
			string varSqlWhere = string.Empty;
			if (!clsFunction.IsEmpty(pMachine))
			{
				varSqlWhere += " Machine = " + "'" + pMachine?.Replace("'", "''") + "'";
			}
			else
			{
				varSqlWhere += " ( Machine = '' OR Machine IS NULL )";
			}
			long varnTotalRecords = await this.funcGetAbsTotalAsync(varSqlWhere);
			return varnTotalRecords;
		}

		/// <summary>
		/// The first call queries the total. Later calls return the cached value until a write
		/// through this instance clears it.
		/// </summary>
		public async Task<long> funcGetTotalAsync()
		{
			if (_TotalRecords==null)
			{
				long varnTotalRecords = await this.funcGetAbsTotalAsync();
				_TotalRecords = varnTotalRecords;
			}

			return (long)_TotalRecords;
		}
	}
}
