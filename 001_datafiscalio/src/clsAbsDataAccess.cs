/*
 * Serves as a generic base for data-access classes over an entity type T. It builds SQL text for
 * reads, counts, inserts, updates, deletes and binary columns, and runs it through a database
 * object taken from a shared static factory on each call. Every database method follows the same
 * sequence: get the database object, open it (throwing on an error result), pass the SQL through
 * funcSqlReplace, time it when SQL tracing is on, execute, then wrap any failure with the SQL text
 * attached. Object writes also call funcAddChangeAsync, which writes change rows for classes that
 * clsObjectBuffer marks as log classes. Helpers build IN, OR and LIKE clauses, split lists into
 * blocks and copy properties between types by name.
 */
using Dapper;
using Newtonsoft.Json;
using NLog;
using ObjectsComparer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using util.fiscal.io;


namespace data.fiscal.io
{
  /// <summary>
  /// Generic base whose T is the entity type. T's type name, lower-cased, is the table name in
  /// counts and sync updates, and T's field metadata from clsObjectBuffer drives the generated SQL
  /// and the change logging.
  /// </summary>
  public abstract class clsAbsDataAccess<T>
  {

    /// <summary>
    /// Static in a generic class, so each closed type T has its own flag and runs the Dapper type
    /// mapping on its first construction.
    /// </summary>
    private static Boolean _DapperDone = false;

    /// <summary>
    /// Comparer instance used by funcIsEqual to decide whether an object differs from its buffered
    /// copy.
    /// </summary>
    private Comparer _clsComparer = new Comparer();

    /// <summary>
    /// Shared by all instances for a given T. Each database method asks it for a new database
    /// object and disposes that object at the end of its using block.
    /// </summary>
    private static clsZalnolixFactory _clsZalnolixFactory = new clsZalnolixFactory();
    /// <summary>
    /// Receives the timing lines written by funcSqlTracer.
    /// </summary>
    private static clsTraceService _clsTraceService = new clsTraceService();

    public clsAbsDataAccess()
    {
      // Once the flag is set, later instances skip the type-map registration.
      if (_DapperDone)
        return;
      // Makes Dapper send string parameters as DbType.AnsiString (non-Unicode) instead of its
      // default Unicode string mapping.
      SqlMapper.AddTypeMap(typeof(String), DbType.AnsiString);
      SqlMapper.AddTypeMap(typeof(String), DbType.AnsiString);
      _DapperDone = true;
    }

    /// <summary>
    /// Normalises an action list string. Semicolons become '#' separators, and three known
    /// run-together values are expanded into '#'-terminated lists, e.g. 'INSERTEDITDELETEVIEW'
    /// becomes 'INSERT#EDIT#DELETE#VIEW#'. An input such as 'VIEW;INSERT;' gives 'VIEW#INSERT#'.
    /// Empty input is returned unchanged.
    /// </summary>
    protected string funcFixAuthActListItem(string pActList)
    {
      if (clsFunction.IsEmpty(pActList))
        return pActList;
      var varActList = clsFunction.funcGetValue(pActList).Replace(";", "#");
      if (clsFunction.IsEqual(varActList, "VIEWINSERTDELETEAUDIT"))
        varActList = "VIEW#INSERT#DELETE#AUDIT#";
      if (clsFunction.IsEqual(varActList, "REWORKDELETEVIEW"))
        varActList = "REWORK#DELETE#VIEW#";
      if (clsFunction.IsEqual(varActList, "INSERTEDITDELETEVIEW"))
        varActList = "INSERT#EDIT#DELETE#VIEW#";
      return varActList;
    }

    /// <summary>
    /// Builds "field IN ('a', 'b')" from the distinct, non-empty entries, doubling embedded single
    /// quotes so each value stays one literal. For example, field cd with entries x, O'Neil, x and
    /// an empty entry gives cd IN ('x', 'O''Neil'). A null or empty list, an empty field, or
    /// all-empty entries return an empty string, so callers must check the result before appending
    /// it to a WHERE.
    /// </summary>
    protected string funcGetSqlIn(string pField, List<string> pList)
    {
      var varSqlIn = string.Empty;

      if (pList == null || pList.Count() <= 0 || clsFunction.IsEmpty(pField))
        return varSqlIn;
      // Distinct runs before the empty filter, so duplicates are matched by exact string value.
      pList = pList.Distinct().ToList();
      var varValueList = pList.Where(s => !clsFunction.IsEmpty(s)).Select(i => "'" + i.Replace("'", "''") + "'");
      var varValue = string.Join(", ", varValueList);
      if (clsFunction.IsEmpty(varValue))
        return varSqlIn;
      varSqlIn = pField + " IN (" + varValue + ")";
      return varSqlIn;
    }

    /// <summary>
    /// Splits the list into consecutive chunks of at most pQueryLimit items, keeping their order.
    /// The block count is a ceiling division: 25 items with a limit of 10 give (25 + 9) / 10 = 3
    /// blocks of 10, 10 and 5. An empty list gives no blocks. pQueryLimit must be positive, because
    /// zero throws DivideByZeroException in the division.
    /// </summary>
    protected List<List<string>> funcGetListByBlock(List<string> pStrList, int pQueryLimit)
    {
      var varclsParam = new clsDataParameter();
      int varBlocoCount = (pStrList.Count() + pQueryLimit - 1) / pQueryLimit;
      var varListReturn = new List<List<string>>();
      for (int i = 0; i < varBlocoCount; i++)
      {
        var varXs = pStrList.Skip(i * pQueryLimit).Take(pQueryLimit);
        varListReturn.Add(varXs.ToList());
      }
      return varListReturn;
    }

    /// <summary>
    /// Produces "(field = 'a' OR field = 'b')" from the distinct, non-empty entries, with quotes
    /// doubled. A null or empty list, an empty field, or all-empty entries return an empty string.
    /// The parentheses let the result be ANDed with other conditions without changing precedence.
    /// </summary>
    protected string funcGetSqlOr(string pField, List<string> pList)
    {
      string varSqlOr = string.Empty;

      if (pList == null)
        return varSqlOr;
      if (pList.Count() <= 0)
        return varSqlOr;

      if (clsFunction.IsEmpty(pField))
        return varSqlOr;

      pList = pList.Distinct().ToList();

      // Each term carries its own trailing " OR ", so the joined text always ends in one that must
      // be removed below.
      var varValueList = pList.Where(s => !clsFunction.IsEmpty(s)).Select(i => "'" + i.Replace("'", "''") + "' OR ");

      String varValue = string.Empty;
      varValueList.ToList().ForEach(ii =>
          {
            varValue += pField + " = " + ii;
          });

      // Trim drops the space left after the last " OR ", so the text ends exactly in "OR" when it
      // reaches funcClearEnd with "OR".
      varValue = clsFunction.funcGetValue(varValue).Trim();

      if (clsFunction.IsEmpty(varValue))
        return varSqlOr;

      varSqlOr = clsFunction.funcClearEnd(varValue, "OR");
      varSqlOr = "(" + varSqlOr + ")";
      return varSqlOr;
    }

