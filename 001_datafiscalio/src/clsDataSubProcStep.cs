/*
 * Reads, writes, counts and deletes sub-process step rows through the generic base. Steps can be
 * listed by step ID, by sub-process, or by a whole-day range. The count and release methods take a
 * list of sub-processes and act on all of their steps through one IN filter. Insert assigns a new
 * SubProcStepID from clsDataObjNum to the passed object before writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
  public class clsDataSubProcStep : clsAbsDataAccess<SubProcStep>
  {
    public async Task<List<SubProcStep>> funcGetListBySubProcStepKeyAsync(string pStepID)
    {
      // Filters on stepID, so it returns every sub-process step row tied to that step.
      string varFilter = "stepID = '" + funcSqlValue(pStepID) + "'";

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<List<SubProcStep>> funcGetListByDateAsync(string pDateStart, string pDateEndOf)
    {
      // Turns date-only bounds into whole-day bounds: start day X becomes "X 00:00:00" and end day
      // Y becomes "Y 23:59:59". A step is returned only if it starts on or after the first bound
      // and ends on or before the second.
      string varDateStart = pDateStart + " 00:00:00";
      string varDateEndOf = pDateEndOf + " 23:59:59";

      string varFilter = "stepStartDtTime >= '" + funcSqlValue(varDateStart) + "' AND ";
      varFilter += "stepEndDtTime <= '" + funcSqlValue(varDateEndOf) + "'";

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<List<SubProcStep>> funcGetListByProcAsync(string pSubProcID)
    {
      // Filters on SubProcID, so it returns all steps of one sub-process.
      string varFilter = "SubProcID = '" + funcSqlValue(pSubProcID) + "'";
      
      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<SubProcStep> funcInsertAsync(SubProcStep pSubProcStep)
    {
      if (pSubProcStep == null)
        return null;

      var varKeyObj = pSubProcStep;
      // varKeyObj is the same object, so the caller's ID is replaced. An empty result returns null
      // without inserting.
      varKeyObj.SubProcStepID = await new clsDataObjNum().funcGetNextIdAsync(typeof(SubProcStep));

      if (string.IsNullOrEmpty(pSubProcStep.SubProcStepID))
        return null;

      await funcInsertByObjectAsync(pSubProcStep);
      return pSubProcStep;
    }

    public async Task<SubProcStep> funcUpdateAsync(SubProcStep pSubProcStep)
    {
      await funcUpdateByObjectAsync(pSubProcStep);
      return pSubProcStep;
    }

    public async Task<int> funcDeleteAsync(SubProcStep pSubProcStep)
    {
      return await funcDeleteByObjectAsync(pSubProcStep);
    }

    public async Task<long> funcGetTotalAsync(List<SubProc> pSubProcList)
    {
      if (pSubProcList.Count <= 0)
        return 0;

      // Sub-process IDs are de-duplicated. An empty list has already returned 0 without a query.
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

      // Deletes every step row for the listed sub-processes, using the same filter as
      // funcGetTotalAsync.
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
