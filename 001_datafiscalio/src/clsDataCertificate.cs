/*
 * Keeps a static in-memory list of certificates that were valid when it was loaded, shared by all
 * instances, with one SemaphoreSlim guarding loading, resetting and replacing it. Readers load the
 * list when it is empty, search it, and return clones so that callers cannot change the shared
 * entries. Insert, update and delete write to the database, call funcAddSyncAsync with the
 * matching sync type, and then rebuild the list copy-and-replace under the semaphore. The expiry
 * listing reads the database directly and keeps only certificates that resolve to a filial by
 * identifier or by serial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
	using static clsFunction;

	public class clsDataCertificate : clsAbsDataAccess<Certificate>
	{
		private clsDataObjectSync _clsDataSync = new clsDataObjectSync();
		/// <summary>
		/// Static and shared. Entries are clones, and the list is always replaced as a whole rather
		/// than changed in place.
		/// </summary>
		private static List<Certificate> _clsBufferList = new List<Certificate>();
		/// <summary>
		/// One permit, so only one load, reset or replace runs at a time. Readers search the list
		/// without taking it.
		/// </summary>
		private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Empties the list so that the next lookup reloads it from the database.
		/// </summary>
		public async Task<bool> funcResetBufferAsync()
		{
			try
			{
				await _semaphore.WaitAsync();
				_clsBufferList = new List<Certificate>();
			}
			finally
			{
				_semaphore.Release();
			}
			return true;
		}

		private Certificate funcGetClone(Certificate pObject)
		{
			if (pObject == null) { return pObject; }
			return pObject.GetClone();
		}

		/// <summary>
		/// Null entries are dropped from the copy.
		/// </summary>
		private List<Certificate> funcGetClone(List<Certificate> pList)
		{
			var buffList = new List<Certificate>();
			foreach (var objItem in pList)
			{
				Certificate varCertCopy = funcGetClone(objItem);
				if (varCertCopy != null)
				{
					buffList.Add(varCertCopy);
				}
			}
			return buffList;
		}

		/// <summary>
		/// The count is checked again after the semaphore is acquired, so two callers that both saw
		/// an empty list cause only one load. The filter keeps rows whose begin date is at or
		/// before now and whose end date is at or after now, compared as ISO strings with an
		/// offset.
		/// </summary>
		private async Task<bool> funcLoadBufferList()
		{
			try
			{
				await _semaphore.WaitAsync();

				if (_clsBufferList.Count <= 0)
				{
					string varSqlConnd = " CrtDtBegin <= '" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz") + "' AND ";
					varSqlConnd += " CrtDtEndOf >= '" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz") + "' ";
					_clsBufferList = (await funcGetByFilterAsync(varSqlConnd)).ToList();
				}
			}
			finally
			{
				_semaphore.Release();
			}
			return true;
		}

		/// <summary>
		/// Searches the loaded list first. A serial missing from it, such as one outside the
		/// validity window, is read from the database and returned as a clone without being added
		/// to the list.
		/// </summary>
		public async Task<Certificate> funcGetItemByKeyAsync(string pCrtSerial)
		{
			if (clsFunction.IsEmpty(pCrtSerial))
			{
				return null;
			}

			if (_clsBufferList.Count <= 0)
			{
				await funcLoadBufferList();
			}

			var varItemBuffer = _clsBufferList.FirstOrDefault(r => r.CrtSerial.IsEqual(pCrtSerial));
			if (varItemBuffer != null)
			{
				return funcGetClone(varItemBuffer);
			}

			string varSqlKey = "CrtSerial = '" + pCrtSerial?.Replace("'", "''") + "'";
			varItemBuffer = (await this.funcGetByFilterAsync(varSqlKey)).FirstOrDefault();
			if (varItemBuffer != null)
			{
				return funcGetClone(varItemBuffer);
			}

			return varItemBuffer;
		}

		/// <summary>
		/// Returns the union of serial matches and identifier-root matches with no repeated serial.
		/// The root is the first 8 characters of pCrtIdent, so "12345678000199" gives "12345678"
		/// and matches any CrtIdent that contains it. When both arguments are empty, the result is
		/// an empty list.
		/// </summary>
		public async Task<List<Certificate>> funcGetListAsync(string pCrtSerial, string pCrtIdent)
		{
			var varObjList = new List<Certificate>();

			if (_clsBufferList.Count <= 0)
			{
				await funcLoadBufferList();
			}

			if (!clsFunction.IsEmpty(pCrtSerial))
			{
				var varBufferList = _clsBufferList.Where(r => r.CrtSerial.IsEqual(pCrtSerial));
				varObjList.AddRange(varBufferList);
			}

			if (!clsFunction.IsEmpty(pCrtIdent))
			{
				string varCNPJRoot = clsFunction.funcSubString(pCrtIdent, 0, 8);

				var varBufferListId = _clsBufferList.Where(r => clsFunction.Contains(r.CrtIdent, varCNPJRoot));
				foreach (var varclsItem in varBufferListId)
				{
					if (!varObjList.Any(r => r.CrtSerial.IsEqual(varclsItem.CrtSerial)))
					{
						varObjList.Add(varclsItem);
					}
				}
			}

			varObjList = funcGetClone(varObjList);

			return varObjList;
		}

		/// <summary>
		/// A serial match wins over an identifier-root match, and the first matching entry is
		/// taken. Returns null when neither matches.
		/// </summary>
		public async Task<Certificate> funcGetItemByKeyAsync(string pCrtSerial, string pCrtIdent)
		{

			Certificate varObject = null; 

			if (_clsBufferList.Count <= 0)
			{
				await funcLoadBufferList();
			}

			if (!clsFunction.IsEmpty(pCrtSerial))
			{
				varObject = _clsBufferList.FirstOrDefault(r => r.CrtSerial.IsEqual(pCrtSerial));
				if (varObject != null)
				{
					return funcGetClone(varObject);
				}
			}

			if (!clsFunction.IsEmpty(pCrtIdent))
			{
				string varCNPJRoot = clsFunction.funcSubString(pCrtIdent, 0, 8);

				varObject = _clsBufferList.FirstOrDefault(r => clsFunction.Contains(r.CrtIdent, varCNPJRoot));
				if (varObject != null)
				{
					return funcGetClone(varObject);
				}
			}

			return funcGetClone(varObject);
		}

		public async Task<List<Certificate>> funcGetListAsync()
		{
			if (_clsBufferList.Count <= 0)
			{
				await funcLoadBufferList();
			}
			return funcGetClone(_clsBufferList);
		}

		/// <summary>
		/// The window is in whole days from today: pStarDays 0 and pEndDays 30 select end dates
		/// from today 00:00:01 to day 30 23:59:59 at the local offset. Because this reads the
		/// database and not the list, a negative pStarDays also includes expired certificates.
		/// </summary>
		public async Task<List<Certificate>> funcGetListToExpiredAsync(int pStarDays, int pEndDays)
		{
			string varSqlConnd = " CrtDtEndOf >= '" + DateTime.Now.AddDays(pStarDays).ToString("yyyy-MM-ddT00:00:01zzz") + "'" + " AND ";
			varSqlConnd += " CrtDtEndOf <= '" + DateTime.Now.AddDays(pEndDays).ToString("yyyy-MM-ddT23:59:59zzz") + "' ";
			List<Certificate> varObjList = await funcGetByFilterAsync(varSqlConnd);

			clsDataFilial varclsDataFilial = new clsDataFilial();
			var varFinalList = new List<Certificate>();
			foreach (Certificate varCertItem in varObjList)
			{
				// Tries the identifier first and then the serial. A certificate that matches no
				// filial is left out.
				var varFilialView = await varclsDataFilial.funcGetItemByKeyAsync(varCertItem.CrtIdent, true);
				if (varFilialView == null)
				{
					varFilialView = await varclsDataFilial.funcGetItemByCertAsync(varCertItem.CrtSerial, true);
				}
				
				if (varFilialView != null)
				{
					varFinalList.Add(varCertItem);
				}
			}
			return varFinalList;
		}

		public async Task<List<Certificate>> funcGetListByTypeAsync(string pCertType)
		{
			if (_clsBufferList.Count <= 0)
			{
				await funcLoadBufferList();
			}

			var varBuffList = _clsBufferList.Where(r => r.CrtType.IsEqual(pCertType)).ToList();

			varBuffList = funcGetClone(varBuffList);

			return varBuffList;
		}

		public async Task<Certificate> funcInsertAsync(Certificate pObject)
		{
			// The stored row carries empty content, and the caller's object is changed as well.
			pObject.CrtContent = string.Empty;
			await funcInsertByObjectAsync(pObject);
			await funcAddSyncAsync(pObject, enSyncType.INSERT);
			await funcSetBufferAsync(pObject, false);
			return pObject;
		}

		public async Task<Certificate> funcUpdateAsync(Certificate pObject)
		{
			pObject.CrtContent = string.Empty;
			if (_clsBufferList.Count <= 0)
			{
				await funcLoadBufferList();
			}
			// The comparison base is the buffered entry with the same serial, or a blank
			// Certificate when the serial is not buffered.
			Certificate varCertBuffer = _clsBufferList.FirstOrDefault(r => r.CrtSerial.IsEqual(pObject.CrtSerial));
			if (varCertBuffer == null)
			{
				varCertBuffer = new Certificate();
			}

			// When nothing differs, the database write, the sync call and the buffer update are
			// all skipped.
			if (funcIsEqual(typeof(Certificate), pObject, varCertBuffer))
			{
				return pObject;
			}

			await funcUpdateByObjectAsync(pObject, varCertBuffer, true);

			await funcAddSyncAsync(pObject, enSyncType.UPDATE);

			await funcSetBufferAsync(pObject, false);

			return pObject;
		}

		public async Task<int> funcDeleteAsync(Certificate pObject)
		{
			// The list entry is removed after the delete and sync calls, whatever count the delete
			// returns.
			int varResult = await funcDeleteByObjectAsync(pObject);
			await funcAddSyncAsync(pObject, enSyncType.DELETE);
			await funcSetBufferAsync(pObject, true);
			return varResult;
		}


		// buffer memory keeps a CLONE
		private async Task<bool> funcSetBufferAsync(Certificate pclsObject, bool pDelete)
		{
			// Loading happens before the semaphore is taken, because funcLoadBufferList takes it
			// itself and the single permit would otherwise block this call.
			if (_clsBufferList.Count <= 0)
			{
				await funcLoadBufferList();
			}

			if (pclsObject == null)
			{
				return true;
			}
			pclsObject = funcGetClone(pclsObject);

			try
			{
				await _semaphore.WaitAsync();
				// Works on a copy and assigns it at the end, so readers still iterating the old
				// list never see it change.
				List<Certificate> buffList = _clsBufferList.ToList();
				if (pDelete)
				{
					buffList.RemoveAll(r => r.CrtSerial.IsEqual(pclsObject.CrtSerial));
				}
				else
				{
					var varItemBuffer = buffList.FirstOrDefault(r => r.CrtSerial.IsEqual(pclsObject.CrtSerial));
					if (varItemBuffer != null)
					{
						// create a memory buffer control
						int index = buffList.IndexOf(varItemBuffer);
						// A replacement keeps the entry's position: it is removed at its index and
						// inserted back there, or appended when it was the last entry.
						buffList.RemoveAt(index);
						try 
						{
							if (index == buffList.Count)
							{
								buffList.Add(pclsObject);
							}
							else
							{
								buffList.Insert(index, pclsObject);
							}
						}
						catch
						{
							// sometime buff changed inside another threac
							buffList.Add(pclsObject);
							// The exception is rethrown only when clsFunction.IsAdmin is set;
							// otherwise appending the entry is the only handling.
							if (clsFunction.IsAdmin)
							{
								throw;
							}
						}
					}
					else
					{
						buffList.Add(pclsObject);
					}
				}
				_clsBufferList = buffList.ToList();
			}
			finally
			{
				_semaphore.Release();
			}
			return true;
		}

		// certconetn control
		public async Task<bool> funcFixSyncCertifcateCertContentAsync()
		{
			// For each buffered certificate of type "A1", copies the CertContent password into
			// CrtMastKey when the two differ under IsEqual with its flag set, and saves the
			// certificate through funcUpdateAsync. Returns false when there are no such
			// certificates.
			clsDataCertContent varclsDataCertCont = new clsDataCertContent();
			List<Certificate> varObjList = await funcGetListByTypeAsync("A1");
			if (varObjList.Count == 0)
			{
				return false;
			}

			foreach (Certificate varclsCert in varObjList)
			{
				CertContent varBuffCertCont = await varclsDataCertCont.funcGetItemByKeyAsync(varclsCert.CrtSerial);
				if (varBuffCertCont != null && (!clsFunction.IsEmpty(varBuffCertCont.Password)))
				{
					if (!varclsCert.CrtMastKey.IsEqual(varBuffCertCont.Password, true))
					{
						varclsCert.CrtMastKey = varBuffCertCont.Password;
						await funcUpdateAsync(varclsCert);
					}
				}
			}
			return true;
		}
	}
}