    /// <summary>
    /// Same construction as funcGetSqlOr, but each term is "field LIKE 'value'". No wildcards are
    /// added, so callers put any '%' into the entries themselves: an entry ab% gives (field LIKE
    /// 'ab%').
    /// </summary>
    protected string funcGetSqlLike(string pField, List<string> pList)
    {
      string varSqlLike = string.Empty;

      if (pList == null)
        return varSqlLike;
      if (pList.Count() <= 0)
        return varSqlLike;

      if (clsFunction.IsEmpty(pField))
        return varSqlLike;

      pList = pList.Distinct().ToList();

      var varValueList = pList.Where(s => !clsFunction.IsEmpty(s)).Select(i => "'" + i.Replace("'", "''") + "' OR ");

      String varValue = string.Empty;
      varValueList.ToList().ForEach(ii =>
      {
        varValue += pField + " LIKE " + ii;
      });

      varValue = clsFunction.funcGetValue(varValue).Trim();

      if (clsFunction.IsEmpty(varValue))
        return varSqlLike;

      varSqlLike = clsFunction.funcClearEnd(varValue, "OR");
      varSqlLike = "(" + varSqlLike + ")";
      return varSqlLike;
    }

    /// <summary>
    /// Marks the stored row that matches the object by running "UPDATE &lt;lower-cased type
    /// name&gt; SET synced = 'X' WHERE &lt;filter&gt;", with the filter from
    /// clsObjectBuffer.funcGetSelectSql. It returns the count from funcUpdateBySqlAsync and writes
    /// no change row.
    /// </summary>
    protected async Task<int> funcAbsSetSyncedAsync(Object pclsObject)
    {
      var varTy = pclsObject.GetType();
      var varFilter = clsObjectBuffer.funcGetSelectSql(pclsObject);
      var varSql = "UPDATE " + varTy.Name.ToLower();
      varSql += " SET synced = 'X' WHERE " + varFilter;
      return await funcUpdateBySqlAsync(varSql);
    }

    /// <summary>
    /// Reloads the stored row for an object using the filter from clsObjectBuffer.funcGetSelectSql
    /// and the object's runtime type. Returns the first result, or default(T) when nothing matches.
    /// funcAddChangeAsync uses it to get the old values before an update.
    /// </summary>
    protected async Task<T> funcGetItemByObjectAsync(Object pclsObject)
    {

      var varTy = pclsObject.GetType();
      var varFilter = clsObjectBuffer.funcGetSelectSql(pclsObject);
      return (await funcGetByFilterAsync(varFilter, "", 0, 0, varTy)).FirstOrDefault();
    }

    /// <summary>
    /// Returns a copy of the object, made with funcCopy into a new T, in which every null property
    /// listed in T's field buffer is set to String.Empty. The input object is left as it is. Any
    /// property that can hold null here must accept a string, or the reflection SetValue call
    /// throws.
    /// </summary>
    public T funcSetNullAsEmpty(T pclsObject)
    {
      var varCopy = this.funcCopy<T, T>(pclsObject);
      var varObjBuffer = clsObjectBuffer.funcGet(typeof(T));
      foreach (var varField in varObjBuffer.Fields)
      {
        var varValue = varField.Property.GetValue(varCopy);
        if (varValue == null)
          varField.Property.SetValue(varCopy, String.Empty);
      }
      return varCopy;
    }

    /// <summary>
    /// Compares the buffered (old) object with the current one field by field and returns one clone
    /// of the template change record per differing field. Each clone carries the field name and the
    /// old and new values, cut to 990 characters. When the class declares log fields, only those
    /// are compared; otherwise every non-key field is. User-log fields are skipped unless
    /// pLogUserFields is true.
    /// </summary>
    private List<Models.ObjectChange> funcGetChanges(Models.ObjectChange pclsModel, ObjItemBuffer pclsObjDic, Object pclsObject, Object pclsBuffer, Boolean pLogUserFields)
    {
      var varList = new List<Models.ObjectChange>();
      IEnumerable<ObjFieldBuffer> varObjDicFields;
      if (pclsObjDic. LogFieldCount >0)
        varObjDicFields = pclsObjDic.Fields.Where(r => r.IsLogField);
      else
        varObjDicFields = pclsObjDic.Fields.Where(r => r.IsKey == false);

      foreach (var varField in varObjDicFields)
      {
        if (pLogUserFields == false)
        {
          if (varField.IsLogUser)
            continue;
        }
        // Synced is always skipped, so setting the sync marker never shows up as a field change.
        if (clsFunction.IsEqual(varField.Name, "Synced"))
          continue;
        var varInfo = varField.Property;
        // Both values go through clsFunction.funcGetValue before IsEqual, so the comparison is
        // made on those converted values rather than on the raw property values.
        var varOldValue = clsFunction.funcGetValue(varInfo.GetValue(pclsBuffer));
        var varNewValue = clsFunction.funcGetValue(varInfo.GetValue(pclsObject));
        if (!clsFunction.IsEqual(varOldValue, varNewValue))
        {
          // Cloning keeps the template's object name, key and action values while giving each row
          // its own field name and values.
          var varclsModelFinal = pclsModel.GetClone();
          varclsModelFinal.ucObjField = varField.Name;
          varclsModelFinal.ucOldValue = clsFunction.funcSubString(varOldValue, 990);
          varclsModelFinal.ucNewValue = clsFunction.funcSubString(varNewValue, 990);
          varList.Add(varclsModelFinal);
        }
      }
      return varList;
    }

    /// <summary>
    /// Queues a sync record for an object and returns the inserted record. The record holds the
    /// object's type, the action name from enSyncType and a key built by
    /// clsObjectBuffer.funcGetJsonKeySql, and it is inserted through clsDataObjectSync.
    /// </summary>
    public async Task<ObjectSync> funcAddSyncAsync(Object pclsObject, enSyncType pSyncType)
    {
      var varclsFilialDao = new clsDataObjectSync();
      var varclsObject = pclsObject;
      // Only FilialView is redirected: it is first copied into a Filial, so the record names the
      // Filial type. Every other type is recorded under its own type.
      if (clsFunction.IsEqual(varclsObject.GetType().Name, "FilialView", true))
        varclsObject = varclsFilialDao.funcCopy<FilialView, Filial>(varclsObject);

      var varclsModel = new ObjectSync();
      // The assembly-qualified name identifies the type together with its assembly.
      varclsModel.DsObject = varclsObject.GetType().AssemblyQualifiedName;
      varclsModel.DsAction = pSyncType.ToString();
      varclsModel.DsObjKey = clsObjectBuffer.funcGetJsonKeySql(varclsObject);
      varclsModel.DsUptSql = string.Empty;

      var varclsFinal = await new clsDataObjectSync().funcInsertAsync(varclsModel);
      return varclsFinal;
    }

