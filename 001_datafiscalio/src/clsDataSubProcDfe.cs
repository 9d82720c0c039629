/*
 * Reads, writes, counts and deletes rows that tie documents identified by Chave to sub-processes
 * and sub-process steps, using the generic base. Lookups go by one or more Chave values, a
 * sub-process step ID, or a sub-process ID. The count and release methods build the same IN filter
 * over distinct SubProcIDs, one counting the rows and the other deleting them. Insert first takes
 * a new SubProcDfeId from clsDataObjNum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
  public class clsDataSubProcDfe : clsAbsDataAccess<SubProcDfe>
  {
    /// <summary>
    /// Returns the first row matching any key in the list. For an empty list it returns null,
    /// whereas the list overload below returns an empty list. Keys go into the IN filter without
    /// de-duplication.
    /// </summary>
    public async Task<SubProcDfe> funcGetItemByChaveAsync(List<string> pChaveList)
    {
      if (pChaveList.Count <= 0)
        return null;

      var varFilter = funcGetSqlIn("Chave", pChaveList);

      return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
    }

    public async Task<List<SubProcDfe>> funcGetListByChaveAsync(string pChave)
    {
      // A null key becomes Chave = '' through string concatenation.
      var varFilter = "Chave = '" + funcSqlValue(pChave) + "'";

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<List<SubProcDfe>> funcGetListByChaveAsync(List<string> pChaveList)
    {
      if (pChaveList.Count <= 0)
        return new List<SubProcDfe>();

      var varFilter = funcGetSqlIn("Chave", pChaveList);

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<List<SubProcDfe>> funcGetListBySubProcListAsync(List<SubProcStep> pSubProcStepList)
    {
      if (pSubProcStepList.Count <= 0)
        return new List<SubProcDfe>();

      // Several step rows under the same sub-process collapse to one ID through Distinct.
      var varSubprocIdList = pSubProcStepList.Select(r => r.SubProcID).Distinct().ToList();
      var varFilter = funcGetSqlIn("SubProcId", varSubprocIdList);

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<List<SubProcDfe>> funcGetListBySubProcStepAsync(string pSubProcStepId)
    {
      var varFilter = "SubProcStepId = '" + funcSqlValue(pSubProcStepId) + "'";

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<List<SubProcDfe>> funcGetListBySubProcIdAsync(string pSubProcId)
    {
      var varFilter = "SubProcId = '" + funcSqlValue(pSubProcId) + "'";

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<SubProcDfe> funcInsertAsync(SubProcDfe pSubProcDfe)
    {
      if (pSubProcDfe == null)
        return null;

      var varKeyObj = pSubProcDfe;
      // The caller's object is modified in place. If no ID comes back, null is returned and
      // nothing is inserted.
      varKeyObj.SubProcDfeId = await new clsDataObjNum().funcGetNextIdAsync(typeof(SubProcDfe));

      if (clsFunction.IsEmpty(pSubProcDfe.SubProcDfeId))
        return null;

      await funcInsertByObjectAsync(pSubProcDfe);

      return pSubProcDfe;
    }

    public async Task<SubProcDfe> funcUpdateAsync(SubProcDfe pSubProcDfe)
    {
      await funcUpdateByObjectAsync(pSubProcDfe);

      return pSubProcDfe;
    }

    public async Task<int> funcDeleteAsync(SubProcDfe pSubProcDfe)
    {
      return await funcDeleteByObjectAsync(pSubProcDfe);
    }

    public async Task<long> funcGetTotalAsync(List<SubProc> pSubProcList)
    {
      // An empty list returns 0 without a query.
      if (pSubProcList.Count <= 0)
        return 0;

      var varSubProcList = pSubProcList.Select(r => r.SubProcID).Distinct().ToList();
      var varSqlIn = funcGetSqlIn("subprocid", varSubProcList);

      return await funcGetAbsTotalAsync(varSqlIn);
    }

    public async Task<long> funcReleaseAsync(List<SubProc> pSubProcList)
    {
      if (pSubProcList.Count <= 0)
        return 0;

      var varSubProcList = pSubProcList.Select(r => r.SubProcID).Distinct().ToList();
      var varSqlIn = funcGetSqlIn("subprocid", varSubProcList);

      // Uses exactly the same filter as funcGetTotalAsync above, but deletes the matching rows
      // instead of counting them.
      return await funcDeleteByFilterAsync(varSqlIn);
    }

    private static string funcSqlValue(string pValue)
    {
      if (pValue == null)
        return null;

      return pValue.Replace("'", "''");
    }
  }
}
