/*
 * Reads and writes products scoped to one configuration profile: filtered queries and writes use
 * the configuration's ID as Profile, and the configuration is loaded on first use when the
 * constructor got null. A static single-entry buffer holds a clone of the last product read or
 * written, so repeating a lookup by ProdId or ProdExtId for the same profile returns a clone
 * without a query. List writes and deletes empty the buffer.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
	public class clsDataProduct : clsAbsDataAccess<Product>
	{
		/// <summary>
		/// Shared across instances and profiles; the Profile check on a hit keeps one profile from
		/// reading another profile's cached product.
		/// </summary>
		static Product _clsBuffer = new Product();
		private readonly clsDataConfig _clsDataConfig = new clsDataConfig();
		private Configuration _clsConfig;

		public clsDataProduct(Configuration pclsConfig)
		{
			_clsConfig = pclsConfig;
		}

		public async Task<Product> funcGetItemByKeyAsync(String pProdId)
		{
			if (_clsConfig == null)
			{
				_clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");
			}

			// Read into a local once, so a concurrent reassignment cannot mix two products between
			// the check and the returned clone.
			var varBuffer = _clsBuffer;
			if (clsFunction.IsEqual(_clsConfig.ID, varBuffer.Profile) &&
				clsFunction.IsEqual(pProdId, varBuffer.ProdId))
			{
				// A clone is returned so changes by the caller do not alter the buffer.
				return varBuffer.GetClone();
			}

			// Cleared before the query so a lookup that finds nothing leaves no stale entry.
			_clsBuffer = new Product();

			var varFilter = "Profile = '" + _clsConfig.ID + "' AND ProdId = '" + clsSqlUtil.funcEscape(pProdId) + "'";

			Product varObj = (from r in await funcGetByFilterAsync(varFilter)
							  select r).FirstOrDefault();

			if (varObj != null)
			{
				_clsBuffer = varObj.GetClone();
			}

			return varObj;
		}

		public async Task<Product> funcGetItemByExtIdAsync(String pProdExtId)
		{
			if (_clsConfig == null)
			{
				_clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("");
			}

			var varBuffer = _clsBuffer;
			if (clsFunction.IsEqual(_clsConfig.ID, varBuffer.Profile) &&
				clsFunction.IsEqual(pProdExtId, varBuffer.ProdExtId))
			{
				return varBuffer.GetClone();
			}

			_clsBuffer = new Product();

			var varFilter = "Profile = '" + _clsConfig.ID + "' AND ProdExtId = '" + clsSqlUtil.funcEscape(pProdExtId) + "'";

			Product varObj = (from r in await funcGetByFilterAsync(varFilter)
							  select r).FirstOrDefault();

			if (varObj != null)
			{
				_clsBuffer = varObj.GetClone();
			}

			return varObj;
		}

		public async Task<Boolean> funcExistAsync(String pProdId)
		{
			// Can be answered from the buffer without a query.
			var varItem = await funcGetItemByKeyAsync(pProdId);
			if (varItem != null)
			{
				return true;
			}

			return false;
		}

		
		public async Task<Boolean> funcExistByExtIdAsync(String pProdIdExt)
		{
			var varItem = await funcGetItemByExtIdAsync(pProdIdExt);
			if (varItem != null)
			{
				return true;
			}

			return false;
		}

		public async Task<List<Product>> funcGetListBySoftProdTypeAsync(String pSoftId, String pProdType)
		{
			if (_clsConfig == null)
			{
				_clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("");
			}

			var varFilter = "Profile = '" + _clsConfig.ID + "' AND SoftId = '" + clsSqlUtil.funcEscape(pSoftId) + "' AND ProdType = '" + clsSqlUtil.funcEscape(pProdType) + "'";

			return await funcGetByFilterAsync(varFilter);
		}

		public async Task<List<Product>> funcGetListBySoftwareAsync(String pSoftId)
		{
			if (_clsConfig == null)
			{
				_clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("");
			}

			var varFilter = "Profile = '" + _clsConfig.ID + "' AND SoftId = '" + clsSqlUtil.funcEscape(pSoftId) + "'";

			return await funcGetByFilterAsync(varFilter);
		}

		// Total of Objects
		public async Task<int> funcInsertAsync(Product pObject)
		{
			if (_clsConfig == null)
			{
				_clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("");
			}

			// Overwrites any Profile the caller set.
			pObject.Profile = _clsConfig.ID;

			var varRes = await funcInsertByObjectAsync(pObject);
			_clsBuffer = pObject.GetClone();

			return varRes;
		}

		// Total of Objects Inserted
		public async Task<int> funcInsertByListAsync(List<Product> pObjList)
		{
			if (_clsConfig == null)
			{
				_clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("");
			}

			foreach (var varObj in pObjList)
			{
				varObj.Profile = _clsConfig.ID;
			}

			var varRes = await funcInsertByObjectListAsync(pObjList);
			// After a list write the buffer is emptied instead of being set to any one item.
			_clsBuffer = new Product();

			return varRes;
		}

		public async Task<int> funcUpdateAsync(Product pObject)
		{
			if (_clsConfig == null)
			{
				_clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("");
			}

			pObject.Profile = _clsConfig.ID;

			var varRes = await funcUpdateByObjectAsync(pObject);
			_clsBuffer = pObject.GetClone();

			return varRes;
		}

		// Total of records updated
		public async Task<int> funcUpdateByListAsync(List<Product> pObjList)
		{
			if (_clsConfig == null)
			{
				_clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("");
			}

			foreach (var varObj in pObjList)
			{
				varObj.Profile = _clsConfig.ID;
			}

			var varRes = await funcUpdateByObjectListAsync(pObjList);
			_clsBuffer = new Product();

			return varRes;
		}

		public async Task<int> funcDeleteAsync(Product pObject)
		{
			var varRes = await funcDeleteByObjectAsync(pObject);
			_clsBuffer = new Product();

			return varRes;
		}

		public async Task<int> funcDeleteByListAsync(List<Product> pObjList)
		{
			var varRes = await funcDeleteByObjectListAsync(pObjList);
			_clsBuffer = new Product();

			return varRes;
		}

		public async Task<long> funcGetTotalAsync()
		{
			if (_clsConfig == null)
			{
				_clsConfig = await new clsDataConfig().funcGetItemByKeyAsync("");
			}

			var varFilter = "Profile = '" + _clsConfig.ID + "'";

			return await funcGetAbsTotalAsync(varFilter);
		}

		public async Task<List<Product>> funcGetFullListAsync()
		{
			// No Profile filter: returns products of every profile.
			return await funcGetByFilterAsync("");
		}
	}
}