    /// <summary>
    /// Writes change-log rows for an insert, update or delete of pclsObject. It returns false when
    /// the class is not logged or the buffer rules below stop it, and true once the rows have been
    /// handed to the insert call. Up to three key values are stored in ucObjKey01 to ucObjKey03.
    /// All key values of the object and of the buffer are joined to detect whether the buffer
    /// describes a different row.
    /// </summary>
    public async Task<Boolean> funcAddChangeAsync(enChangeType pChangeType, Object pclsObject, Object pclsBuffer = null, Boolean pLogUserFields = false)
    {
      var varObjDic = clsObjectBuffer.funcGet<T>();
      // Only classes flagged as log classes get change rows.
      if (varObjDic.IsLogClass == false)
        return false;
      // Classes flagged InCaseOfBuffer are logged only when the caller passes the old copy.
      if (varObjDic.InCaseOfBuffer)
        if (pclsBuffer == null)
          return false;
      var varclsModel = new data.fiscal.io.Models.ObjectChange();
      varclsModel.ucObject = pclsObject.GetType().Name;
      var varCount = 0;
      var varObjKeyInsert = string.Empty;
      var varObjKeyRead = string.Empty;
      foreach (var varField in varObjDic.Fields.Where(r => r.IsKey))
      {
        varCount++;
        var varInfo = varField.Property;
        if (pclsBuffer != null)
        {
          var varValue = varInfo.GetValue(pclsBuffer);
          // The buffer's key values are joined as they stand, e.g. keys '01' and '7' give '017'.
          // This is compared with the same join taken from the current object.
          varObjKeyInsert += varValue == null ? null : varValue.ToString();
        }
        var varValueAdd = varInfo.GetValue(pclsObject);
        varObjKeyRead += varValueAdd == null ? null : varValueAdd.ToString();
        // Only the first three key fields are stored, and the loop stops at a fourth. The (String)
        // cast throws InvalidCastException if one of these key values is not a string.
        if (varCount == 1)
          varclsModel.ucObjKey01 = (String)varValueAdd;
        else if (varCount == 2)
          varclsModel.ucObjKey02 = (String)varValueAdd;
        else if (varCount == 3)
          varclsModel.ucObjKey03 = (String)varValueAdd;
        else
          break;
      }

      // A key that differs between buffer and object means the buffer describes another row.
      // InCaseOfBuffer classes are then not logged; for other classes the stored row is read again
      // below.
      var varDeleteByFilialOrigem = false;
      if (pclsBuffer != null)
        if (!clsFunction.IsEqual(varObjKeyRead, varObjKeyInsert))
        {
          varDeleteByFilialOrigem = true;
          if (varObjDic.InCaseOfBuffer)
            return false;
        }

      // For an update, the old values come from the database when no buffer was given or the
      // buffer's key differs. If no stored row exists, the change is recorded as INSERT.
      if (pChangeType.Equals(enChangeType.UPDATE))
      {
        if (pclsBuffer == null)
          pclsBuffer = await this.funcGetItemByObjectAsync(pclsObject);
        else if (varDeleteByFilialOrigem)
          pclsBuffer = await this.funcGetItemByObjectAsync(pclsObject);
        if (pclsBuffer == null)
          pChangeType = enChangeType.INSERT;
      }
      varclsModel.ucObjAction = pChangeType.ToString();
      List<Models.ObjectChange> varList = new List<Models.ObjectChange>();
      // An update logs one row per changed field. An insert or delete logs a single row without
      // field details, but for InsertOnlyInLogUser classes only when pLogUserFields is true. An
      // update with no differing fields produces an empty list, which is still passed on, and the
      // method still returns true.
      if (pChangeType.Equals(enChangeType.UPDATE))
        varList = funcGetChanges(varclsModel, varObjDic, pclsObject, pclsBuffer, pLogUserFields);
      else
      if (varObjDic.InsertOnlyInLogUser == true && pLogUserFields != false)
        varList.Add(varclsModel);
      else if (varObjDic.InsertOnlyInLogUser == false)
        varList.Add(varclsModel);

      // All collected rows are written in one call to clsDataObjectChange.funcInsertAsync.
      var varclsDao = new clsDataObjectChange();
      await varclsDao.funcInsertAsync(varList);

      return true;
    }

    /// <summary>
    /// Compares two objects as type T using this instance's comparer.
    /// </summary>
    public Boolean funcIsEqual(Object pObjec01, Object pObject02)
    {
      return this.funcIsEqual(typeof(T), pObjec01, pObject02);
    }

    /// <summary>
    /// The XOR returns false when exactly one side is null. In every other case the ObjectsComparer
    /// Comparer decides. funcUpdateByObjectAsync relies on this to skip updates whose buffer
    /// already matches.
    /// </summary>
    public Boolean funcIsEqual(Type pObjType, Object pObjec01, Object pObject02)
    {
      if (pObjec01 == null ^ pObject02 == null)
        return false;
      return this._clsComparer.Compare(pObjType, pObjec01, pObject02);
    }

    /// <summary>
    /// Upserts a binary column. After opening, it checks funcExistBinaryAsync for the key, then
    /// calls the insert variant when no row exists and the update variant otherwise, returning that
    /// call's result. The table name is lower-cased first. These calls take no SQL text, so
    /// funcSqlReplace is not used, and errors propagate without the SQL wrapping used elsewhere.
    /// </summary>
    protected async Task<Int32> funcPutBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldBin, MemoryStream pMemoryStream)
    {
      Int32 varResult = 0;
      using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
      {
        var varOpenRet = await varclsDatabase.funcOpenAsync();
        if (varOpenRet.HasError)
          throw new Exception(varOpenRet.funcGetMessageResult());

        pTableName = pTableName.ToLower();
        Stopwatch varWatcher = new Stopwatch();
        // The watcher runs only when tracing is on, and the matching check below means
        // funcSqlTracer is never handed an unstarted watcher.
        if (clsFunction.IsSqlTracer)
          varWatcher.Start();

        String varSqlTrace = String.Empty;
        if (await varclsDatabase.funcExistBinaryAsync(pTableName, pKeyName, pKeyValue) == false)
        {
          varResult = await varclsDatabase.funcInsertBinaryAsync(pTableName, pKeyName, pKeyValue, pFieldBin, pMemoryStream);
          // The trace line records the operation, table and key, not the binary content.
          varSqlTrace = "funcInsertBinaryAsync : " + pTableName + " " + pKeyName + " " + pKeyValue;
        }
        else
        {
          varResult = await varclsDatabase.funcUpdateBinaryAsync(pTableName, pKeyName, pKeyValue, pFieldBin, pMemoryStream);
          varSqlTrace = "funcUpdateBinaryAsync : " + pTableName + " " + pKeyName + " " + pKeyValue;
        }

        if (clsFunction.IsSqlTracer)
          funcSqlTracer(varWatcher, varSqlTrace);
      }
      return varResult;
    }

