/*
 * Queries and writes process-step rows through the generic base, with filters built as SQL text
 * from values whose quotes have been doubled. Steps can be found by process ID, step ID, process
 * and name, or by a list of sub-process steps. Before writing, insert takes a new stepID from
 * clsDataObjNum for the ProcStep type. Single-row lookups take the first row of a filtered list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using util.fiscal.io;

namespace data.fiscal.io
{
  public class clsDataProcStep : clsAbsDataAccess<ProcStep>
  {
    public async Task<List<ProcStep>> funcGetListByStepListAsync(List<SubProcStep> pSubProcStepList)
    {
      // Collects the stepID of each sub-process step into an IN filter. Duplicates are kept as
      // they come, unlike the Distinct calls in the sibling classes, and a null list throws here.
      var varStepIdList = pSubProcStepList.Select(r => r.stepID).ToList();
      var varSqlIN = funcGetSqlIn("stepID", varStepIdList);

      return await funcGetByFilterAsync(varSqlIN);
    }

    public async Task<List<ProcStep>> funcGetListAsync()
    {
      return await funcGetByFilterAsync("", "stepname ASC");
    }

    public async Task<List<ProcStep>> funcGetListByProcIDAsync(string pProcId)
    {
      string varFilter = "procId = '" + funcSqlValue(pProcId) + "'";
      // Returns every step under the process, ordered by stepname, whereas
      // funcGetItemByProcIdAsync below keeps only the first.
      return await funcGetByFilterAsync(varFilter, "stepname ASC");
    }

    public async Task<ProcStep> funcGetItemByProcIdAsync(string pProcId)
    {
      if (string.IsNullOrEmpty(pProcId))
        return null;

      string varFilter = "ProcID = '" + funcSqlValue(pProcId) + "'";

      // When a process has several steps, this returns only whichever row the base query yields
      // first.
      return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
    }

    public async Task<ProcStep> funcGetItemByProcIdAndName(string pProcId, string pName)
    {
      if (string.IsNullOrEmpty(pProcId))
        return null;

      string varFilter = "ProcID = '" + funcSqlValue(pProcId) + "' AND stepName = '" + funcSqlValue(pName) + "'";

      return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
    }

    public async Task<ProcStep> funcGetItemByStepIdAsync(string pStepId)
    {
      if (string.IsNullOrEmpty(pStepId))
        return null;

      string varFilter = "stepID = '" + funcSqlValue(pStepId) + "'";

      return (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
    }

    public async Task<ProcStep> funcGetItemByKeyAsync(string pProcId, string pStepId)
    {
      // Both key parts are required. The match is returned as GetClone() of the row rather than
      // the row itself.
      if (string.IsNullOrEmpty(pProcId) || string.IsNullOrEmpty(pStepId))
        return null;

      string varFilter = "procId = '" + funcSqlValue(pProcId) + "' AND ";
      varFilter += "stepId = '" + funcSqlValue(pStepId) + "'";
      ProcStep varResult = (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
      if (varResult == null)
        return null;

      return varResult.GetClone();
    }

    public async Task<ProcStep> funcInsertAsync(ProcStep pProcStep)
    {
      if (pProcStep == null)
        return null;

      var varKeyObj = pProcStep;
      // varKeyObj is the same reference as pProcStep, so any stepID the caller set is replaced by
      // the generated one.
      varKeyObj.stepID = await new clsDataObjNum().funcGetNextIdAsync(typeof(ProcStep));

      // If the generator produced no ID, nothing is inserted and null is returned.
      if (string.IsNullOrEmpty(pProcStep.stepID))
        return null;

      await funcInsertByObjectAsync(pProcStep);

      return pProcStep;
    }

    public async Task<ProcStep> funcUpdateAsync(ProcStep pProcStep)
    {
      await funcUpdateByObjectAsync(pProcStep);

      return pProcStep;
    }

    public async Task<int> funcDeleteByProcIdAsync(string pProcID)
    {
      if (clsFunction.IsEmpty(pProcID))
        return 0;

      // Only the single step found by funcGetItemByProcIdAsync is passed to the object delete.
      // Returns 0 when the ID is empty or no step matches.
      var varMdlObj = await funcGetItemByProcIdAsync(pProcID);
      if (varMdlObj == null)
        return 0;

      return await funcDeleteByObjectAsync(varMdlObj);
    }

    public async Task<int> funcDeleteAsync(ProcStep pProcStep)
    {
      return await funcDeleteByObjectAsync(pProcStep);
    }

    public async Task<int> funcDeleteAsync(string pProcId)
    {
      var varFilter = "ProcId = '" + funcSqlValue(pProcId) + "'";
      // Deletes by filter every step whose ProcId matches, naming the table "ProcStep" explicitly.
      return await funcDeleteByFilterAsync("ProcStep", varFilter);
    }

    private static string funcSqlValue(string pValue)
    {
      if (pValue == null)
        return null;

      return pValue.Replace("'", "''");
    }
  }
}
