/*
 * Reads, writes, counts and deletes sub-process rows through the generic base. Lists can be drawn
 * by filial and sub-process-step lists, by process, or by an inclusive range on subDateTime.
 * Counts can be taken by driver, truck, filial or date range. Insert takes a new SubProcID from
 * the instance's _clsDataObjNum and stamps the current local time. funcReleaseAsync deletes the
 * rows for a list of sub-processes. Filter values go through funcSqlValue, which doubles single
 * quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
  public class clsDataSubProc : clsAbsDataAccess<SubProc>
  {
    /// <summary>
    /// A single ID generator per instance, reused by every insert made through it.
    /// </summary>
    private clsDataObjNum _clsDataObjNum = new clsDataObjNum();

    public async Task<List<SubProc>> funcGetListByFilialSubProcListAsync(List<FilialView> pFiliaList, List<SubProcStep> pSubProcStepList)
    {
      // An empty filial list returns an empty list before any filter is built.
      if (pFiliaList.Count <= 0)
        return new List<SubProc>();

      // The CNPJ of each filial and the SubProcID of each step are de-duplicated before they go
      // into the IN lists.
      var varFilialIdList = pFiliaList.Select(r => r.CNPJ).Distinct().ToList();
      var varSubprocIdList = pSubProcStepList.Select(r => r.SubProcID).Distinct().ToList();

      string varFilter = string.Empty;
      if (pFiliaList.Count > 0)
        varFilter = funcGetSqlIn("Filial", varFilialIdList) + " AND ";

      // With steps present, the filter is the Filial IN part, then "AND ", then the SubProcID IN
      // part. With an empty step list it ends in "AND ", and funcClearEnd is then called on it
      // with that same text.
      if (pSubProcStepList.Count > 0)
        varFilter += funcGetSqlIn("SubProcID", varSubprocIdList) + " ";

      if (clsFunction.IsEmpty(varFilter))
        return new List<SubProc>();

      varFilter = clsFunction.funcClearEnd(varFilter, "AND ");

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<List<SubProc>> funcGetListBySubProcListAsync(List<SubProcStep> pSubProcStepList)
    {
      // An empty list returns an empty result rather than querying with an IN over nothing.
      if (pSubProcStepList.Count <= 0)
        return new List<SubProc>();

      var varSubprocIdList = pSubProcStepList.Select(r => r.SubProcID).Distinct().ToList();
    
      string varFilter = funcGetSqlIn("SubProcID", varSubprocIdList) + " ";

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<List<SubProc>> funcGetListByProcAsync(string pProcId)
    {
      if (string.IsNullOrEmpty(pProcId))
        return null;

      string varFilter = "procID = '" + funcSqlValue(pProcId) + "'";

      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<SubProc> funcGetItemByKeyAsync(string pSubProcId)
    {
      if (string.IsNullOrEmpty(pSubProcId))
        return null;

      string varFilter = "subProcID = '" + funcSqlValue(pSubProcId) + "'";

      return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
    }

    public async Task<long> funcGetTotalByDriverKeyAsync(string pDriverKey)
    {
      // Counts rows whose stepDriver equals the key, through funcGetAbsTotalAsync. The truck and
      // filial counts below follow the same pattern on stepTruck and Filial.
      string varFilter = "stepDriver = '" + funcSqlValue(pDriverKey) + "'";

      return await funcGetAbsTotalAsync(varFilter);
    }

    public async Task<long> funcGetTotalByTruckKeyAsync(string pTruckKey)
    {
      string varFilter = "stepTruck = '" + funcSqlValue(pTruckKey) + "'";

      return await funcGetAbsTotalAsync(varFilter);
    }

    public async Task<long> funcGetTotalByFilialKeyAsync(string pFilialKey)
    {
      string varFilter = "Filial = '" + funcSqlValue(pFilialKey) + "'";

      return await funcGetAbsTotalAsync(varFilter);
    }

    public async Task<SubProc> funcInsertAsync(SubProc pSubProc)
    {
      if (pSubProc == null)
        return null;

      var varKeyObj = pSubProc;
      // varKeyObj is the caller's object, so the caller's SubProcID is replaced. If the result is
      // empty, null is returned with no insert.
      varKeyObj.SubProcID = await _clsDataObjNum.funcGetNextIdAsync(typeof(SubProc));

      if (clsFunction.IsEmpty(pSubProc.SubProcID))
        return null;     

      // Uses local time in a 19-character, zero-padded form with a literal T between date and
      // time. Because the year comes first, text order follows time order.
      pSubProc.subDateTime = (DateTime.Now).ToString("yyyy-MM-ddTHH:mm:ss");

      await funcInsertByObjectAsync(pSubProc);
      return pSubProc;
    }

    public async Task<SubProc> funcUpdateAsync(SubProc pSubProc, SubProc pBuffer = null)
    {
      // If funcIsEqual finds the object equal to pBuffer, no update is sent and the object is
      // returned as it came.
      if (funcIsEqual(pSubProc, pBuffer))
        return pSubProc;

      // The timestamp is filled only when it is missing, so a value set at insert is kept on later
      // updates.
      if (clsFunction.IsEmpty(pSubProc.subDateTime))
        pSubProc.subDateTime = (DateTime.Now).ToString("yyyy-MM-ddTHH:mm:ss");

      await funcUpdateByObjectAsync(pSubProc);
      return pSubProc;
    }

    public async Task<int> funcUpdateSubprocFinishedAsync(string pSubprocId)
    {
      // A direct UPDATE sets the subprocfinished flag to 'X' for one sub-process, and the base's
      // result is returned.
      string varQuery = " UPDATE subproc SET subprocfinished = 'X' ";
      varQuery += " WHERE ( subprocid = '" + funcSqlValue(pSubprocId) + "' ) ";
      return await funcUpdateBySqlAsync(varQuery);
    }

    public async Task<int> funcDeleteAsync(SubProc pSubProc) {
      return await funcDeleteByObjectAsync(pSubProc);
    }
    
    public async Task<long> funcReleaseAsync(List<SubProc> pSubProcList)
    {
      if (pSubProcList.Count <= 0)
        return 0;

      // Deletes every subproc row whose ID is in the de-duplicated list. An empty list returns 0
      // without a query.
      var varSubProcIdList = pSubProcList.Select(r => r.SubProcID).Distinct().ToList();
      var varSqlIn = funcGetSqlIn("subprocid", varSubProcIdList);

      return await funcDeleteByFilterAsync(varSqlIn);
    }

    public async Task<long> funcGetTotalAsync(string pDateStart, string pDateEndOf)
    {
      // Both bounds are inclusive and are compared as quoted literals against subDateTime.
      string varFilter = "subDateTime >= '" + funcSqlValue(pDateStart) + "' AND subDateTime <= '" + funcSqlValue(pDateEndOf) + "' ";

      return await funcGetAbsTotalAsync(varFilter);
    }

    public async Task<List<SubProc>> funcGetListAsync(string pDateStart, string pDateEndOf, long pPageSize)
    {
      string varFilter = "subDateTime >= '" + funcSqlValue(pDateStart) + "' AND subDateTime <= '" + funcSqlValue(pDateEndOf) + "' ";

      // Uses the same range as funcGetTotalAsync with no ordering, and passes pPageSize on to the
      // base query.
      return await funcGetByFilterAsync(varFilter, "", pPageSize);
    }

    private static string funcSqlValue(string pValue)
    {
      if (pValue == null)
        return null;

      return pValue.Replace("'", "''");
    }
  }
}
