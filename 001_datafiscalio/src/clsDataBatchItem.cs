/*
 * Reads and writes batch items through the base class's filter, insert, update and delete helpers,
 * building WHERE text by hand with single quotes doubled. One static last-seen item is shared by
 * every instance. Key lookups return a clone of it without a query, inserts and single updates
 * refresh it, and list reads, bulk updates and deletes reset it to an empty item. Single updates
 * compare against it to skip unchanged writes and pass it as the previous state. The status
 * summary counts items per status, maps each status name onto a matching property of the status
 * object, and then derives group totals.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
	using static clsFunction;

	public class clsDataBatchItem : clsAbsDataAccess<BatchItem>
	{
		/// <summary>
		/// Static, so every instance shares it. It holds a clone of the last item read, inserted or
		/// updated, and an empty item after list reads, bulk updates and deletes.
		/// </summary>
		private static BatchItem _clsBuffer = new BatchItem();

		private class clsTotal
		{
			public string BtiStatus { get; set; }

			public long BthTotal { get; set; }
		}

		public clsDataBatchItem()
		{
			var varobjTest = new BatchItem();
		}

		/// <summary>
		/// Groups the batch's items by status in one query. Each row's status string must match a
		/// clsStatus property name exactly; for example, the row ("RUNNING", 3) sets RUNNING to 3,
		/// and TotGeral adds up every row.
		/// </summary>
		public async Task<AbsBatchDFe.clsStatus> funcGetTotalAsync(string pBatchNum)
		{

			var varclsResume = new AbsBatchDFe.clsStatus();

			string varSql = " SELECT BtiStatus, count(BtiDocKey) as BthTotal ";
			// The table name is the entity type name in lowercase.
			varSql += " FROM " + typeof(BatchItem).Name.ToLower();
			varSql += " WHERE BtiBatch = '" + pBatchNum?.Replace("'", "''") + "' GROUP BY BtiStatus ORDER BY BtiStatus";

			// clsTotal only receives the two aliased columns, so its property names must match the
			// SELECT aliases.
			var varObjList = await funcAbsGetByFullSqlWithTypeAsync<clsTotal>(varSql);
			var varPropertyList = typeof(AbsBatchDFe.clsStatus).GetProperties();
			foreach (clsTotal varObject in varObjList)
			{

				var varPropItem = varPropertyList.Single(r => r.Name.Equals(varObject.BtiStatus));
				if (varPropItem != null)
				{
					varPropItem.SetValue(varclsResume, varObject.BthTotal); 
					varclsResume.TotGeral += varObject.BthTotal;
					// add all rows
				}

			}
			// add all totals rows
			varclsResume.TotPendt = varclsResume.PLANNED + varclsResume.PLANERR + varclsResume.RUNNING + varclsResume.RUNNERR;
			// With PLANNED 2, PLANERR 1, RUNNING 3 and RUNNERR 1, the pending total is 7 and the
			// running total is 4. RUNNERR counts in the pending, running and error totals at once.
			varclsResume.TotRunnr = varclsResume.RUNNING + varclsResume.RUNNERR;
			varclsResume.TotFinsh = varclsResume.FINISHED + varclsResume.FINRESTR + varclsResume.FINERROR;
			varclsResume.TotRestr = varclsResume.FINRESTR;
			// Errors from every phase are summed here: PLANERR 1, FINERROR 2 and RUNNERR 1 give 4.
			varclsResume.TotError = varclsResume.PLANERR + varclsResume.FINERROR + varclsResume.RUNNERR;

			return varclsResume;
		}

		/// <summary>
		/// Returns null when either key part is empty. A hit on the shared item returns a clone
		/// without a query. A database hit replaces the shared item with a clone and returns the
		/// row itself.
		/// </summary>
		public async Task<BatchItem> funcGetItemByKeyAsync(string pBtiBatch, string pBtiDocKey)
		{
			if (clsFunction.IsEmpty(pBtiBatch))
			{
				return null;
			}
			if (clsFunction.IsEmpty(pBtiDocKey))
			{
				return null;
			}

			// Copied to a local so that the comparison and the clone use one reference, even if
			// another call replaces the static field in between.
			var varBuffer = _clsBuffer;
			if (pBtiBatch.IsEqual(varBuffer.BtiBatch) && 
				pBtiDocKey.IsEqual(varBuffer.BtiDocKey))
			{
				return varBuffer.GetClone();
			}

			// Single quotes are doubled so that a quote inside a key value stays inside the SQL
			// literal.
			string varSqlKey = "BtiBatch = '" + pBtiBatch?.Replace("'", "''") + "' AND BtiDocKey  = '" + pBtiDocKey?.Replace("'", "''") + "'";
			var varclsItem = (await this.funcGetByFilterAsync(varSqlKey)).FirstOrDefault();
			if (varclsItem != null)
			{
				_clsBuffer = varclsItem.GetClone();
			}
			return varclsItem;
		}

		/// <summary>
		/// Clears the shared item before reading the whole batch.
		/// </summary>
		public async Task<List<BatchItem>> funcGetListByBatchAsync(string pBtiBatch)
		{
			_clsBuffer = new BatchItem();
			string varSql = "BtiBatch = '" + pBtiBatch?.Replace("'", "''") + "'";
			var varObjList = await this.funcGetByFilterAsync(varSql);
			return varObjList;
		}

		public async Task<List<BatchItem>> funcGetListByBatchAsync(string pBtiBatch, string pBtiStatus)
		{
			_clsBuffer = new BatchItem();
			string varSql = " BtiBatch = '" + pBtiBatch?.Replace("'", "''") + "' ";
			varSql += " AND BtiStatus = '" + pBtiStatus?.Replace("'", "''") + "' ";
			var varObjList = await funcGetByFilterAsync(varSql);
			return varObjList;
		}

		/// <summary>
		/// An empty list returns an empty result without a query. Ids "7" and "9" build ", '7',
		/// '9'", then Substring(2) cuts the leading ", " to give "BtiBatch IN ( '7', '9' )".
		/// </summary>
		public async Task<List<BatchItem>> funcGetListByBatchAsync(List<BatchHead> pBatchList)
		{
			_clsBuffer = new BatchItem();
			if (pBatchList.Count <= 0)
			{
				return new List<BatchItem>();
			}
			string varStrSql = string.Empty;

			foreach (BatchHead itemRow in pBatchList)
			{
				varStrSql += ", '" + itemRow.BthId + "'";
			}
			if (varStrSql.StartsWith(","))
			{
				varStrSql = varStrSql.Substring(2);
			}

			varStrSql = "BtiBatch " + " IN ( " + varStrSql + " ) ";
			return await funcGetByFilterAsync(varStrSql);
		}

		/// <summary>
		/// Stores a clone after inserting, so a following update of the same object is compared
		/// against what was written.
		/// </summary>
		public async Task<BatchItem> funcInsertAsync(BatchItem pObject)
		{
			await this.funcInsertByObjectAsync(pObject);
			_clsBuffer = pObject.GetClone();
			return pObject;
		}

		/// <summary>
		/// Returns without writing when the object equals the shared item. Otherwise the shared
		/// item is passed as the previous state and is then replaced by a clone.
		/// </summary>
		public async Task<BatchItem> funcUpdateAsync(BatchItem pObject)
		{
			if (funcIsEqual(_clsBuffer, pObject))
			{
				return pObject;
			}

			await this.funcUpdateByObjectAsync(pObject, _clsBuffer);
			_clsBuffer = pObject.GetClone();
			return pObject; 
		}

		/// <summary>
		/// The bulk update passes no previous state and clears the shared item.
		/// </summary>
		public async Task<int> funcUpdateAsync(List<BatchItem> pObjList)
		{
			_clsBuffer = new BatchItem();
			return await funcUpdateByObjectAsync(pObjList, null);
		}

		public async Task<int> funcDeleteByBatchAsync(string pBatchId)
		{
			_clsBuffer = new BatchItem();
			string varSqlKey = "BtiBatch = '" + pBatchId?.Replace("'", "''") + "'";
			int varResult = await this.funcDeleteByFilterAsync(varSqlKey);
			return varResult;
		}


		//*******Services for global methods *********

		public async Task<long> funcGetTotalAsync(List<Document> pDocList)
		{
			// An empty list returns 0 without a query. Document keys (Chave) are deduplicated
			// before funcGetSqlIn builds the IN filter on BtiDocKey.
			if (pDocList.Count <= 0)
			{
				return 0;
			}

			List<string> varDocList = (pDocList.Select(r => r.Chave).Distinct()).ToList();

			string varStrikSql = funcGetSqlIn("BtiDocKey", varDocList);

			long varResult = await this.funcGetAbsTotalAsync(varStrikSql);
			return varResult;
		}

		/// <summary>
		/// Uses the same deduplicated IN filter as the count, but returns the rows.
		/// </summary>
		public async Task<List<BatchItem>> funcGetListAsync(List<Document> pDocList)
		{
			if (pDocList.Count <= 0)
			{
				return new List<BatchItem>();
			}

			List<string> varDocList = (pDocList.Select(r => r.Chave).Distinct()).ToList();

			string varStrikSql = funcGetSqlIn("BtiDocKey", varDocList);

			List<BatchItem> varObjList = await this.funcGetByFilterAsync(varStrikSql);
			return varObjList;
		}

		/// <summary>
		/// Deletes every batch item whose BtiDocKey belongs to the given documents, clears the
		/// shared item, and returns the deleted count. An empty list returns 0.
		/// </summary>
		public async Task<long> funcReleaseAsync(List<Document> pDocList)
		{
			if (pDocList.Count <= 0)
			{
				return 0;
			}

			List<string> varDocList = (pDocList.Select(r => r.Chave).Distinct()).ToList();

			string varStrikSql = funcGetSqlIn("BtiDocKey", varDocList);
			_clsBuffer = new BatchItem();
			int varResult = await this.funcDeleteByFilterAsync(varStrikSql);
			return varResult;
		}
	}
}
