/*
 * Handles a queue of sync records read oldest first by DsDtTime. An insert stamps a new uppercase
 * GUID and the local time string on the record. Deletes work by record, by a GUID list, or in
 * repeated pages over a date range.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
	using static clsFunction;

	public class clsDataObjectSync : clsAbsDataAccess<ObjectSync>
	{
		/// <summary>
		/// Ascending order, so the oldest records come first.
		/// </summary>
		private string _SqlOrder = " DsDtTime ASC ";

		public async Task<List<ObjectSync>> funcGetListAsync(int pPageSize)
		{
			// Returns the first pPageSize records, starting at offset 0.
			var varObjList = await funcGetByFilterAsync("", _SqlOrder, pPageSize, 0);
			return varObjList;
		}

		public async Task<ObjectSync> funcInsertAsync(ObjectSync pObject)
		{
			// Replaces any DsGuid the caller set. The list delete uses this value as its key.
			pObject.DsGuid = System.Guid.NewGuid().ToString().ToUpper();
			pObject.DsDtTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
			await funcInsertByObjectAsync(pObject);
			return pObject;
		}

		public async Task<int> funcDeleteAsync(ObjectSync pObject)
		{
			int varResult = await this.funcDeleteByObjectAsync(pObject);
			return varResult;
		}

		/// <summary>
		/// Collects each record's DsGuid and deletes them with one IN filter.
		/// </summary>
		public async Task<int> funcDeleteAsync(List<ObjectSync> pObjList)
		{
			List<string> varObjIdList = new List<string>();
			foreach (ObjectSync itemRow in pObjList)
			{
				varObjIdList.Add(itemRow.DsGuid);
			}
			string varFiltSql = clsDataGeral.funcGetSqlIn("DsGuid", varObjIdList);
			int varResult = await funcDeleteByFilterAsync(varFiltSql);
			return varResult;
		}

		public async Task<long> funcGetTotalAsync(string pDateStart, string pDateEndOf)
		{
			// Dates are compared as strings, so the bounds must use the same format as DsDtTime
			// ("yyyy-MM-ddTHH:mm:sszzz") to order correctly.
			string varFiltStr = "DsDtTime >= '" + pDateStart?.Replace("'", "''") + "' AND DsDtTime <= '" + pDateEndOf?.Replace("'", "''") + "' ";
			return await this.funcGetAbsTotalAsync(varFiltStr);
		}

		public async Task<bool> funcReleaseAsync(string pDateStart, string pDateEndOf)
		{

			string varSqlStr = "DsDtTime >= '" + pDateStart?.Replace("'", "''") + "' AND DsDtTime <= '" + pDateEndOf?.Replace("'", "''") + "' ";

			// Each pass fetches at most the query limit and deletes that page. The loop stops when
			// a fetch is empty or a delete removes nothing, which also stops it from spinning on
			// rows that cannot be deleted. Always returns true.
			int varQueryLimit = await clsDataGeral.funcGetQueryLimitAsync();

			bool varExitLoop = false;
			while (varExitLoop == false)
			{
				List<ObjectSync> varObjList = await this.funcGetByFilterAsync(varSqlStr, "", varQueryLimit, 0);
				if (varObjList.Count <= 0)
				{
					varExitLoop = true;
					break;
				}
				int varResult = await funcDeleteByObjectListAsync(varObjList);
				if (varResult <= 0)
				{
					varExitLoop = true;
					break;
				}
			}
			return true;
		}

	}
}
