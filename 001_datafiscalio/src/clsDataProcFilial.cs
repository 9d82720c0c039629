/*
 * Reads and writes rows that pair a process ID with a filial value, using the generic base and
 * building each SQL filter as text. Every string placed in a filter first goes through
 * funcSqlValue, which doubles single quotes so the value stays inside its quoted literal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using util.fiscal.io;

namespace data.fiscal.io
{
  public class clsDataProcFilial : clsAbsDataAccess<ProcFilial>
  {
    /// <summary>
    /// Looks up one row by the pair procId and pfilial. An empty process ID returns null without a
    /// query, but a null or empty filial is still sent, and concatenating null produces pfilial =
    /// ''.
    /// </summary>
    public async Task<ProcFilial> funcGetItemByKeyAndFilialAsync(string pProcId, string pFilial)
    {
      if (string.IsNullOrEmpty(pProcId))
        return null;

      string varFilter = "procId = '" + funcSqlValue(pProcId) + "' AND " + "pfilial = '" + funcSqlValue(pFilial) + "'";
      ProcFilial varResult = (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
      if (varResult == null)
        return null;

      return varResult;
    }

    public async Task<List<ProcFilial>> funcGetListByProcAsync(string pProcId)
    {
      if (string.IsNullOrEmpty(pProcId))
        return null;

      string varFilter = "procId = '" + funcSqlValue(pProcId) + "'";
      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<List<ProcFilial>> funcGetListByFilialAsync(string pFilial)
    {
      if (string.IsNullOrEmpty(pFilial))
        return null;

      string varFilter = "pFilial = '" + funcSqlValue(pFilial) + "'";
      return await funcGetByFilterAsync(varFilter);
    }

    /// <summary>
    /// Passes no filter, so every row is returned, ordered by procid ascending.
    /// </summary>
    public async Task<List<ProcFilial>> funcGetListAsync()
    {
      return await funcGetByFilterAsync("", "procid ASC");
    }

    public async Task<ProcFilial> funcInsertAsync(ProcFilial pProcFilial)
    {
      if (pProcFilial == null)
        return null;

      // Both key parts must be set. No ID is generated here, so the caller supplies the whole key,
      // and the same object is returned after the insert.
      if (string.IsNullOrEmpty(pProcFilial.ProcID) || string.IsNullOrEmpty(pProcFilial.pFilial))
        return null;

      await funcInsertByObjectAsync(pProcFilial);

      return pProcFilial;
    }

    public async Task<ProcFilial> funcUpdateAsync(ProcFilial pProcFilial)
    {
      await funcUpdateByObjectAsync(pProcFilial);

      return pProcFilial;
    }

    public async Task<int> funcDeleteByIdAsync(string pProcID)
    {
      var varFilter = "ProcId = '" + funcSqlValue(pProcID) + "'";
      return await funcDeleteByFilterAsync(varFilter);
    }

    public async Task<int> funcDeleteAsync(ProcFilial pProcFilial)
    {
      return await funcDeleteByObjectAsync(pProcFilial);
    }

    public async Task<int> funcDeleteAsync(string pProcId)
    {
      var varFilter = "ProcId = '" + funcSqlValue(pProcId) + "'";      
      // Deletes every row whose ProcId matches. It uses the base overload that also takes the
      // table name "ProcFilial", unlike funcDeleteByIdAsync above.
      return await funcDeleteByFilterAsync("ProcFilial", varFilter);
    }

    private static string funcSqlValue(string pValue)
    {
      if (pValue == null)
        return null;

      // For example, a'b becomes a''b. A null input returns null, and string concatenation then
      // turns it into an empty quoted value ''.
      return pValue.Replace("'", "''");
    }
  }
}
