/*
 * Reads and writes partner-filial rows keyed by Partner and Filial, building equality filters with
 * single quotes escaped. Lookups without a Partner return null, and inserts or updates without one
 * return 0, with no query; delete passes the object straight through.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace data.fiscal.io
{
	public class clsDataPartnerFilial : clsAbsDataAccess<PartnerFilial>
	{
		// Get by Key Only
		public async Task<PartnerFilial> funcGetItemByKeyAsync(String pPartner, String pFilial)
		{
			if (String.IsNullOrEmpty(pPartner))
			{
				return null;
			}

			var varFilter = "Partner = '" + clsSqlUtil.funcEscape(pPartner) + "'";
			// A null pFilial escapes to null, which concatenates as empty text, so the filter
			// becomes Filial = ''.
			varFilter = varFilter + " and Filial = '" + clsSqlUtil.funcEscape(pFilial) + "'";

			return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
		}

		public async Task<System.Collections.Generic.List<PartnerFilial>> funcGetListByPartnerAsync(String pPartner)
		{
			if (String.IsNullOrEmpty(pPartner))
			{
				return null;
			}

			var varFilter = "Partner = '" + clsSqlUtil.funcEscape(pPartner) + "'";

			return await funcGetByFilterAsync(varFilter);
		}
		
		public async Task<System.Collections.Generic.List<PartnerFilial>> funcGetListByFilial(String pFilial)
		{
			var varFilter = "Filial = '" + clsSqlUtil.funcEscape(pFilial) + "'";

			return await funcGetByFilterAsync(varFilter);
		}

		public async Task<int> funcInsertAsync(PartnerFilial pObject)
		{
			// A null object or an empty Partner returns 0 and nothing is written.
			if (pObject == null)
			{
				return 0;
			}

			if (String.IsNullOrEmpty(pObject.Partner))
			{
				return 0;
			}

			var varRes = await funcInsertByObjectAsync(pObject);

			return varRes;
		}

		public async Task<int> funcUpdateAsync(PartnerFilial pObject)
		{
			if (pObject == null)
			{
				return 0;
			}

			if (String.IsNullOrEmpty(pObject.Partner))
			{
				return 0;
			}

			var  varRes = await funcUpdateByObjectAsync(pObject);

			return varRes;
		}

		public async Task<int> funcDeleteAsync(PartnerFilial pObject)
		{
			var varRes = await funcDeleteByObjectAsync(pObject);

			return varRes;
		}
	}
}
