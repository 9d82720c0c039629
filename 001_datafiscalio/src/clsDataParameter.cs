/*
 * Stores named settings as code/value rows behind a process-wide dictionary of code to value.
 * Unless the global flag is set, a code gets the key from funcGetUserKeyCode appended, so each
 * machine and user has its own rows. funcBufferDataAsync preloads every row for the current key,
 * reads fill the dictionary on a miss, and writes update the dictionary before the database.
 * Values longer than 249 characters go to the docbinary table under a generated "Binary-Guid-"
 * name, the parameter row holds only that name, and funcGetAsync resolves it back to the content.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
	public class clsDataParameter : clsAbsDataAccess<Parameter>
	{
		/// <summary>
		/// Shared by every instance; keys are full codes with the user key already appended, so one
		/// name can be buffered once as global and once per user.
		/// </summary>
		static ConcurrentDictionary<String, String> _BufferList = new ConcurrentDictionary<String, String>();
		static Object varObjLock = new Object();

		/// <summary>
		/// Lets only one funcBufferDataAsync run at a time, so two callers cannot both load and
		/// swap in a dictionary.
		/// </summary>
		static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
		static Boolean _BufferLoaded = false;
		/// <summary>
		/// Static, so a name set through any instance changes the keys every instance computes
		/// afterwards.
		/// </summary>
		static String _ExtUserName = null;

		public void funcSetUserName(String pUserName)
		{
			_ExtUserName = pUserName;
		}

		public async Task<Boolean> funcBufferDataAsync()
		{
			try
			{
				await _semaphore.WaitAsync();

				// Loads once per process until funcResetBuffer clears the flag; later calls return
				// at once.
				if (_BufferLoaded)
				{
					return true;
				}

				// With fingerprint FP and user user1 the pattern is "%FP-user1", which matches
				// codes such as "Theme-FP-user1".
				var varDefKey = "%" + clsFingerPrint.Get() + "-" + Environment.UserName;
				if (!clsFunction.IsEmpty(_ExtUserName))
				{
					varDefKey += "%" + _ExtUserName;
				}

				var varParamList =  await funcGetByFilterAsync("Code like '" + clsSqlUtil.funcEscape(varDefKey) + "'", "", 0, 0);

				// A new dictionary is filled and then swapped in whole, so readers never see a
				// half-loaded one; TryAdd keeps the first row when two rows share a code.
				ConcurrentDictionary<String, String> varNewbufferList = new ConcurrentDictionary<string, string>();

				foreach (var varParameter in varParamList)
				{
					varNewbufferList.TryAdd(varParameter.Code, varParameter.Value);
				}

				_BufferList = varNewbufferList;
				_BufferLoaded = true;

			}
			finally
			{
				_semaphore.Release();
			}

			return true;
		}

		Boolean funcUpdateBuffer(Parameter pclsParam)
		{
			_BufferList.AddOrUpdate(pclsParam.Code, pclsParam.Value, (key, oldValue) => pclsParam.Value);

			return true;
		}

		async Task<Boolean> funcUpdateZalnolixObjectAsync(Parameter pclsParam, Boolean pLogUserFields = false)
		{
			// Upsert: updates first and inserts only when no row was affected; returns true
			// whatever the database reports.
			var varResult = await funcUpdateByObjectAsync(pclsParam, null, pLogUserFields);

			if (varResult <= 0)
			{
				await funcInsertByObjectAsync(pclsParam, pLogUserFields);
			}

			return true;
		}

		public Boolean funcResetBuffer()
		{
			// The next funcBufferDataAsync reloads from the database; this runs outside the
			// semaphore.
			_BufferLoaded = false;

			_BufferList.Clear();

			return true;
		}

		String funcGetUniqueCode(String pCode, Boolean pGlobal, Boolean pProfile)
		{
			// Example with fingerprint FP and user user1: "Theme" stays "Theme" when global,
			// otherwise becomes "Theme-FP-user1", or "Theme-ext" after funcSetUserName("ext").
			if (pGlobal)
			{
				return pCode;
			}

			return pCode + "-" + funcGetUserKeyCode(pGlobal, pProfile);
		}

		String funcGetUserKeyCode(Boolean pGlobal, Boolean pProfile)
		{
			if (pGlobal)
			{
				return String.Empty;
			}

			var varKey = clsFingerPrint.Get() + "";

			// Every call in this class passes true for pProfile, so a fingerprint-only key is
			// never produced here.
			if (pProfile)
			{
				varKey += "-" + Environment.UserName;

				if (!clsFunction.IsEmpty(_ExtUserName))
				{
					// The external name replaces the whole key, fingerprint included, instead of
					// being appended.
					varKey = _ExtUserName;
				}
			}

			return varKey;
		}

		public async Task<int> funcAddCounterAsync(String pCode, Boolean pGlobal = false)
		{
			return await funcAddCounterAsync(pCode, 1, pGlobal);
		}

		public async Task<int> funcAddCounterAsync(String pCode, int pValue, Boolean pGlobal = false)
		{
			var varParamValue = 0;
			pCode = clsFunction.funcGetValue(pCode, "");

			// pBuffer false reads the stored value rather than the buffer; the read and the later
			// write are separate steps.
			varParamValue = clsFunction.funcConvStrToInt(await funcGetAsync(pCode, false, pGlobal));

			try
			{
				varParamValue += pValue;
			}
			catch
			{
				varParamValue = 1;
			}

			await funcSetAsync(pCode, varParamValue.ToString(), pGlobal);

			return varParamValue;
		}

		public async Task<Boolean> funcSetAsync(List<Parameter> pParamList, Boolean pGlobal = false)
		{
			foreach (var varParam in pParamList)
			{
				// Adjust code and value
				varParam.Code  = funcGetUniqueCode(varParam.Code, pGlobal, true);
				// Values are stored as given, whatever their length; this overload does not move
				// long values to binary storage.
				varParam.Value = clsFunction.funcGetValue(varParam.Value, "");

				// Update Buffer
				funcUpdateBuffer(varParam);
			}

			// If fewer rows were updated than sent, each row is written again on its own and
			// inserted only when it is not stored yet.
			if ((await funcUpdateByObjectListAsync(pParamList)) < pParamList.Count)
			{
				foreach (var varParam in pParamList)
				{
					await funcUpdateZalnolixObjectAsync(varParam);
				}
			}

			return true;
		}

		public async Task<Boolean> funcSetAsync(String pCode, String pValue, Boolean pGlobal = false, Boolean pLogUserFields = false)
		{
			var varParValue = clsFunction.funcGetValue(pValue, "");

			// pOnlyBuffer true reads only the dictionary, resolving a buffered "Binary-Guid-"
			// reference to its content, and never queries the parameter table.
			var varBuffValue = await funcGetAsync(pCode, true, pGlobal, true);

			// ContainsKey is needed because a missing key also reads as an empty string; without
			// it, writing "" to a never-stored code would be skipped.
			if (clsFunction.IsEqual(varBuffValue, varParValue) && _BufferList.ContainsKey(funcGetUniqueCode(clsFunction.funcGetValue(pCode, ""), pGlobal, true)))
			{
				return true;
			}

			// Up to 249 characters go straight into the parameter row; 250 or more take the binary
			// path.
			if (varParValue.Length <= 249)
			{
				return await funcSetParamStrAsync(pCode, varParValue, pGlobal, pLogUserFields);
			}

			// Binary Data
			var varBinGuid = await funcGetStrAsync(pCode, false, pGlobal);
			if (clsFunction.IsEmpty(varBinGuid))
			{
				varBinGuid = $"Binary-Guid-{Guid.NewGuid()}";
			}
			else if (!varBinGuid.StartsWith("Binary-Guid"))
			{
				varBinGuid = $"Binary-Guid-{Guid.NewGuid()}";
			}

			// If the binary write fails, the parameter row is left unchanged and false is
			// returned.
			if (!(await funcSetParamBinAsync(varBinGuid, varParValue, pGlobal)))
			{
				return false;
			}

			return await funcSetParamStrAsync(pCode, varBinGuid, pGlobal, pLogUserFields);
		}

		public async Task<int> funcSetByStartAsync(String pCodeStart, String pValue, Boolean pGlobal = false)
		{
			var varCommand = "UPDATE " + nameof(Parameter).ToLower() + " SET value = '" + clsSqlUtil.funcEscape(pValue) + "' ";
			// Matches codes that start with pCodeStart and end with the current user key;
			// funcEscape only doubles quotes, so % or _ inside pCodeStart still act as wildcards.
			varCommand += "WHERE code like '" + clsSqlUtil.funcEscape(pCodeStart + "%" + funcGetUserKeyCode(pGlobal, true)) + "'";

			var varRes = await funcUpdateBySqlAsync(varCommand);

			// The buffer pass picks keys with clsFunction.Contains on pCodeStart alone and does
			// not check the user-key suffix that the SQL used.
			foreach (var varList in _BufferList)
			{
				var varKey = varList.Key;
				if (clsFunction.Contains(varKey, pCodeStart))
				{
					var varParam = new Parameter(varKey, pValue);
					funcUpdateBuffer(varParam);
				}
			}

			return varRes;
		}

		public async Task<int> funcClearFiltersAsync(Boolean pGlobal = false)
		{
			// Always written under the per-user key, whatever pGlobal is.
			await funcSetAsync("DataFilterNodeFocus", "");

			// Clear parameters 
			var varCommand = "UPDATE " + nameof(Parameter).ToLower() + " SET value = '' ";
			varCommand += " WHERE ( code like 'FilterBy%" + clsSqlUtil.funcEscape(funcGetUserKeyCode(pGlobal, true)) + "' OR ";
			varCommand += " code like 'GroupBy%" + clsSqlUtil.funcEscape(funcGetUserKeyCode(pGlobal, true)) + "' OR ";
			varCommand += " code like 'MON-FUNC%" + clsSqlUtil.funcEscape(funcGetUserKeyCode(pGlobal, true)) + "' )"; // Monitor Function Filters

			var varRes = await funcUpdateBySqlAsync(varCommand);

			// When no row changed, the buffer is left as it is.
			if (varRes == 0)
			{
				return varRes;
			}

			foreach (var varList in _BufferList)
			{
				var varKey = varList.Key;
				if (clsFunction.Contains(varKey, "FilterBy", "GroupBy", "MON-FUNC", false))
				{
					var varParam = new Parameter(varKey, String.Empty);
					funcUpdateBuffer(varParam);
				}
			}

			return varRes;
		}
		
		async Task<Boolean> funcSetParamStrAsync(String pCode, String pValue, Boolean pGlobal = false, Boolean pLogUserFields = false)
		{
			try
			{
				pCode = clsFunction.funcGetValue(pCode, "");
				pValue = clsFunction.funcGetValue(pValue, "");

				var varParam = new Parameter(funcGetUniqueCode(pCode, pGlobal, true), pValue);
				// Buffer first, then database; exceptions are swallowed unless clsFunction.IsAdmin
				// is set, so the buffer can hold a value the database never received while true is
				// still returned.
				funcUpdateBuffer(varParam);
				await funcUpdateZalnolixObjectAsync(varParam, pLogUserFields);
			}
			catch
			{
				if (clsFunction.IsAdmin)
				{
					throw;
				}
			}

			return true;
		}

		async Task<Boolean> funcSetParamBinAsync(String pCode, String pValue, Boolean pGlobal = false)
		{
			try
			{
				pCode = clsFunction.funcGetValue(pCode, "");
				pValue = clsFunction.funcGetValue(pValue, "");

				var varCode = funcGetUniqueCode(pCode, pGlobal, true);

				using (var varMemoryStream = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(pValue)))
				{
					// The document name is pCode itself, the "Binary-Guid-" name without a user
					// key, and the content is written as UTF-8 bytes.
					await funcPutBinaryAsync(
						"docbinary", "DocName", pCode,
						"Content", varMemoryStream);
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		public async Task<String> funcGetInitAsync(String pCode, Boolean pBuffer = true, Boolean pGlobal = false)
		{
			String varParameter = String.Empty;

			try
			{
				varParameter = await funcGetAsync(pCode, pBuffer, pGlobal, false);
			}
			catch
			{
				// Any exception is returned as the string "DONE" instead of being thrown.
				varParameter = "DONE";
			}

			return varParameter;
		}

		public async Task<String> funcGetAsync(String pCode, Boolean pBuffer = true, Boolean pGlobal = false, Boolean pOnlyBuffer = false)
		{
			pCode = clsFunction.funcGetValue(pCode, "");
			var varUniqueKey = funcGetUniqueCode(pCode, pGlobal, true);

			var varParameter = await funcGetStrAsync(pCode, pBuffer, pGlobal, pOnlyBuffer);

			varParameter = clsFunction.funcGetValue(varParameter, "");

			if (varParameter.StartsWith("Binary-Guid-"))
			{
				using (var varStream = await funcGetBinaryAsync("docbinary", "DocName", varParameter, "Content"))
				{
					// A missing or empty document leaves the reference name as the result, so
					// callers get the "Binary-Guid-" text.
					if (varStream == null)
					{
						return varParameter;
					}

					if (varStream.Length == 0)
					{
						return varParameter;
					}
					
					// Reads from the start whatever position the stream comes back at;
					// StreamReader's default UTF-8 matches the encoding used by
					// funcSetParamBinAsync.
					varStream.Position = 0;
					using (var varReader = new System.IO.StreamReader(varStream))
					{
						varParameter = await varReader.ReadToEndAsync();
					}
				}
			}

			varParameter = clsFunction.funcGetValue(varParameter, "");

			return varParameter;
		}

		async Task<String> funcGetStrAsync(String pCode, Boolean pBuffer = true, Boolean pGlobal = false, Boolean pOnlyBuffer = false)
		{
			Parameter varObj = null;

			var varRes = String.Empty;

			pCode = clsFunction.funcGetValue(pCode, "");
			var varUniqueKey = funcGetUniqueCode(pCode, pGlobal, true);

			#region Buffer
			// Pega do buffer da classe
			if (pBuffer)
			{
				_BufferList.TryGetValue(varUniqueKey, out string bufferValue);

				// A buffered empty string counts as a hit, so codes already found missing are not
				// queried again.
				if (bufferValue != null)
				{
					varObj = new Parameter(varUniqueKey, bufferValue);
				}			
			}

			if (varObj != null)
			{
				return varObj.Value;
			}
			#endregion

			// Se não Doesn't load data.
			if (pOnlyBuffer)
			{
				return String.Empty;
			}

			var varUniqueCode = funcGetUniqueCode(pCode, pGlobal, true);

			var varFilter = " Code = '" + clsSqlUtil.funcEscape(varUniqueCode) + "'";

			var varObjList = await funcGetByFilterAsync(varFilter);

			if (varObjList.Count == 0)
			{
				// For compatibility
				varFilter = " Code LIKE '" + clsSqlUtil.funcEscape(pCode) + "%'";
				// For rows saved under another form of the code: among codes starting with pCode,
				// the unique code is preferred and then, for per-user reads, the bare code.
				// Example: with no "Theme-FP-user1" row but a "Theme" row, the value of "Theme" is
				// returned.
				var varList = await funcGetByFilterAsync(varFilter);

				var varTargetObj = varList.FirstOrDefault(r => clsFunction.IsEqual(r.Code, varUniqueCode, true));

				if (varTargetObj == null && pGlobal == false)
				{
					varTargetObj = varList.FirstOrDefault(r => clsFunction.IsEqual(r.Code, pCode, true));
				}

				if (varTargetObj != null)
				{
					varObjList.Add(varTargetObj);
				}
			}

			varObj = varObjList.FirstOrDefault();

			if (varObj == null)
			{
				// Nothing found: an empty value is buffered under the unique key, so later
				// buffered reads return "" without a query.
				varObj = new Parameter(varUniqueKey, String.Empty);
			}

			// The entry goes under the row's own Code, which after the fallback can be the bare
			// code and not the unique key.
			funcUpdateBuffer(varObj);

			return clsFunction.funcGetValue(varObj.Value, "");
		}
	}
}