    /// <summary>
    /// Same upsert as the other overload, but it also passes an extra field name and value to the
    /// insert and update calls alongside the binary column.
    /// </summary>
    protected async Task<int> funcPutBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream)
    {
      Int32 varResult = 0;
      using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
      {
        var varOpenRet = await varclsDatabase.funcOpenAsync();
        if (varOpenRet.HasError)
          throw new Exception(varOpenRet.funcGetMessageResult());

        pTableName = pTableName.ToLower();
        Stopwatch varWatcher = new Stopwatch();
        if (clsFunction.IsSqlTracer)
          varWatcher.Start();

        String varSqlTrace = String.Empty;
        if (await varclsDatabase.funcExistBinaryAsync(pTableName, pKeyName, pKeyValue) == false)
        {
          varResult = await varclsDatabase.funcInsertBinaryAsync(pTableName, pKeyName, pKeyValue, pFieldName, pFieldValue, pFieldBin, pMemoryStream);
          varSqlTrace = "funcInsertBinaryAsync : " + pTableName + " " + pKeyName + " " + pKeyValue;
        }
        else
        {
          varResult = await varclsDatabase.funcUpdateBinaryAsync(pTableName, pKeyName, pKeyValue, pFieldName, pFieldValue, pFieldBin, pMemoryStream);
          varSqlTrace = "funcUpdateBinaryAsync : " + pTableName + " " + pKeyName + " " + pKeyValue;
        }

        if (clsFunction.IsSqlTracer)
          funcSqlTracer(varWatcher, varSqlTrace);
      }
      return varResult;
    }

    /// <summary>
    /// Reads a binary column for one key into a MemoryStream. A NotImplementedException from the
    /// database object becomes a null result, so callers must handle null. Every other exception is
    /// rethrown unchanged.
    /// </summary>
    protected async Task<MemoryStream> funcGetBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldBin)
    {
      try
      {
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());

          pTableName = pTableName.ToLower();
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          MemoryStream varReturn = await varclsDatabase.funcGetBinaryAsync(pTableName, pKeyName, pKeyValue, pFieldBin);
          String varSqlTrace = "funcGetBinaryAsync : " + pTableName + " " + pKeyName + " " + pKeyValue;
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varSqlTrace);
          return varReturn;
        }
      }
      catch (NotImplementedException)
      {
        return null;
      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Main query path. The database object builds paged SQL for T from the filter, order, page
    /// size and start, with pObjType overriding the type it uses. The text is then rewritten by
    /// funcSqlReplace and run through funcQueryAsync. The result is cast to List&lt;T&gt;, so the
    /// query must return a List.
    /// </summary>
    public async Task<List<T>> funcGetByFilterAsync(string pFilter = "", string pOrder = "", long pPageSize = 0, long pStart = 0, Type pObjType = null)
    {

      string varStringSql = string.Empty;
      List<T> varReturn = new List<T>();
      try
      {
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          // The SQL is built before opening, so an open failure is still reported with the SQL
          // text.
          varStringSql = varclsDatabase.funcGetSqlPage<T>(pFilter, pOrder, pPageSize, pStart, pObjType);
          try
          {
            var varOpenRet = await varclsDatabase.funcOpenAsync();
            if (varOpenRet.HasError)
              throw new Exception(varOpenRet.funcGetMessageResult());
            varStringSql = funcSqlReplace(varclsDatabase, varStringSql);
            Stopwatch varWatcher = new Stopwatch();
            if (clsFunction.IsSqlTracer)
              varWatcher.Start();
            varReturn = (List<T>)await varclsDatabase.funcQueryAsync<T>(varStringSql);
            if (clsFunction.IsSqlTracer)
              funcSqlTracer(varWatcher, varStringSql);
          }
          catch (Exception varException)
          {
            // If the message already contains the SQL, the exception is rethrown as is. Otherwise
            // the new exception includes it, and the outer catch then finds the SQL in the message
            // and rethrows without adding it a second time.
            if (clsFunction.Contains(varException.Message, varStringSql))
              throw;
            throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + varStringSql, varException);
          }
        }
      }
      catch (Exception varException)
      {
        if (clsFunction.Contains(varException.Message, varStringSql))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + varStringSql, varException);
      }
      return varReturn;
    }

    /// <summary>
    /// Runs the unfiltered, unpaged query for T on a database object supplied by the caller. This
    /// method neither opens nor disposes that object, so the caller owns its opening and lifetime.
    /// </summary>
    public async Task<List<T>> funcGetByFilterAsync(intDatabase pclsDatabase)
    {
      string varStringSql = string.Empty;
      List<T> varReturn = new List<T>();
      try
      {
        varStringSql = pclsDatabase.funcGetSqlPage<T>("", "");
        varStringSql = funcSqlReplace(pclsDatabase, varStringSql);
        Stopwatch varWatcher = new Stopwatch();
        if (clsFunction.IsSqlTracer)
          varWatcher.Start();
        varReturn = (List<T>)await pclsDatabase.funcQueryAsync<T>(varStringSql);
        if (clsFunction.IsSqlTracer)
          funcSqlTracer(varWatcher, varStringSql);
      }
      catch (Exception varException)
      {
        if (clsFunction.Contains(varException.Message, varStringSql))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + varStringSql, varException);
      }
      return varReturn;
    }

    /// <summary>
    /// Runs a scalar "Select &lt;pParam&gt; from &lt;t&gt;" with optional WHERE, GROUP BY and
    /// HAVING clauses, where t is T's type name lower-cased. With pHasSubQuery true, the query is
    /// wrapped as "Select count(*) as total from ( ... ) as sub", which counts result rows instead
    /// of returning the first scalar. For example, pParam cd with pGroupBy cd and the subquery flag
    /// set gives the number of distinct cd groups.
    /// </summary>
    protected async Task<Int64> funcGetAbsTotalAsync(string pParam, string pWhere, string pGroupBy, string pHaving, Boolean pHasSubQuery)
    {

      string varStringSql = string.Empty;
      try
      {
        varStringSql = "Select " + pParam + " from " + typeof(T).Name.ToLower();
        if (!string.IsNullOrEmpty(pWhere))
          varStringSql = varStringSql + " Where " + pWhere;
        if (!string.IsNullOrEmpty(pGroupBy))
          varStringSql = varStringSql + " Group By " + pGroupBy;
        if (!string.IsNullOrEmpty(pHaving))
          varStringSql = varStringSql + " Having " + pHaving;

        if (pHasSubQuery)
          varStringSql = "Select count(*) as total from ( " + varStringSql + " ) as sub";

        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          varStringSql = funcSqlReplace(varclsDatabase, varStringSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          object varResult = await varclsDatabase.funcEscalarAsync(varStringSql);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varStringSql);
          // A null or DBNull scalar, such as an aggregate over no rows, becomes 0. Other values go
          // through Convert.ToInt64.
          if (varResult == null)
            return 0;
          if (DBNull.Value.Equals(varResult))
            return 0;
          return Convert.ToInt64(varResult);
        }
      }
      catch (Exception varException)
      {
        if (clsFunction.Contains(varException.Message, varStringSql))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + varStringSql, varException);
      }
    }

    /// <summary>
    /// Counts rows of T's table with an optional filter. With pGroupBy, it counts groups instead:
    /// "Select count(*) as total from ( Select count(*) as total from t Where f Group By g ) as
    /// sub" returns how many groups exist, not how many rows.
    /// </summary>
    protected async Task<Int64> funcGetAbsTotalAsync(string pFilter = "", string pGroupBy = "")
    {

      string varStringSql = string.Empty;
      try
      {
        varStringSql = "Select count(*) as total from " + typeof(T).Name.ToLower();
        if (!string.IsNullOrEmpty(pFilter))
          varStringSql = varStringSql + " Where " + pFilter;

        if (!string.IsNullOrEmpty(pGroupBy))
          varStringSql = "Select count(*) as total from ( " + varStringSql + " Group By " + pGroupBy + " ) as sub";

        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          varStringSql = funcSqlReplace(varclsDatabase, varStringSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          object varResult = await varclsDatabase.funcEscalarAsync(varStringSql);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varStringSql);
          if (varResult == null)
            return 0;
          if (DBNull.Value.Equals(varResult))
            return 0;
          return Convert.ToInt64(varResult);
        }
      }
      catch (Exception varException)
      {
        if (clsFunction.Contains(varException.Message, varStringSql))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + varStringSql, varException);
      }
    }

    /// <summary>
    /// Same counting as the filter-and-group overload, but for an explicitly named table, which is
    /// lower-cased.
    /// </summary>
    protected async Task<Int64> funcGetAbsTotalAsync(String pTableName, string pFilter, string pGroupBy)
    {

      string varStringSql = string.Empty;
      try
      {
        varStringSql = "Select count(*) as total from " + pTableName.ToLower();
        if (!string.IsNullOrEmpty(pFilter))
          varStringSql = varStringSql + " Where " + pFilter;

        if (!string.IsNullOrEmpty(pGroupBy))
          varStringSql = "Select count(*) as total from ( " + varStringSql + " Group By " + pGroupBy + " ) as sub";

        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          varStringSql = funcSqlReplace(varclsDatabase, varStringSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          object varResult = await varclsDatabase.funcEscalarAsync(varStringSql);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varStringSql);
          if (varResult == null)
            return 0;
          if (DBNull.Value.Equals(varResult))
            return 0;
          return Convert.ToInt64(varResult);
        }
      }
      catch (Exception varException)
      {
        if (clsFunction.Contains(varException.Message, varStringSql))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + varStringSql, varException);
      }
    }

    /// <summary>
    /// Normalises SQL before execution. It lower-cases the statement head while leaving the part
    /// that holds values as written, then applies rewrites chosen by the backend name from
    /// funcGetZalnolixType. Any exception during this returns the original text.
    /// </summary>
    private String funcSqlReplace(intDatabase pclsDatabase, String pSqlValue)
    {
      var varValue = clsFunction.funcGetValue(pSqlValue);
      var varZalnolixType = clsFunction.funcGetValue(pclsDatabase.funcGetZalnolixType());
      try
      {
        // A SELECT is matched as a whole word, and the step is skipped when the text contains
        // upper-case ROWNUM, leaving that paged SQL as built. Otherwise everything before the last
        // WHERE is lower-cased, e.g. "SELECT * FROM Nota WHERE cd = 'A'" becomes "select * from
        // nota WHERE cd = 'A'". Without a WHERE, the whole text is lower-cased.
        if (System.Text.RegularExpressions.Regex.IsMatch(varValue, @"\bSELECT\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase) && !varValue.Contains("ROWNUM"))
        {
          // ToUpper maps character by character, so an index found in the upper-cased copy is
          // valid in the original text.
          var varPos = varValue.ToUpper().LastIndexOf("WHERE");
          if (varPos >= 0)
            varValue = varValue.Substring(0, varPos).ToLower() + varValue.Substring(varPos);
          else
            varValue = varValue.ToLower();
        }

        else if (varValue.ToUpper().Contains("UPDATE") && varValue.ToUpper().Contains("SET"))
        {
          // The first SET separates the head "update t " from the assignments and WHERE, which
          // keep their case.
          var varPos = varValue.ToUpper().IndexOf("SET");
          varValue = varValue.Substring(0, varPos).ToLower() + varValue.Substring(varPos );
        }

        else if (varValue.ToUpper().Contains("INSERT") && varValue.ToUpper().Contains("VALUES"))
        {
          // The last VALUES is used, so the table and column list before it are lower-cased while
          // the literal values after it are not.
          var varPos = varValue.ToUpper().LastIndexOf("VALUES");
          varValue = varValue.Substring(0, varPos).ToLower() + varValue.Substring(varPos);
        }

        else if (varValue.ToUpper().Contains("DELETE") && varValue.ToUpper().Contains("WHERE"))
        {
          // For a DELETE, text before the last WHERE is lower-cased, so "Delete from Nota Where x"
          // becomes "delete from nota Where x".
          var varPos = varValue.ToUpper().LastIndexOf("WHERE");
          varValue = varValue.Substring(0, varPos).ToLower() + varValue.Substring(varPos);
        }

        // Each backend replaces sum(document.valor) with a sum of a numeric cast that turns empty
        // strings into '0' and commas into dots, e.g. values '1,5' and '' sum as 1.5 + 0. The
        // lower-case match works because a select list before WHERE has already been lower-cased
        // above.
        if (varZalnolixType.Equals("POSTGRESQL"))
        {
          if (varValue.Contains("sum(document.valor)"))
            varValue = varValue.Replace("sum(document.valor)", "sum(cast(replace(coalesce((CASE WHEN document.valor = '' THEN '0' ELSE document.valor END), NULL, '0'), ',', '.') as DECIMAL))");
        }
        else if (varZalnolixType.Equals("SQLSERVER") || varZalnolixType.Equals("SQLSRVLOC"))
        {
          if (varValue.Contains("sum(document.valor)"))
            varValue = varValue.Replace("sum(document.valor)", "sum(cast(replace(coalesce(nullif(document.valor, ''), '0'), ',', '.') as DECIMAL))");
        }
        else if (varZalnolixType.Equals("SQLLITE"))
        {
          if (varValue.Contains("sum(document.valor)"))
            varValue = varValue.Replace("sum(document.valor)", "sum(cast(replace(coalesce(nullif(document.valor, ''), '0'), ',', '.') as REAL))");
        }

        // For Oracle, which treats '' as NULL, comparisons against an empty literal are rewritten
        // to compare against a single space, but only when the text mentions NULL or null. Both
        // spacing forms are covered.
        if (varZalnolixType.Equals("ORACLE"))
          if (varValue.Contains("NULL") || varValue.Contains("null"))
          {
            varValue = varValue.Replace("<> ''", "<> ' '");
            varValue = varValue.Replace("<>''", "<> ' '");
          }
      }
      catch (Exception)
      {
        // Any failure falls back to the unmodified input text.
        varValue = pSqlValue;
      }
      return varValue;
    }

    /// <summary>
    /// Logs the elapsed seconds and the SQL text at Info level through the shared trace service, in
    /// the form "0.0123 segundos -&gt; select ...". It returns at once when tracing is off.
    /// </summary>
    private void funcSqlTracer(Stopwatch pWatcher, String pSql)
    {
      if (!clsFunction.IsSqlTracer)
        return;

      TimeSpan varTimeSpan = pWatcher.Elapsed;
      String varTimeSql = String.Format("{0} segundos -> {1}", varTimeSpan.TotalSeconds, pSql);
      _clsTraceService.funcTrace(LogLevel.Info, "data_fiscal_io", typeof(clsAbsDataAccess<T>).Namespace, varTimeSql, "funcSqlTracer");
    }

    /// <summary>
    /// Runs caller-written SQL after the database object wraps it for the requested page size and
    /// start, mapping rows to Y instead of T, which allows joins or projections. The result is cast
    /// to List&lt;Y&gt;.
    /// </summary>
    protected async Task<List<Y>> funcAbsGetByFullSqlWithTypeAsync<Y>(String pFullSql, Int64 pPageSize = 0, Int64 pStart = 0)
    {
      try
      {
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          pFullSql = varclsDatabase.funcGetSqlPage(pFullSql, pPageSize, pStart);
          pFullSql = funcSqlReplace(varclsDatabase, pFullSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          var varReturn = await varclsDatabase.funcQueryAsync<Y>(pFullSql);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, pFullSql);
          return (List<Y>)varReturn;
        }
      }
      catch (Exception varException)
      {
        // By this point pFullSql holds the paged and rewritten text if the failure came after
        // those steps, and the caller's original text otherwise.
        if (clsFunction.Contains(varException.Message, pFullSql))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + pFullSql, varException);
      }
    }

    /// <summary>
    /// Same as the typed variant, but maps rows to T.
    /// </summary>
    protected async Task<List<T>> funcAbsGetByFullSqlAsync(String pFullSql, Int64 pPageSize = 0, Int64 pStart = 0)
    {

      try
      {
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          pFullSql = varclsDatabase.funcGetSqlPage(pFullSql, pPageSize, pStart);
          pFullSql = funcSqlReplace(varclsDatabase, pFullSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          var varReturn = await varclsDatabase.funcQueryAsync<T>(pFullSql);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, pFullSql);          
          return (List<T>)varReturn;
        }
      }
      catch (Exception varException)
      {
        if (clsFunction.Contains(varException.Message, pFullSql))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + pFullSql, varException);
      }
    }

    /// <summary>
    /// Executes a parameterised statement with a name-to-value dictionary and returns the database
    /// object's result. On failure, the message adds the SQL (unless already present) and the
    /// parameters serialised as JSON.
    /// </summary>
    protected async Task<Int32> funcExecuteAsync(String pSqlStr, Dictionary<String, Object> pContent)
    {
      Int32 varResultSql = 0;
      try
      {
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          pSqlStr = funcSqlReplace(varclsDatabase, pSqlStr);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          varResultSql = await varclsDatabase.funcExecuteAsync(pSqlStr, pContent);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, pSqlStr);
        }
        return varResultSql;
      }
      catch (Exception varException)
      {
        var varmsgException = clsFunction.funcGetExceptionMessage("", varException);
        if (!clsFunction.Contains(varException.Message, pSqlStr))
          varmsgException += Environment.NewLine + "Error in SQL Command " + pSqlStr;
        varmsgException += Environment.NewLine + "Error in SQL Object : " + funcGetJsonObject(pContent);
        throw new Exception(varmsgException, varException);
      }
    }

    /// <summary>
    /// Executes SQL text without parameters through funcExecuteNonQueryAsync. Errors carry the SQL
    /// but no object dump.
    /// </summary>
    protected async Task<Int32> funcExecuteAsync(String pSqlStr)
    {

      Int32 varResultSql = 0;
      try
      {
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          pSqlStr = funcSqlReplace(varclsDatabase, pSqlStr);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          varResultSql = await varclsDatabase.funcExecuteNonQueryAsync(pSqlStr);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, pSqlStr);
        }
        return varResultSql;
      }
      catch (Exception varException)
      {
        var varmsgException = clsFunction.funcGetExceptionMessage("", varException);
        if (!clsFunction.Contains(varException.Message, pSqlStr))
          varmsgException += Environment.NewLine + "Error in SQL Command " + pSqlStr;
        throw new Exception(varmsgException, varException);
      }
    }

    /// <summary>
    /// Updates one row from an object, optionally against its previous copy pBuffer. It returns 1
    /// without touching the database when the comparer finds object and buffer equal, or when
    /// clsObjectBuffer produces no UPDATE text and the user is not admin. The change log is written
    /// before the UPDATE runs, because funcAddChangeAsync may reload the stored row as the old
    /// values. Done afterwards, it would read the new values and find no differences.
    /// </summary>
    protected async Task<Int32> funcUpdateByObjectAsync(Object pObject, Object pBuffer = null, Boolean pLogUserFields = false)
    {
      String varUpdateSql = string.Empty;
      Int32 varResultSql = 0;
      try
      {
        // With a null buffer and a non-null object, funcIsEqual returns false, so the update goes
        // ahead.
        if (this.funcIsEqual(pObject, pBuffer))
          return 1;
        varUpdateSql = clsObjectBuffer.funcGetUpdateSql<T>(pObject, pBuffer);
        // For admin users, an empty statement still goes on to execution.
        if (clsFunction.IsEmpty(varUpdateSql) && !clsFunction.IsAdmin)
          return 1;

        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          varUpdateSql = funcSqlReplace(varclsDatabase, varUpdateSql);
          await funcAddChangeAsync(enChangeType.UPDATE, pObject, pBuffer, pLogUserFields);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          varResultSql = await varclsDatabase.funcExecuteAsync(varUpdateSql, pObject);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varUpdateSql);
        }
        return varResultSql;
      }
      catch (Exception varException)
      {
        var varmsgException = clsFunction.funcGetExceptionMessage("", varException);
        if (!clsFunction.Contains(varException.Message, varUpdateSql))
          varmsgException += Environment.NewLine + "Error in SQL Command " + varUpdateSql;
        varmsgException += Environment.NewLine + "Error in SQL Object : " + funcGetJsonObject(pObject);
        throw new Exception(varmsgException, varException);
      }
    }

    /// <summary>
    /// Runs raw non-query SQL and returns the database object's result. It writes no change row,
    /// which is why updates made through funcAbsSetSyncedAsync leave no change log.
    /// </summary>
    protected async Task<Int32> funcUpdateBySqlAsync(String pSqlStr)
    {

      Int32 varResultSql = 0;
      try
      {

        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          pSqlStr = funcSqlReplace(varclsDatabase, pSqlStr);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          varResultSql = await varclsDatabase.funcExecuteNonQueryAsync(pSqlStr);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, pSqlStr);
        }
        return varResultSql;
      }
      catch (Exception varException)
      {
        if (clsFunction.Contains(varException.Message, pSqlStr))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + pSqlStr, varException);
      }
    }

    /// <summary>
    /// Serialises an object with Json.NET for error messages. A serialisation failure gives an
    /// empty string, so building the error message never throws here.
    /// </summary>
    private String funcGetJsonObject(Object pObject)
    {
      try
      {
        var varJson = JsonConvert.SerializeObject(pObject);
        return varJson;
      }
      catch
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Inserts one object using INSERT text generated for T from the backend type and whether the
    /// backend reports support for ignoring duplicates. A change row is written after a successful
    /// insert. Other errors carry the SQL and the object as JSON.
    /// </summary>
    protected async Task<Int32> funcInsertByObjectAsync(Object pObject, Boolean pLogUserFields = false)
    {
      String varInsertSql = string.Empty;
      Int32 varResultSql = 0;
      try
      {
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          var varZalnolixType = varclsDatabase.funcGetZalnolixType();
          var varIgnoreDuplic = await varclsDatabase.funcHasIgnoreDuplicAsync();
          varInsertSql = clsObjectBuffer.funcGetInsertSql<T>(varIgnoreDuplic , varZalnolixType);
          varInsertSql = funcSqlReplace(varclsDatabase, varInsertSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          varResultSql = await varclsDatabase.funcExecuteAsync(varInsertSql, pObject);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varInsertSql);
          await funcAddChangeAsync(enChangeType.INSERT, pObject, null, pLogUserFields);
        }
        return varResultSql;
      }
      catch (Exception varException)
      {
        // A duplicate-key failure, as judged by clsFunction.funcIsDuplicKey on the upper-cased
        // message, counts as success: it returns 1 and writes no change row.
        if (clsFunction.funcIsDuplicKey(clsFunction.funcGetExceptionMessage("", varException).ToUpper()))
          return 1;
        var varmsgException = clsFunction.funcGetExceptionMessage("", varException);
        if (!clsFunction.Contains(varException.Message, varInsertSql))
          varmsgException += Environment.NewLine + "Error in SQL Command " + varInsertSql;
        varmsgException += Environment.NewLine + "Error in SQL Object : " + funcGetJsonObject(pObject);
        throw new Exception(varmsgException, varException);
      }
    }

    protected async Task<Int32> funcDeleteByObjectAsync(Object pObject)
    {

      String varDeleteSql = string.Empty;
      Int32 varResultSql = 0;
      try
      {
        // Uses the object's runtime type for the field metadata, which may differ from T.
        var varObjBuffer = clsObjectBuffer.funcGet(pObject.GetType());
        varDeleteSql = clsObjectBuffer.funcGetDeleteSql(pObject);
        var varParamList = new List<clsObjectType>();
        foreach (var varField in varObjBuffer.Fields)
        {
          if (varField.IsKey)
          {
            var varValue = varField.Property.GetValue(pObject);
            var varClsObjValue = new clsObjectType();
            varClsObjValue.Name = "@" + varField.Name;
            varClsObjValue.Object = varValue;
            varParamList.Add(varClsObjValue);
          }
        }
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          varDeleteSql = funcSqlReplace(varclsDatabase, varDeleteSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          varResultSql = await varclsDatabase.funcExecuteNonQueryAsync(varDeleteSql, varParamList);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varDeleteSql);
          await funcAddChangeAsync(enChangeType.DELETE, pObject, null, false);
        }
        return varResultSql;
      }
      catch (Exception varException)
      {
        var varmsgException = clsFunction.funcGetExceptionMessage("", varException);
        if (!clsFunction.Contains(varException.Message, varDeleteSql))
          varmsgException += Environment.NewLine + "Error in SQL Command " + varDeleteSql;
        varmsgException += Environment.NewLine + "Error in SQL Object : " + funcGetJsonObject(pObject);
        throw new Exception(varmsgException, varException);
      }
    }

    /// <summary>
    /// Deletes a list in one execution of T's DELETE text, with the list handed to the database
    /// object as the parameter source, then logs a DELETE for every item. An empty list still
    /// reaches the execution call.
    /// </summary>
    protected async Task<Int32> funcDeleteByObjectListAsync(List<T> pObjList)
    {

      String varDeleteSql = string.Empty;
      Int32 varResultSql = 0;
      try
      {
        varDeleteSql = clsObjectBuffer.funcGetDeleteSql<T>();
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          varDeleteSql = funcSqlReplace(varclsDatabase, varDeleteSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          varResultSql = await varclsDatabase.funcExecuteAsync(varDeleteSql, pObjList);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varDeleteSql);
          foreach (var varItem in pObjList)
            await funcAddChangeAsync(enChangeType.DELETE, varItem, null, false);
        }
        return varResultSql;
      }
      catch (Exception varException)
      {
        var varmsgException = clsFunction.funcGetExceptionMessage("", varException);
        if (!clsFunction.Contains(varException.Message, varDeleteSql))
          varmsgException += Environment.NewLine + "Error in SQL Command " + varDeleteSql;
        varmsgException += Environment.NewLine + "Error in SQL Object : " + funcGetJsonObject(pObjList);
        throw new Exception(varmsgException, varException);
      }
    }

    /// <summary>
    /// Updates a list with one UPDATE text for T built without a buffer. Changes are logged for
    /// every item before execution, with each funcAddChangeAsync call reading its stored row as the
    /// old values. This order matters because after the update the stored rows would already hold
    /// the new values.
    /// </summary>
    protected async Task<Int32> funcUpdateByObjectListAsync(List<T> pObjList, Boolean pLogUserFields = false)
    {

      String varUpdateSql = string.Empty;
      Int32 varResultSql = 0;
      try
      {
        varUpdateSql = clsObjectBuffer.funcGetUpdateSql<T>((object)null);
        if (clsFunction.IsEmpty(varUpdateSql) && !clsFunction.IsAdmin)
          return 1;

        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          varUpdateSql = funcSqlReplace(varclsDatabase, varUpdateSql);
          foreach (var varItem in pObjList)
            await funcAddChangeAsync(enChangeType.UPDATE, varItem, null, pLogUserFields);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          varResultSql = await varclsDatabase.funcExecuteAsync(varUpdateSql, pObjList);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varUpdateSql);
        }
        return varResultSql; 
      }
      catch (Exception varException)
      {
        var varmsgException = clsFunction.funcGetExceptionMessage("", varException);
        if (!clsFunction.Contains(varException.Message, varUpdateSql))
          varmsgException += Environment.NewLine + "Error in SQL Command " + varUpdateSql;
        varmsgException += Environment.NewLine + "Error in SQL Object : " + funcGetJsonObject(pObjList);
        throw new Exception(varmsgException, varException);
      }
    }

    /// <summary>
    /// Inserts a list in one execution, then logs an INSERT for every item. Unlike the
    /// single-object insert, duplicate-key errors are not absorbed: they are wrapped and thrown,
    /// and no change rows are written for the batch.
    /// </summary>
    protected async Task<Int32> funcInsertByObjectListAsync(List<T> pObjList, Boolean pLogUserFields = false)
    {

      String varInsertSql = string.Empty;
      Int32 varResultSql = 0;
      try
      {
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          var varZalnolixType = varclsDatabase.funcGetZalnolixType();
          var varIgnoreDuplic = await varclsDatabase.funcHasIgnoreDuplicAsync();
          varInsertSql = clsObjectBuffer.funcGetInsertSql<T>(varIgnoreDuplic, varZalnolixType);          
          // Non-admin callers get 1 back, with nothing executed, when no INSERT text could be
          // built.
          if (clsFunction.IsEmpty(varInsertSql) && !clsFunction.IsAdmin)
            return 1;
          varInsertSql = funcSqlReplace(varclsDatabase, varInsertSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          varResultSql = await varclsDatabase.funcExecuteAsync(varInsertSql, pObjList);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varInsertSql);
          foreach (var varItem in pObjList)
            await funcAddChangeAsync(enChangeType.INSERT, varItem, null, pLogUserFields);
        }
        return varResultSql;
      }
      catch (Exception varException)
      {
        var varmsgException = clsFunction.funcGetExceptionMessage("", varException);
        if (!clsFunction.Contains(varException.Message, varInsertSql))
          varmsgException += Environment.NewLine + "Error in SQL Command " + varInsertSql;
        varmsgException += Environment.NewLine + "Error in SQL Object : " + funcGetJsonObject(pObjList);
        throw new Exception(varmsgException, varException);
      }
    }

    /// <summary>
    /// Deletes by a caller-written WHERE from a named table, with an empty parameter list, and
    /// writes no change rows. The filter must be non-empty, since an empty one leaves "Delete from
    /// t Where " with nothing after WHERE, which is not valid SQL.
    /// </summary>
    protected async Task<int> funcDeleteByFilterAsync(String pTable, String pFilter)
    {

      String varDeleteSql = string.Empty;
      try
      {
        varDeleteSql = "Delete from " + pTable + " Where " + pFilter;
        var varParamList = new List<clsObjectType>();
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          varDeleteSql = funcSqlReplace(varclsDatabase, varDeleteSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          var varRet = await varclsDatabase.funcExecuteNonQueryAsync(varDeleteSql, varParamList);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varDeleteSql);
          return varRet;
        }
      }
      catch (Exception varException)
      {
        if (clsFunction.Contains(varException.Message, varDeleteSql))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + varDeleteSql, varException);
      }
    }

    /// <summary>
    /// Same as the table overload, but for T's table. The type name is used as is, and
    /// funcSqlReplace lower-cases it because text before the last WHERE of a DELETE is lower-cased.
    /// </summary>
    protected async Task<Int32> funcDeleteByFilterAsync(String pFilter)
    {

      String varDeleteSql = string.Empty;
      try
      {
        varDeleteSql = "Delete from " + typeof(T).Name + " Where " + pFilter;
        var varParamList = new List<clsObjectType>();
        using (var varclsDatabase = await _clsZalnolixFactory.funcGetClassAsync())
        {
          var varOpenRet = await varclsDatabase.funcOpenAsync();
          if (varOpenRet.HasError)
            throw new Exception(varOpenRet.funcGetMessageResult());
          varDeleteSql = funcSqlReplace(varclsDatabase, varDeleteSql);
          Stopwatch varWatcher = new Stopwatch();
          if (clsFunction.IsSqlTracer)
            varWatcher.Start();
          var varRet = await varclsDatabase.funcExecuteNonQueryAsync(varDeleteSql, varParamList);
          if (clsFunction.IsSqlTracer)
            funcSqlTracer(varWatcher, varDeleteSql);
          return varRet;
        }
      }
      catch (Exception varException)
      {
        if (clsFunction.Contains(varException.Message, varDeleteSql))
          throw;
        throw new Exception(clsFunction.funcGetExceptionMessage("", varException) + Environment.NewLine + "Error in SQL Command " + varDeleteSql, varException);
      }
    }
      
    /// <summary>
    /// Creates a new Destin with its parameterless constructor and copies each destination field
    /// whose name matches a source field, compared with IsEqual and the flag true. Values are read
    /// from pObject using Source's metadata. Unmatched destination fields keep their defaults. The
    /// copy is shallow: reference-typed values are shared, and matching fields need compatible
    /// types for SetValue. A null object gives default(Destin).
    /// </summary>
    public Destin funcCopy<Source, Destin>(Object pObject)
    {

      if (pObject == null)
        return default(Destin);
      var varObjBufferSource = clsObjectBuffer.funcGet(typeof(Source));
      var varObjBufferDestin = clsObjectBuffer.funcGet(typeof(Destin));
      var varDestin = (Destin)Activator.CreateInstance(typeof(Destin));
      foreach (var varFieldDestin in varObjBufferDestin.Fields)
      {
        var varcResult = varObjBufferSource.Fields.FirstOrDefault(r => clsFunction.IsEqual(r.Name, varFieldDestin.Name, true));
        if (varcResult != null)
        {
          var varValue = varcResult.Property.GetValue(pObject);
          varFieldDestin.Property.SetValue(varDestin, varValue, null);
        }
      }
      return varDestin;
    }

    /// <summary>
    /// Non-generic form that uses the source's runtime type and the given destination type. A null
    /// source or a null type returns null.
    /// </summary>
    public Object funcCopy(Object pSource, Type pDestType)
    {
      if (pSource == null)
        return null;
      if (pDestType == null)
        return null;
      var varObjBufferSource = clsObjectBuffer.funcGet(pSource.GetType());
      var varObjBufferDestin = clsObjectBuffer.funcGet(pDestType);
      var varDestin = Activator.CreateInstance(pDestType);
      foreach (var varFieldDestin in varObjBufferDestin.Fields)
      {
        var varcResult = varObjBufferSource.Fields.FirstOrDefault(r => clsFunction.IsEqual(r.Name, varFieldDestin.Name, true));
        if (varcResult != null)
        {
          var varValue = varcResult.Property.GetValue(pSource);
          varFieldDestin.Property.SetValue(varDestin, varValue, null);
        }
      }
      return varDestin;
    }

  }
}
