/*
 * Reads and writes referral email rows keyed by Email, passing objects straight to the base
 * data-access methods without checks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace data.fiscal.io
{
	public class clsDataReferralEmail : clsAbsDataAccess<ReferralEmail>
	{
		public async Task<ReferralEmail> funcGetItemByKeyAsync(String pEmail)
		{
			var varFilter = "Email = '" + clsSqlUtil.funcEscape(pEmail) + "'";

			// Returns the first row with this exact Email, or null when none match.
			return (from r in await funcGetByFilterAsync(varFilter)
					select r).FirstOrDefault();
		}

		public async Task<List<ReferralEmail>> funcGetListAsync()
		{
			return await funcGetByFilterAsync("");
		}

		public async Task<int> funcInsertAsync(ReferralEmail pObject)
		{
			var varRes = await funcInsertByObjectAsync(pObject);

			return varRes;
		}

		public async Task<int> funcUpdateAsync(ReferralEmail pObject)
		{
			var varRes = await funcUpdateByObjectAsync(pObject);

			return varRes;
		}

		public async Task<int> funcDeleteAsync(ReferralEmail pObject)
		{
			var varRes = await funcDeleteByObjectAsync(pObject);

			return varRes;
		}

		public async Task<long> funcGetTotalAsync()
		{
			// An empty filter counts every row.
			return await funcGetAbsTotalAsync("");
		}
	}
}
