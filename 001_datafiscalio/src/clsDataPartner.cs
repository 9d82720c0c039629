/*
 * Reads and writes partner rows and keeps one static snapshot of the last partner loaded or
 * written. funcUpdateAsync compares against that snapshot to skip unchanged writes and passes it
 * as the previous version, so a read should come before an update; list reads and deletes reset it
 * to an empty partner. funcGetPartnerByIdAsync splits a long id list into chunks bounded by the
 * global MAX_SQL_PARAM setting, queries them with limited parallelism, and lowers that limit after
 * a timeout.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
	public class clsDataPartner : clsAbsDataAccess<Partner>
	{
		/// <summary>
		/// Shared by every instance, so a read on one instance changes what an update on another
		/// compares against.
		/// </summary>
		static Partner _clsBuffer = null;
		static clsDataConfig _clsDataConfig = new clsDataConfig();
		static clsDataParameter _clsDataParam  = new clsDataParameter();

		// Get by Key Only
		public async Task<Partner> funcGetItemWithEmailAsync(String pId)
		{
			if (String.IsNullOrEmpty(pId))
			{
				return null;
			}

			_clsBuffer = new Partner();
			var varList = new List<Partner>();

			// Example: for "ABCDEFGH01" the filter uses the prefix funcSubString returns, such as
			// "ABCDEFGH", and keeps only rows with a non-empty Email.
			var varUserName = clsFunction.funcSubString(pId, 8);
			var varFilter = "Id LIKE '" + clsSqlUtil.funcEscape(varUserName) +  "%'";
			varFilter += " AND Email <> '' AND Email IS NOT NULL ";

			varList = await funcGetByFilterAsync(varFilter);

			Partner varObj = (from r in varList
								where clsFunction.IsEqual(r.ID, pId)
								select r).FirstOrDefault();

			// With no exact id match, the first row sharing the prefix is returned, which can be a
			// different partner.
			if (varObj == null)
			{
				varObj = (from r in varList
						  select r).FirstOrDefault();
			}

			if (varObj != null)
			{
				// The snapshot is a clone, so changes the caller makes to the returned object
				// still show as differences in funcUpdateAsync.
				_clsBuffer = varObj.GetClone();
			}

			return varObj;
		}
		
		// Get by Primary Key Only
		public async Task<Partner> funcGetItemByKeyAsync(String pId)
		{
			if (String.IsNullOrEmpty(pId))
			{
				return null;
			}

			_clsBuffer = new Partner();

			var varFilter = "Id = '" + clsSqlUtil.funcEscape(pId) + "'";

			Partner varObj = (from r in await funcGetByFilterAsync(varFilter)
						select r).FirstOrDefault();

			if (varObj != null)
			{
				_clsBuffer = varObj.GetClone();
			}

			return varObj;
		}

		public async Task<List<Partner>> funcGetItemByRootAsync(String pRootId)
		{
			if (String.IsNullOrEmpty(pRootId))
			{
				return null;
			}

			_clsBuffer = new Partner();

			var varFilter = "Id like '" + clsSqlUtil.funcEscape(pRootId) + "%'";

			return await funcGetByFilterAsync(varFilter);
		}

		public async Task<int> funcInsertAsync(Partner pObject)
		{
			if (String.IsNullOrEmpty(pObject.ID))
			{
				return 0;
			}

			// Local-time stamps, set only on insert.
			pObject.DatUpdt = DateTime.Now.ToString("yyyy-MM-dd");
			pObject.HorUpdt = DateTime.Now.ToString("HH:mm:ss");

			// Format Email
			pObject.Email = funcFixEmail(pObject.Email);
			// Duplicates are removed before the text is cut to 1000 characters.
			pObject.Email = clsFunction.funcSubString(pObject.Email, 1000);

			pObject.EmailCert = funcFixEmail(pObject.EmailCert);
			pObject.EmailCert = clsFunction.funcSubString(pObject.EmailCert, 1000);

			var varRes = await funcInsertByObjectAsync(pObject);
			_clsBuffer = pObject.GetClone();

			return varRes;
		}

		public async Task<int> funcUpdateAsync(Partner pObject)
		{
			if (String.IsNullOrEmpty(pObject.ID))
			{
				return 0;
			}

			// Format Email
			pObject.Email = funcFixEmail(pObject.Email);
			pObject.Email = clsFunction.funcSubString(pObject.Email, 1000);

			pObject.EmailCert = funcFixEmail(pObject.EmailCert);
			pObject.EmailCert = clsFunction.funcSubString(pObject.EmailCert, 1000);

			// Check modified object
			if (funcIsEqual(_clsBuffer, pObject))
			{
				// Unchanged object: there is no database write, yet 1 is returned as if a row had
				// been updated; emails are normalized first so duplicates alone do not make it
				// look changed.
				return 1;
			}

			// The snapshot is passed as the previous version of the row.
			var  varRes = await funcUpdateByObjectAsync(pObject, _clsBuffer);
			_clsBuffer = pObject.GetClone();

			return varRes;
		}

		private String funcFixEmail(String pEmail)
		{
			if (clsFunction.IsEmpty(pEmail))
			{
				return pEmail;
			}

			if (!clsFunction.Contains(pEmail, ";"))
			{
				return pEmail;
			}

			// Only lists containing ";" are changed; Distinct keeps the first of exactly equal
			// entries in order, so "a@x;b@x;a@x" becomes "a@x;b@x" but "a@x; a@x" stays, since
			// spaces are not trimmed.
			var varEmailSplit = pEmail.Split(';').Distinct().ToArray();

			return string.Join(";", varEmailSplit);
		}

		public async Task<int> funcDeleteAsync(Partner pObject)
		{
			var varRes = await funcDeleteByObjectAsync(pObject);
			_clsBuffer = new Partner();

			return varRes;
		}

		public async Task<List<Partner>> funcGetListAsync()
		{
			_clsBuffer = new Partner();

			var varOrder = "Email ASC";

			return await funcGetByFilterAsync("", varOrder);
		}

		public async Task<List<Partner>> funcGetListByFullSqlAsync(String pFullSql, long pPageSize)
		{
			_clsBuffer = new Partner();

			return await funcAbsGetByFullSqlAsync(pFullSql, pPageSize, 0);
		}

		public async Task<List<Partner>> funcGetPartnerByIdAsync(List<string> partnerIds)
		{
			var varPartnerList = new List<Partner>();

			if (partnerIds == null || !partnerIds.Any())
			{
				return varPartnerList;
			}

			Object varObjLock = new Object();

			// Define Parameter Limit
			var varLimitParam = await _clsDataParam.funcGetAsync("MAX_SQL_PARAM", true, true);

			if (clsFunction.IsEmpty(varLimitParam))
			{
				varLimitParam = "900";
			}
			else if (clsFunction.funcConvStrToInt(varLimitParam) > 900)
			{
				varLimitParam = "900";
			}

			var varParamLimit = clsFunction.funcConvStrToInt(varLimitParam);

			// One more chunk than the quotient: 1000 ids with a limit of 900 give chunks of 900
			// and 100; 1800 ids give 900, 900 and an empty third chunk, which runs no query.
			var varCounter = (partnerIds.Count / varParamLimit);

			var varSplitList = new List<IEnumerable<String>>();
			for (var varSplit = 0; varSplit <= varCounter; varSplit++)
			{
				var varObjItem = partnerIds.Skip(varSplit * varParamLimit).Take(varParamLimit);
				varSplitList.Add(varObjItem);
			}

			var varConfig = await _clsDataConfig.funcGetItemByKeyAsync("");
			var varParallelThreads = clsFunction.funcConvStrToInt(varConfig.ParallelThreads);

			// Without parallel mode, or with fewer than 1 thread configured, chunks are queried
			// one at a time.
			if (!varConfig.IsParallel() || varParallelThreads < 1) varParallelThreads = 1;
			var varSemaphore = new System.Threading.SemaphoreSlim(varParallelThreads);

			await Task.WhenAll(varSplitList.Select(async varObjItem =>
			{
				try
				{
					await varSemaphore.WaitAsync();

					var varPartnerSplitList = await funcGetPartnersBySplitListAsync(varObjItem, varParamLimit);

					// List<T> is not thread-safe, so chunk results are merged under the lock;
					// their order follows completion, not the input.
					lock (varObjLock)
					{
						varPartnerList.AddRange(varPartnerSplitList);
					}

				}
				finally
				{
					varSemaphore.Release();
				}

			}));
			
			return varPartnerList;
		}

		async Task<List<Partner>> funcGetPartnersBySplitListAsync(IEnumerable<String> partnerIds, int pParLimit)
		{
			var varPartnerList = new List<Partner>();

			var varFilter = string.Empty;
			foreach (var varItem in partnerIds)
			{
				varFilter += " (Id = '" + clsSqlUtil.funcEscape(varItem) + "') OR";
			}

			// For ids a and b the filter becomes " (Id = 'a') OR (Id = 'b')" once the trailing OR
			// is removed.
			varFilter = clsFunction.funcClearEnd(varFilter, "OR");
			if (clsFunction.IsEmpty(varFilter))
			{
				return varPartnerList;
			}

			varFilter = "( " + varFilter + " )";

			try
			{
				varPartnerList = await funcGetByFilterAsync(varFilter);
			}
			catch (Exception error)
			{
				// A timeout (message containing "timeout" or "expirou") with a limit of at least
				// 100 halves the stored limit, e.g. 900 to "450", for later calls only; this call
				// still falls back below.
				if (clsFunction.Contains(clsFunction.funcGetExceptionMessage("", error), "timeout", "expirou", true) && pParLimit >= 100)
				{
					await _clsDataParam.funcSetAsync("MAX_SQL_PARAM", $"{(pParLimit / 2)}", true);
				}

				// One query per id; varPartnerList is still the empty list from before the failed
				// query, so no row is added twice, and errors here propagate.
				foreach (var varItem in partnerIds)
				{
					varFilter = "Id = '" + clsSqlUtil.funcEscape(varItem) + "'";

					varPartnerList.AddRange(await funcGetByFilterAsync(varFilter));
				}
			}

			return varPartnerList;
		}
	}
}
