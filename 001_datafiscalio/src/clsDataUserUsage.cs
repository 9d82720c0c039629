/*
 * Reads and writes user-usage rows keyed by Profile, uuDateDay and uuPointer. The last row read,
 * inserted or updated is kept in a single static buffer shared by all instances. A lookup with the
 * same three keys is answered from that buffer without a query, and an update equal to it is
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using util.fiscal.io;
using System.Linq;

namespace data.fiscal.io
{
  public class clsDataUserUsage : clsAbsDataAccess<UserUsage>
  {
    private clsDataConfig _clsDataConfig = new clsDataConfig();

    private Configuration _clsConfig;
    /// <summary>
    /// Holds one row. A successful read, insert or update replaces it, and the profile-date delete
    /// resets it to a new UserUsage.
    /// </summary>
    private static UserUsage _clsBuffer = new UserUsage();

    public async Task<UserUsage> funcGetItemByKeyAsync(string pProfile, string pDate, string pPointer)
    {
      var varBuffer = _clsBuffer;
      if (clsFunction.IsEqual(varBuffer.Profile, pProfile) && clsFunction.IsEqual(varBuffer.uuDateDay, pDate) && clsFunction.IsEqual(varBuffer.uuPointer, pPointer))
        return varBuffer.GetClone();

      string varFilter = " Profile = '" + funcSqlValue(pProfile) + "'";
      varFilter += " AND uuDateDay = '" + funcSqlValue(pDate) + "'";
      varFilter += " AND uuPointer = '" + funcSqlValue(pPointer) + "'";
      UserUsage varResult = (await funcGetByFilterAsync(varFilter)).FirstOrDefault();
      // Only rows that are found are buffered. A miss leaves the previous entry in place.
      if (varResult != null)
        _clsBuffer = varResult.GetClone();
      return varResult;
    }

    public async Task<List<UserUsage>> funcGetListbyProfileAsync(string pProfile)
    {
      string varFilter = " Profile = '" + funcSqlValue(pProfile) + "'";
      return await funcGetByFilterAsync(varFilter);
    }

    public async Task<UserUsage> funcInsertAsync(UserUsage pObject)
    {
      if (pObject == null)
        return null;

      // Each insert gets a fresh upper-case GUID string as uuPointer, replacing any value the
      // caller set.
      pObject.uuPointer = Guid.NewGuid().ToString().ToUpper();
      // The buffer is replaced only when the base reports more than zero inserted rows.
      if ((await funcInsertByObjectAsync(pObject) > 0))
        _clsBuffer = pObject.GetClone();

      return pObject;
    }

    public async Task<UserUsage> funcUpdateAsync(UserUsage pObject)
    {
      if (pObject == null)
        return null;

      // An object equal to the buffer sends no query. Otherwise the buffer is also passed to the
      // base update as its second argument.
      if (funcIsEqual(_clsBuffer, pObject))
        return pObject;

      if ((await funcUpdateByObjectAsync(pObject, _clsBuffer) > 0))
        _clsBuffer = pObject.GetClone();

      return pObject;
    }

    public async Task<int> funcDeleteByProfileDateAsync(string pProfile, string pDate)
    {
      // Deletes every row for the profile with uuDateDay up to and including the given date,
      // compared as quoted text. The buffer is cleared first so that a deleted row cannot be
      // served from it.
      string varFilter =" Profile = '" + funcSqlValue(pProfile) + "' AND uuDateDay <= '" + funcSqlValue(pDate) + "'";
      _clsBuffer = new UserUsage();
      return await funcDeleteByFilterAsync(varFilter);
    }

    private static string funcSqlValue(string pValue)
    {
      if (pValue == null)
        return null;

      return pValue.Replace("'", "''");
    }
  }
}
