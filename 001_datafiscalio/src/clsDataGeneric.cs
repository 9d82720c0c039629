/*
 * Works with any entity type by passing plain objects to the base helpers. Insert and update take
 * a column-to-value map, remove tenant-id entries from it, and overwrite its key columns from the
 * object's key properties. They then run SQL built by clsObjectBuffer. An insert falls back to an
 * update when it fails with a duplicate-key error or affects no rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
	using static clsFunction;

	public class clsDataGeneric : clsAbsDataAccess<object>
	{
		public async Task<int> funcSetSyncedAsync(object pclsObject)
		{
			return await this.funcAbsSetSyncedAsync(pclsObject);
		}

		public async Task<object> funcGetItemAsync(object pclsObject)
		{
			return await this.funcGetItemByObjectAsync(pclsObject);
		}

		public async Task<int> funcDeleteAsync(object pclsObject)
		{
			// A null object returns 0 without calling the base delete.
			if (pclsObject == null)
			{
				return 0;
			}
			return await this.funcDeleteByObjectAsync(pclsObject);
		}

		public async Task<int> funcInsertAsync<T>(T pclsObject, Dictionary<string, object> pContent)
		{
			pContent = funcSetKey(pclsObject, pContent);
			string varSql = clsObjectBuffer.funcGetInsertSql(pclsObject, pContent);

			bool varKeyDuplic = false;
			int varResult = 0;
			// try insert again but with update, because batch item can be partially reuploaded
			try
			{
				varResult = await this.funcExecuteAsync(varSql, pContent);
			}
			catch (Exception ex)
			{
				// funcIsDuplicKey decides from the message text alone. Any other exception
				// propagates unchanged.
				varKeyDuplic = clsFunction.funcIsDuplicKey(ex.Message);
				if (varKeyDuplic == false)
				{
					throw;
				}
			}

			// Rows that already exist, or an insert reporting 0 rows, are written again as an
			// update with the same map.
			if (varKeyDuplic == true || varResult <= 0)
			{
				varResult = await this.funcUpdateAsync(pclsObject, pContent);
			}

			return varResult;
		}

		public async Task<int> funcUpdateAsync<T>(T pclsObject, Dictionary<string, object> pContent)
		{
			pContent = funcSetKey(pclsObject, pContent);
			string varSql = clsObjectBuffer.funcGetUpdateSql(pclsObject, pContent);

			return await this.funcExecuteAsync(varSql, pContent);
		}

		/// <summary>
		/// Changes the caller's dictionary and returns that same instance. Both the "TenId" and
		/// "tenid" spellings are removed. Each key value passes through funcGetValue with "" as the
		/// fallback, and then added or overwritten.
		/// </summary>
		private Dictionary<string, object> funcSetKey(object pclsObject, Dictionary<string, object> pContent)
		{
			var fObjBuffer = clsObjectBuffer.funcGet(pclsObject.GetType());
			pContent.Remove("TenId");
			pContent.Remove("tenid");

			foreach (var varobjField in fObjBuffer.Fields.Where(r => r.IsKey == true))
			{
				object varPrpValue = varobjField.Property.GetValue(pclsObject);
				varPrpValue = clsFunction.funcGetValue(varPrpValue, "");
				if (pContent.ContainsKey(varobjField.Name))
				{
					pContent[varobjField.Name] = varPrpValue;
				}
				else
				{
					pContent.Add(varobjField.Name, varPrpValue);
				}
			}
			return pContent;
		}
	}
}
