/*
 * Reads, writes and deletes TaskAction records through the clsAbsDataAccess<TaskAction> base
 * class. Each method builds a SQL WHERE fragment as text, doubling single quotes via funcSqlValue,
 * and passes it to base methods such as funcGetByFilterAsync or funcDeleteByFilterAsync. A static
 * buffer, shared by every instance, holds the last record read or updated: a TaskId lookup can
 * return it without querying, funcUpdateAsync compares against it and passes it as the previous
 * state, and list reads, inserts and deletes reset it. Key fields left empty match '.', '' or
 * NULL, and inserts store empty Channel and Machine as '.', so the fragments find what
 * funcInsertAsync wrote. funcSetAsRunningAsync marks tasks as running in groups sized by a stored
 * parameter and runs them under a semaphore.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
  /// <summary>
  /// Classe de dados TaskAction
  /// </summary>
  public class clsDataTaskAction : clsAbsDataAccess<TaskAction>
  {
    //---------------------------------------------------------------------------
    private static TaskAction _clsBuffer = new TaskAction();
    /// <summary>
    /// Shared parameter store: it supplies MAX_SQL_PARAM to funcSetAsRunningAsync, and
    /// funcSetAsRunningBySplitListAsync halves that value after a timeout.
    /// </summary>
    private static clsDataParameter _clsDataParam = new clsDataParameter();
    /// <summary>
    /// Shared configuration source read by funcSetAsRunningAsync for the parallel flag and the
    /// thread count.
    /// </summary>
    private static clsDataConfig _clsDataConfig = new clsDataConfig();
    //---------------------------------------------------------------------------
    private string varSqlOrder = "NextRun ASC";
    //---------------------------------------------------------------------------
    private class clsTotal
    {
      /// <summary>
      /// Receives the rows of the GROUP BY query in funcGetTotalAsync. The property names must
      /// match the selected columns Running and HasError and the count alias BthTotal.
      /// </summary>
      public string Running { get; set; }
      public string HasError { get; set; }
      public long BthTotal { get; set; }
    }
    //---------------------------------------------------------------------------
    public enum enProcType
    {
      /// <summary>
      /// ProcUser selects rows whose SystemAct is empty or NULL. ProcSyst selects rows with
      /// SystemAct = 'X'. See funcGetSqlPendLocal, funcGetSqlPendServer and funcGetPendListAsync.
      /// </summary>
      ProcUser, // Tipo de processamento 0-ProcUser
      ProcSyst  // Tipo de processamento 1-ProcSyst
    }
    //---------------------------------------------------------------------------
    public enum enProcPlace
    {
      ProcServer, // Local de processamento 0-ProcServer
      ProcLocal   // Local de processamento 1-ProcLocal
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Classe de dados TaskAction -- CONSTRUTOR
    /// </summary>
    public clsDataTaskAction()
      : base()
    {
      //-------------------------------------------------------------------------
      _clsBuffer = new TaskAction();
      new clsDataConfig();
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Guardar valores de TaskAction em buffer
    /// </summary>
    /// <param name="pclsTaskAction">Objeto TaskAction</param>
    public void funcSetBuffer(TaskAction pclsTaskAction)
    {
      // A null argument resets the buffer to an empty TaskAction rather than storing null, because
      // the buffer is read later without a null check.
      if (pclsTaskAction != null)
      {
        // funcUpdateAsync compares this buffer with the object it receives and skips the write
        // when they are equal, so the buffer stands for the last known stored state of a record.
        _clsBuffer = pclsTaskAction.GetClone();
      }
      else
      {
        _clsBuffer = new TaskAction();
      }
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Valor com aspas duplicadas para uso em literal SQL
    /// </summary>
    /// <param name="pValue">Valor</param>
    /// <returns>Valor tratado</returns>
    private static string funcSqlValue(string pValue)
    {
      // Doubling quotes keeps the value inside a '...' literal. For example, O'Neil becomes O''
      // Neil without the space, that is O''Neil. A null value returns null, and concatenating it
      // adds nothing, so Action = '' is produced.
      return pValue == null ? null : pValue.Replace("'", "''");
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Lista de valores separados por vírgula como literais SQL
    /// </summary>
    /// <param name="pValues">Valores separados por vírgula</param>
    /// <returns>Lista de literais SQL</returns>
    private static string funcSqlInList(string pValues)
    {
      // Splits on commas, trims spaces and then any surrounding quotes, escapes each item, and
      // re-quotes it. For example, "a, 'b',c" becomes 'a','b','c'. A null argument throws on
      // Split.
      return string.Join(",", pValues.Split(',').Select(v => "'" + funcSqlValue(v.Trim().Trim('\'')) + "'"));
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Obter Sql By Key Fields
    /// </summary>
    /// <param name="pFilial">CNPJ</param>
    /// <param name="pAction">Ação</param>
    /// <param name="pDocType">Documento-Tipo</param>
    /// <param name="pDocKey">Chave</param>
    /// <param name="pChannel">Canal</param>
    /// <param name="pMachine">Máquina</param>
    /// <returns>String Sql</returns>
    private string funcGetSqlByKeyFields(string pFilial, string pAction, string pDocType, string pDocKey, string pChannel, string pMachine)
    {
      var varSql = string.Empty;

      // An empty Filial does not mean "any": it matches only rows holding the '.' placeholder, an
      // empty string or NULL.
      if (!clsFunction.IsEmpty(pFilial))
      {
        varSql += " Filial = '" + funcSqlValue(pFilial) + "' ";
      }
      else
      {
        varSql += " ( Filial = '.' OR Filial = '' OR Filial IS NULL ) ";
      }

      // Action and DocType are always compared exactly here, even when empty. This differs from
      // funcGetKeySqlStr, which maps empty values to the placeholder test.
      varSql += " AND Action  = '" + funcSqlValue(pAction) + "' ";
      varSql += " AND DocType = '" + funcSqlValue(pDocType) + "' ";
      // DocKey goes through clsFunction.funcGetValue with an empty default before its quotes are
      // doubled. It is then compared exactly, so an empty key matches only ''.
      var varPk5 = clsFunction.funcGetValue(pDocKey, "");
      varPk5 = varPk5.Replace("'", "''");
      varSql += " AND DocKey  = '" + varPk5 + "' ";

      // Channel and Machine follow the same rule as Filial: a given value is compared exactly, and
      // an empty one matches '.', '' or NULL.
      if (!clsFunction.IsEmpty(pChannel))
      {
        varSql += " AND Channel = '" + funcSqlValue(pChannel) + "' ";
      }
      else
      {
        varSql += " AND ( Channel = '.' OR Channel = '' OR Channel IS NULL ) ";
      }

      if (!clsFunction.IsEmpty(pMachine))
      {
        varSql += " AND Machine = '" + funcSqlValue(pMachine) + "'";
      }
      else
      {
        varSql += " AND ( Machine = '.' OR Machine = '' OR Machine IS NULL ) ";
      }

      // The fragment has no WHERE keyword and starts with a space. Callers pass it straight to the
      // base filter methods.
      return varSql;
    }

    /// <summary>
    /// Builds the filter from the object's six key fields. funcGetItemByKeyAsync(TaskAction) and
    /// funcDeleteByKeyAsync use it, and both reject a null object first.
    /// </summary>
    private string funcGetSqlByObject(TaskAction pclsObject)
    {
      return funcGetSqlByKeyFields(pclsObject.Filial ,pclsObject.Action, pclsObject.DocType, pclsObject.DocKey, pclsObject.Channel, pclsObject.Machine);
    }

    /// <summary>
    /// Corrigir TaskActions
    /// </summary>
    /// <returns>Task clsReturn</returns>
    public async Task<clsReturn> funcIsCorrectOnSqlLiteAsync()
    {
      clsReturn varclsReturnFunc = new clsReturn();

      try
      {
        // Creating a new instance runs the constructor, which replaces the static buffer shared
        // with every other instance.
        var varDataTaskAction = new clsDataTaskAction();
        var varSql = "Select * from " + typeof(TaskAction).Name.ToLower();
        // This is a probe query: the empty filter is ordered by TaskId with page size 5, and the
        // result is not used. ActionDone becomes true only when the query does not throw.
        var varDataTask = await varDataTaskAction.funcGetByFilterAsync("", "TaskId ASC", 5, 1);
        varclsReturnFunc.ActionDone = true;
      }
      catch (Exception ex)
      {
        // Errors are returned inside clsReturn instead of being thrown, so callers must check the
        // result.
        varclsReturnFunc.AddException(ex);
      }

      return varclsReturnFunc;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Método para obter registro pela Chave
    /// </summary>
    /// <param name="pTaskId">Identificação da tarefa</param>
    /// <returns>Task TaskAction</returns>
    public async Task<TaskAction> funcGetItemByKeyAsync(string pTaskId)
    {
      //Verificar se o item já está no Buffer
      var varBuffer = _clsBuffer;
      // The buffer is static, so it may hold a record cached by any instance. When its TaskId
      // matches, the method returns GetClone of the buffer without a database round trip.
      if (clsFunction.IsEqual(varBuffer.TaskId, pTaskId))
      {
        return varBuffer.GetClone();
      }

      var varSql = string.Empty;
      varSql = " TaskId = '" + funcSqlValue(pTaskId) + "'";

      // Page arguments 0, 0 are the same as every full read in this class. Rows come ordered by
      // NextRun ascending.
      var varclsList = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      // Only the first row is taken and nothing is deleted. The key overloads behave differently:
      // they remove duplicate rows.
      TaskAction result = varclsList.FirstOrDefault();

      if (result != null)
      {
        // Caching the record lets a following funcUpdateAsync detect unchanged data and supply the
        // previous state.
        _clsBuffer = result.GetClone();
      }
      return result;
    }

    /// <summary>
    /// Obter 
    /// </summary>
    /// <param name="pclsObject">Task TaskAction</param>
    /// <returns>Task TaskAction</returns>
    public async Task<TaskAction> funcGetItemByKeyAsync(TaskAction pclsObject)
    {
      // A null argument returns null and leaves the buffer untouched.
      if (pclsObject == null)
      {
        return null;
      }

      var varSql = funcGetSqlByObject(pclsObject);

      var varclsList = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      // Any extra rows matching the same key are deleted. The earliest NextRun row is kept,
      // because of the NextRun ASC order. Each of those deletes resets the buffer, and the buffer
      // is then set again below.
      TaskAction result = await funcJustKeepFirstOneAsync(varclsList);

      if (result != null)
      {
        _clsBuffer = result.GetClone();
      }
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Obter Key Sql Str
    /// </summary>
    /// <param name="pFilial">CNPJ</param>
    /// <param name="pAction">Ação</param>
    /// <param name="pDocType">Modelo</param>
    /// <param name="pDocKey">Chave</param>
    /// <param name="pChannel">Canal</param>
    /// <param name="pMachine">Máquina</param>
    /// <returns>String Sql</returns>
    private string funcGetKeySqlStr(string pFilial, string pAction, string pDocType, string pDocKey, string pChannel, string pMachine)
    {
      var varSql = string.Empty;

      // Filial, Action, DocType and DocKey come from the four-argument overload. Channel and
      // Machine are then appended with the same placeholder rule.
      varSql = funcGetKeySqlStr(pFilial, pAction, pDocType, pDocKey);

      if (!clsFunction.IsEmpty(pChannel))
      {
        varSql += " AND Channel = '" + funcSqlValue(pChannel) + "' ";
      }
      else
      {
        varSql += " AND ( Channel = '.' OR Channel = '' OR Channel IS NULL ) ";
      }

      if (!clsFunction.IsEmpty(pMachine))
      {
        varSql += " AND Machine = '" + funcSqlValue(pMachine) + "' ";
      }
      else
      {
        varSql += " AND ( Machine = '.' OR Machine = '' OR Machine IS NULL ) ";
      }

      return varSql;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Obter Key Sql Str
    /// </summary>
    /// <param name="pFilial">CNPJ</param>
    /// <param name="pAction">Ação</param>
    /// <param name="pDocType">Modelo</param>
    /// <param name="pDocKey">Chave</param>
    /// <returns>String Sql</returns>
    private string funcGetKeySqlStr(string pFilial, string pAction, string pDocType, string pDocKey)
    {
      var varSql = string.Empty;

      // In this builder every empty field becomes a placeholder test. For example, pFilial "",
      // pAction "A1", pDocType "D", pDocKey "" gives ( Filial = '.' OR ... ) AND Action = 'A1' AND
      // DocType = 'D' AND ( DocKey = '.' OR ... ).
      if (!clsFunction.IsEmpty(pFilial))
      {
        varSql += " Filial = '" + funcSqlValue(pFilial) + "' ";
      }
      else
      {
        varSql += " ( Filial = '.' OR Filial = '' OR Filial IS NULL ) ";
      }
      if (!clsFunction.IsEmpty(pAction))
      {
        varSql += " AND Action = '" + funcSqlValue(pAction) + "' ";
      }
      else
      {
        varSql += " AND ( Action = '.' OR Action = '' OR Action IS NULL ) ";
      }
      if (!clsFunction.IsEmpty(pDocType))
      {
        varSql += " AND DocType = '" + funcSqlValue(pDocType) + "' ";
      }
      else
      {
        varSql += " AND ( DocType = '.' OR DocType = '' OR DocType IS NULL ) ";
      }

      // Quotes are doubled before the emptiness check, so a DocKey holding only quotes still
      // counts as non-empty.
      var varPk5 = clsFunction.funcGetValue(pDocKey, "");
      varPk5 = varPk5.Replace("'", "''");

      if (!clsFunction.IsEmpty(varPk5))
      {
        varSql += " AND DocKey = '" + varPk5 + "' ";
      }
      else
      {
        varSql += " AND ( DocKey = '.' OR DocKey = '' OR DocKey IS NULL ) ";
      }

      return varSql;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Método para obter registro pela Chave Primária
    /// </summary>
    public async Task<List<TaskAction>> funcGetListByKeyAsync(string pFilial, string pAction, string pDocType, string pDocKey, string pChannel, string pMachine)
    {
      var varSql = string.Empty;

      // The full six-field key is used, so Channel and Machine narrow the rows as well.
      varSql = funcGetKeySqlStr(pFilial, pAction, pDocType, pDocKey, pChannel, pMachine);

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      // A list read does not identify one record, so the shared buffer is cleared. The next
      // funcUpdateAsync then compares against an empty record.
      _clsBuffer = new TaskAction();
      return result;
    }

    /// <summary>
    /// Método para obter registro pela Chave Primária
    /// </summary>
    public async Task<TaskAction> funcGetItemByKeyAsync(string pFilial, string pAction, string pDocType, string pDocKey, string pChannel, string pMachine)
    {
      var varSql = string.Empty;

      varSql = funcGetKeySqlStr(pFilial, pAction, pDocType, pDocKey, pChannel, pMachine);

      var wResult = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      // Duplicates matching the full six-field key are deleted, and the earliest NextRun row is
      // kept.
      TaskAction result = await funcJustKeepFirstOneAsync(wResult);

      if (result != null)
      {
        _clsBuffer = result.GetClone();
      }

      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Método para obter lista de registros pela Chave
    /// </summary>
    public async Task<List<TaskAction>> funcGetListByKeyAsync(string pFilial, string pAction, string pDocType, string pDocKey)
    {
      var varSql = string.Empty;

      // Channel and Machine are not filtered, so the rows for every channel and machine with this
      // key are returned.
      varSql = funcGetKeySqlStr(pFilial, pAction, pDocType, pDocKey);

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);

      _clsBuffer = new TaskAction();
      return result;
    }

    /// <summary>
    /// Método para obter registro pela Chave Primária
    /// </summary>
    public async Task<TaskAction> funcGetItemByKeyAsync(string pFilial, string pAction, string pDocType, string pDocKey)
    {
      var varSql = string.Empty;

      varSql = funcGetKeySqlStr(pFilial, pAction, pDocType, pDocKey);

      var wResult = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      // Without Channel and Machine in the filter, this keeps one row and deletes the others
      // across all channels and machines sharing Filial, Action, DocType and DocKey.
      TaskAction result = await funcJustKeepFirstOneAsync(wResult);

      if (result != null)
      {
        _clsBuffer = result.GetClone();
      }

      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Manter apenas o primeiro registro da lista, excluindo os demais
    /// </summary>
    /// <param name="pclsTaskList">Lista de TaskAction</param>
    /// <returns>Task TaskAction</returns>
    public async Task<TaskAction> funcJustKeepFirstOneAsync(List<TaskAction> pclsTaskList)
    {
      // The list must not be null: reading Count on a null list throws.
      var varRecords = pclsTaskList.Count;

      // Zero or one row means there is nothing to delete. An empty list returns null.
      if (varRecords <= 1)
      {
        return pclsTaskList.FirstOrDefault();
      }

      var varCount = 1;

      // Deletes indices 1 to Count-1 one at a time. For example, three rows delete [1] and [2] and
      // return [0]. Each funcDeleteAsync call also resets the buffer.
      while (varCount < varRecords)
      {
        await funcDeleteAsync(pclsTaskList[varCount]);

        varCount += 1;
      }

      return pclsTaskList.FirstOrDefault();
    }

    /// <summary>
    /// Método para obter lista de TaskAction pela ação
    /// </summary>
    /// <param name="pAction">Ação</param>
    /// <param name="pdoctype">Documento-Tipo</param>
    /// <returns>An asynchronous task</returns>
    public async Task<List<TaskAction>> funcGetListByActionDocTypeAsync(string pAction, string pdoctype)
    {
      var varCurrMachine = Environment.MachineName;

      var varSql = " Action = '" + funcSqlValue(pAction) + "' and DocType = '" + funcSqlValue(pdoctype) + "' ";
      // Matches tasks assigned to this computer's name and tasks not assigned to any machine.
      varSql += " AND ( Machine = '" + varCurrMachine + "' OR Machine = '.' OR Machine = '' OR Machine IS NULL ) ";

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      _clsBuffer = new TaskAction();
      return result;
    }


    /// <summary>
    /// Método para obter lista de TaskAction pela ação
    /// </summary>
    /// <param name="pAction">Ação</param>
    /// <returns>An asynchronous task</returns>
    public async Task<List<TaskAction>> funcGetListByActionFullAsync(string pAction)
    {
      var varCurrMachine = Environment.MachineName;

      // A prefix match on Action with no machine filter, so it returns tasks for every machine.
      var varSql = " Action LIKE '" + funcSqlValue(pAction) + "%' ";

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      _clsBuffer = new TaskAction();
      return result;
    }
    /// <summary>
    /// Método para obter lista de TaskAction pela ação
    /// </summary>
    /// <param name="pAction">Ação</param>
    /// <returns>An asynchronous task</returns>
    public async Task<List<TaskAction>> funcGetListByActionAsync(string pAction)
    {
      var varCurrMachine = Environment.MachineName;

      var varSql = " Action LIKE '" + funcSqlValue(pAction) + "%' ";
      // The same Action prefix match, limited to this machine or to unassigned rows.
      varSql += " AND ( Machine = '" + varCurrMachine + "' OR Machine = '.' OR Machine = '' OR Machine IS NULL ) ";

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      _clsBuffer = new TaskAction();
      return result;
    }

    /// <summary>
    /// Método para obter registro TaskAction pela ação
    /// </summary>
    /// <param name="pAction">Action</param>
    /// <param name="pDocType">Document-Type</param>
    /// <param name="pChannel">Channel</param>
    /// <returns>Task TaskAction</returns>
    public async Task<TaskAction> funcGetItemByActionDocTypeChannelAsync(string pAction, string pDocType, string pChannel)
    {
      var varSql = " Action = '" + funcSqlValue(pAction) + "'";
      varSql += " AND DocType = '" + funcSqlValue(pDocType) + "'";

      if (!clsFunction.IsEmpty(pChannel))
      {
        varSql += " AND Channel = '" + funcSqlValue(pChannel) + "'";
      }
      else
      {
        varSql += " AND ( Channel = '.' OR Channel = '' OR Channel IS NULL )";
      }

      var wResult = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      // Takes the first row by NextRun and deletes no duplicates. A found row is cached for a
      // later update.
      TaskAction result = wResult.FirstOrDefault();

      if (result != null)
      {
        _clsBuffer = result.GetClone();
      }

      return result;
    }


    /// <summary>
    /// Método para obter lista de TaskAction pela ação
    /// </summary>
    /// <param name="pAction">Action</param>
    /// <param name="pDocType">Document-Type</param>
    /// <param name="pChannel">Channel</param>
    /// <returns>Task List</returns>
    public async Task<List<TaskAction>> funcGetListByActionDocTypeChannelAsync(string pAction, string pDocType, string pChannel)
    {
      var varSql = " Action = '" + funcSqlValue(pAction) + "'";
      varSql += " AND DocType = '" + funcSqlValue(pDocType) + "'";

      if (!clsFunction.IsEmpty(pChannel))
      {
        varSql += " AND Channel = '" + funcSqlValue(pChannel) + "'";
      }
      else
      {
        // An empty channel matches only placeholder rows, not every channel.
        varSql += " AND ( Channel = '.' OR Channel = '' OR Channel IS NULL )";
      }

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      _clsBuffer = new TaskAction();
      return result;
    }

    /// <summary>
    /// Método para obter lista de TaskAction pela ação
    /// </summary>
    /// <param name="pAction">Action</param>
    /// <param name="pDocType">Document-Type</param>
    /// <param name="pFilial">Filial</param>
    /// <returns>Task List</returns>
    public async Task<List<TaskAction>> funcGetListByActionDocTypeFilialAsync(string pAction, string pDocType, string pFilial)
    {
      var varSql = " Action = '" + funcSqlValue(pAction) + "'";
      varSql += " AND DocType = '" + funcSqlValue(pDocType) + "'";
      // Filial is compared exactly even when empty, so an empty value matches only '' and not '.'
      // or NULL.
      varSql += " AND Filial = '" + funcSqlValue(pFilial) + "'";

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);

      _clsBuffer = new TaskAction();
      return result;
    }

    /// <summary>
    /// Método para obter lista de TaskAction pela ação
    /// </summary>
    /// <param name="pAction">Action</param>
    /// <param name="pChannel">Channel</param>
    /// <returns>Task List</returns>
    public async Task<List<TaskAction>> funcGetListByActionChannelAsync(string pAction, string pChannel)
    {
      var varSql = " Action = '" + funcSqlValue(pAction) + "'";

      if (!clsFunction.IsEmpty(pChannel))
      {
        varSql += " AND Channel = '" + funcSqlValue(pChannel) + "'";
      }
      else
      {
        // Machine is not filtered here, so the rows of every machine are returned.
        varSql += " AND ( Channel = '.' OR Channel = '' OR Channel IS NULL )";
      }

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);

      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Selecionar registro em espera de envio de certificado
    /// </summary>
    public async Task<List<TaskAction>> funcGetListWaitCertAsync(string pRoot)
    {
      var varCurrMachine = Environment.MachineName;
      // pRoot is used as a prefix of Filial, so every Filial that starts with it matches.
      var varSql = " Filial LIKE '" + funcSqlValue(pRoot) + "%' ";

      varSql += " AND ( Machine  = '" + varCurrMachine + "' OR Machine = '.' OR Machine = '' OR Machine IS NULL ) ";
      // Only rows flagged WaitCert = 'X' are waiting for a certificate.
      varSql += " AND WaitCert = 'X' ";
      // NextRun is compared as text against the current time in the yyyy-MM-ddTHH:mm:sszzz form.
      // The ordering holds only when stored values use the same format and offset. Only tasks
      // scheduled later than now match.
      varSql += " AND NextRun > '" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz") + "'";
      // Finished rows are excluded.
      varSql += " AND ( Finished = '' OR Finished IS NULL ) ";

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, 0, 0);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Retornar registros pelo SQL
    /// </summary>
    /// <param name="pFullSql">SQL completo</param>
    /// <returns>Task List</returns>
    public async Task<List<TaskAction>> funcGetListByFullSqlAsync(string pFullSql)
    {
      // The complete statement is passed unchanged to the base class, with page arguments 0, 0.
      return await funcAbsGetByFullSqlAsync(pFullSql, 0, 0);
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Variável SQL Filial
    /// </summary>
    public string funcGetSqlStrByFilial(string pFilial)
    {
      // The returned fragment starts with AND, so it is meant to be appended to an existing
      // filter.
      var varSql = string.Empty;
      // A comma means a list of branches, which becomes an IN clause through funcSqlInList.
      if (clsFunction.Contains(pFilial, ","))
      {
        varSql += " AND Filial  IN ( " + funcSqlInList(pFilial) + " ) ";
      }
      else
      if (!clsFunction.IsEmpty(pFilial))
      {
        // A single value has its quotes removed rather than doubled. For example, A'B becomes
        // 'AB'.
        varSql += " AND Filial = '" + pFilial.Replace("'", "") + "'";
      }
      else
      {
        varSql += " AND ( Filial = '.' OR Filial = '' OR Filial IS NULL )";
      }

      return varSql;
    }

    /// <summary>
    /// Variável SQL buscar DFe
    /// </summary>
    public string funcGetSqlStrRemoveDFeScan()
    {
      // Returns an AND fragment that excludes one fixed action name from a filter.
      var varSql = " AND ACTION <> 'BUSCA-DOCS-90-DIAS'";
      return varSql;
    }

    /// <summary>
    /// Variável SQL Local
    /// </summary>
    public string funcGetSqlPendLocal(enProcType pProcType, bool pHaServer)
    {
      var varCurrMachine = Environment.MachineName;
      var varSql = string.Empty;

      // With pHaServer true, only rows assigned to this machine are taken. Unassigned rows are
      // left to funcGetSqlPendServer, which selects exactly those.
      if (pHaServer)
      {
        varSql += " Machine = '" + varCurrMachine + "'";
      }
      else
      {
        // Without a server, this machine also takes rows with no machine assigned.
        varSql += " ( Machine  = '" + varCurrMachine + "' OR Machine = '.' OR Machine = '' OR Machine IS NULL ) ";
      }

      if (pProcType.Equals(enProcType.ProcUser))
      {
        varSql += " AND ( SystemAct = '' OR SystemAct IS NULL )";
      }
      else
      {
        varSql += " AND SystemAct = 'X'";
      }
      // Only unfinished rows count as pending. The fragment has no leading AND, so it can serve as
      // a whole filter.
      varSql += " AND ( Finished = '' OR Finished IS NULL ) ";


      return varSql;
    }

    /// <summary>
    /// Variável SQL Server
    /// </summary>
    public string funcGetSqlPendServer(enProcType pProcType)
    {
      var varSql = string.Empty;

      // Only rows with no machine assigned ('.', '' or NULL) belong to the server queue.
      varSql += " ( Machine = '.' OR Machine = '' OR Machine IS NULL )";

      if (pProcType.Equals(enProcType.ProcUser))
      {
        varSql += " AND ( SystemAct = '' OR SystemAct IS NULL )";
      }
      else
      {
        varSql += " AND SystemAct = 'X'";
      }
      varSql += " AND ( Finished = '' OR Finished IS NULL ) ";

      return varSql;
    }

    /// <summary>
    /// Variável SQL Server
    /// </summary>
    public string funcGetSqlPendServer(string pAction, string pDocType, string pDocKey)
    {
      var varSql = " Action  = '" + funcSqlValue(pAction) + "'";
      varSql += " AND DocType = '" + funcSqlValue(pDocType) + "'";
      var varPk5 = clsFunction.funcGetValue(pDocKey, "");

      // A comma in DocKey turns it into an IN list of several keys.
      if (clsFunction.Contains(varPk5, ","))
      {
        varSql += " AND DocKey  IN ( " + funcSqlInList(varPk5) + " ) ";
      }
      else
      {
        varPk5 = varPk5.Replace("'", "''");
        // The single key ends up with no quotes at all. For example, A'B is compared as AB.
        varSql += " AND DocKey  = '" + varPk5.Replace("'", "") + "' ";
      }

      varSql += " AND ( Machine = '.' OR Machine = '' OR Machine IS NULL )";
      varSql += " AND ( Finished = '' OR Finished IS NULL ) ";
      return varSql;
    }

    /// <summary>
    /// Ações pendentes processamento local
    /// </summary>
    public async Task<List<TaskAction>> funcGetPendListLocalAsync(enProcType pProcType, bool pHasServer, int pPageSize = 0)
    {
      var varSql = funcGetSqlPendLocal(pProcType, pHasServer);

      // pPageSize is passed as the page size, and the default 0 matches the full reads elsewhere.
      var result = await funcGetByFilterAsync(varSql, varSqlOrder, pPageSize, 0);
      _clsBuffer = new TaskAction();
      return result;
    }

    /// <summary>
    /// Ações pendentes
    /// </summary>
    public async Task<List<TaskAction>> funcGetPendListAsync(enProcType pProcType, int pPageSize = 0)
    {
      var varSql = string.Empty;

      // Unlike the local and server variants, there is no machine filter here, so pending rows of
      // every machine are returned.
      if (pProcType.Equals(enProcType.ProcUser))
      {
        varSql += " ( SystemAct = '' OR SystemAct IS NULL )";
      }
      else
      {
        varSql += " ( SystemAct = 'X' ) ";
      }
      varSql += " AND ( Finished = '' OR Finished IS NULL ) ";

      var result = await funcGetByFilterAsync(varSql, varSqlOrder, pPageSize, 0);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Inserir registro
    /// </summary>
    /// <param name="pObject">Task TaskAction</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcInsertAsync(TaskAction pObject)
    {
      // Any TaskId already on the object is overwritten with a new uppercase GUID. The caller's
      // object is modified in place.
      pObject.TaskId = Guid.NewGuid().ToString().ToUpper();

      // Empty Channel and Machine are stored as '.', the placeholder that the key filters match
      // when those fields are empty.
      if (clsFunction.IsEmpty(pObject.Channel)) {
        pObject.Channel = ".";
      }
      if (clsFunction.IsEmpty(pObject.Machine))
      {
        pObject.Machine = ".";
      }

      // Message is cut with funcSubString from position 0 for 245 characters before storing.
      // funcUpdateAsync does the same.
      pObject.Message = clsFunction.funcSubString(pObject.Message, 0, 245);

      // DtRecord uses the same text time format as the NextRun comparisons.
      pObject.DtRecord = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");

        var result = await funcInsertByObjectAsync(pObject);

        // The inserted record is not cached; the buffer is cleared instead.
        _clsBuffer = new TaskAction();
        return result;
    }

    /// <summary>
    /// Atualizar registro
    /// </summary>
    /// <param name="pObject">Task TaskAction</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcUpdateAsync(TaskAction pObject)
    {
      pObject.Message = clsFunction.funcSubString(pObject.Message, 0, 245);

      // DtRecord is filled only when empty, so an existing record keeps its original timestamp.
      if (clsFunction.IsEmpty(pObject.DtRecord))
      {
        pObject.DtRecord = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
      }

      // When the object equals the buffered state, the method returns 1 without writing. For
      // example, a second update of an unchanged object skips the database.
      if (funcIsEqual(typeof(TaskAction), _clsBuffer, pObject))
      {
        return 1;
      }

      // The buffer is passed as the previous state of the record, so it should hold the same
      // record, for example as loaded by funcGetItemByKeyAsync.
      var result = await funcUpdateByObjectAsync(pObject, _clsBuffer);
      // After writing, the buffer holds the new state for the next comparison.
      _clsBuffer = pObject.GetClone();

      return result;
    }

    /// <summary>
    /// Atualizar registros
    /// </summary>
    /// <param name="pObjectList">Lista de TaskAction</param>
    public async Task funcUpdateRangeAsync(List<TaskAction> pObjectList)
    {
      // Updates run one after another. From the second item on, each comparison is made against
      // the buffer left by the previous item, not against that item's own read.
      foreach (TaskAction varObject in pObjectList)
      {
        await funcUpdateAsync(varObject);
      }
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Método para Definir como em Processamento em lote
    /// </summary>
    /// <param name="pObjList">Task TaskAction</param>
    /// <returns>Task CLS</returns>
    public async Task<clsReturn> funcSetAsRunningAsync(List<TaskAction> pObjList)
    {
      clsReturn varclsReturnFunc = new clsReturn();

      try
      {
        // A null or empty list returns a clsReturn with no exception and no action flag set.
        if (pObjList == null)
        {
          return varclsReturnFunc;
        }
        if (pObjList.Count <= 0)
        {
          return varclsReturnFunc;
        }

        //** AJUSTA VARIÁVEL DE PARÂMETRO **//
        var varMaxItem = await _clsDataParam.funcGetAsync("MAX_SQL_PARAM", true, true, false);
        // Caso o item não exista ou seja inválido
        if (clsFunction.IsEmpty(varMaxItem))
        {
          // A missing value defaults to 900, and any value above 900 is capped at 900.
          varMaxItem = "900";
        }
        else if (clsFunction.funcConvStrToInt(varMaxItem) > 900)
        {
          varMaxItem = "900";
        }
        var varParamLimit = clsFunction.funcConvStrToInt(varMaxItem);

        // This is the number of full groups. For example, 2000 items with a limit of 900 give 2,
        // and the loop below builds 3 groups of 900, 900 and 200. For 1800 items the third group
        // is empty and updates nothing. A stored limit of 0 makes this division throw, and the
        // exception ends up in the returned clsReturn.
        var varCounter = pObjList.Count / varParamLimit;

        var varConfigEnv = await _clsDataConfig.funcGetItemByKeyAsync();
        var varParallels = clsFunction.funcConvStrToInt(varConfigEnv.ParallelThreads);

        //** AJUSTA FLAG PARALELO **//
        if (!varConfigEnv.IsParallel() || varParallels < 1)
        {
          varParallels = 1;
        }

        //** AJUSTA GROUP OF LISTS **//
        var varGroupList = new List<IEnumerable<TaskAction>>();

        // EXECUTAR LOOP PARA SEPARAR GRUPOS DE LISTAS
        for (var varCountItem = 0; varCountItem <= varCounter; varCountItem++)
        {
          // Skip and Take are deferred, so each group is enumerated only when
          // funcSetAsRunningBySplitListAsync walks it.
          var varGrupoToProcess = pObjList.Skip(varCountItem * varParamLimit).Take(varParamLimit);
          varGroupList.Add(varGrupoToProcess);
        }

        //** AJUSTA ESQUEMA DE SEMÁFORO PARALELO **//
        System.Threading.SemaphoreSlim varSemaphore = new System.Threading.SemaphoreSlim(varParallels);

        // CONFIGURAR PARA SER EXECUTADO EM PARALELO
        await System.Threading.Tasks.Task.WhenAll(varGroupList.Select(async varObjItem =>
        {
          try
          {
            await varSemaphore.WaitAsync();

            // varParamLimit is passed along so that a timeout can halve the stored MAX_SQL_PARAM.
            await funcSetAsRunningBySplitListAsync(varObjItem, varParamLimit);
          }
          finally
          {
            // Release runs in finally, so a failing group still frees its slot for the others.
            varSemaphore.Release();
          }
        }));
      }
      catch (Exception ex)
      {
        // Any exception from the groups is collected into clsReturn rather than thrown.
        varclsReturnFunc.AddException(ex);
      }

      return varclsReturnFunc;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Definir lista de registros como em processamento
    /// </summary>
    /// <param name="pObjList">Lista de TaskAction</param>
    /// <param name="pParLimit">Limite de parâmetros SQL</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcSetAsRunningBySplitListAsync(IEnumerable<TaskAction> pObjList, int pParLimit)
    {
      var varResult = 0;

      if (pObjList == null)
      {
        return varResult;
      }

      var varPkList = string.Empty;

      foreach (TaskAction varObject in pObjList)
      {
        // Null entries are skipped.
        if (varObject == null)
        {
          continue;
        }

        // An empty NextRun is set to now on the object only, so funcIsTimeToRun has a value to
        // test. This field is not part of the UPDATE.
        if (clsFunction.IsEmpty(varObject.NextRun)) {
          varObject.NextRun = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }
        // Rows that are not yet due are left out of the IN list.
        if (!varObject.funcIsTimeToRun())
        {
          continue;
        }

        // Collects each quoted TaskId with a trailing comma.
        varPkList += "'" + varObject.TaskId + "',";

        // ATIVA RUNNING
        varObject.Running = "X";
        // HasError and Message are cleared on the object to mirror the SQL update below.
        varObject.HasError = varObject.Message = string.Empty;
      }

      // If no row was due, nothing is updated and 0 is returned.
      if (clsFunction.IsEmpty(varPkList))
      {
        return varResult;
      }

      // funcClearEnd strips the final comma. For example, 'A','B', becomes 'A','B'.
      var varSql = " TaskId IN ( " + clsFunction.funcClearEnd(varPkList, ",") + " ) ";

      // The table name is the lowercase type name, the same convention used in funcGetTotalAsync.
      string varSqlUpdateStart = " UPDATE " + typeof(TaskAction).Name.ToLower() + " SET ";
      varSqlUpdateStart += " running = 'X', haserror = '', message = '' WHERE";

      try
      {
        var varSqlFull = varSqlUpdateStart + " " + varSql;
        // The result is the count returned by funcUpdateBySqlAsync for the whole group.
        var varResultSQL = await funcUpdateBySqlAsync(varSqlFull);
        varResult = varResultSQL;
      }
      catch (Exception ex)
      {
        // When the message contains "timeout" or "expirou" and the limit is at least 100,
        // MAX_SQL_PARAM is stored at half the limit. For example, 900 becomes 450, and the next
        // funcSetAsRunningAsync call builds smaller groups. The 100 threshold keeps the stored
        // value from dropping below 50.
        if (clsFunction.Contains(clsFunction.funcGetExceptionMessage("", ex), "timeout", "expirou", true) && pParLimit >= 100)
        {
          await _clsDataParam.funcSetAsync("MAX_SQL_PARAM", string.Format("{0}", pParLimit / 2), true, false);
        }

        // The fallback issues one UPDATE for every object in the group, not only those collected
        // into the IN list, and sums the results.
        foreach (TaskAction varObject in pObjList)
        {
          var varSqlFull = varSqlUpdateStart + " TaskId = '" + varObject.TaskId + "'";
          var varResultSQL = await funcUpdateBySqlAsync(varSqlFull);
          varResult += varResultSQL;
        }
      }

      return varResult;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Excluir registro
    /// </summary>
    /// <param name="pObject">Task TaskAction</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeleteAsync(TaskAction pObject)
    {
      // A null argument returns 0 and leaves the buffer untouched.
      if (pObject == null)
      {
        return 0;
      }

      var result = await funcDeleteByObjectAsync(pObject);
      _clsBuffer = new TaskAction();
      return result;
    }

    /// <summary>
    /// Excluir registros
    /// </summary>
    /// <param name="pObjectList">Lista de TaskAction</param>
    /// <returns>Task Bool</returns>
    public async Task<bool> funcDeleteRangeAsync(List<TaskAction> pObjectList)
    {
      // Deletes run one at a time, and the method returns true regardless of the individual
      // counts.
      foreach (TaskAction varObject in pObjectList)
      {
        await funcDeleteAsync(varObject);
      }

      return true;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Excluir registro pelo ID da Action
    /// </summary>
    /// <param name="pAction">Action</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeleteByActionAsync(string pAction)
    {
      // Removes every row with this Action on all machines and channels.
      var varSql = " Action = '" + funcSqlValue(pAction) + "'";

      var result = await funcDeleteByFilterAsync(varSql);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Excluir registro pelo Channel
    /// </summary>
    /// <param name="pChannelId">Channel</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeleteByChannelAsync(string pChannelId)
    {
      var varSql = " Channel = '" + funcSqlValue(pChannelId) + "'";

      var result = await funcDeleteByFilterAsync(varSql);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Excluir registro pelo Externo
    /// </summary>
    /// <param name="pExtSystId">Sistema-Externo</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeleteByExtSystAsync(string pExtSystId)
    {
      var varSql = " ExtSystId = '" + funcSqlValue(pExtSystId) + "'";

      var result = await funcDeleteByFilterAsync(varSql);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Excluir registro pelo Filial
    /// </summary>
    /// <param name="pclsCnpj">Filial</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeleteByFilialAsync(string pclsCnpj)
    {
      var varSql = " Filial = '" + funcSqlValue(pclsCnpj) + "'";

      var result = await funcDeleteByFilterAsync(varSql);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Excluir registro pela Ação e Documento-Tipo
    /// </summary>
    /// <param name="pAction">Ação</param>
    /// <param name="pDocType">Documento-Tipo</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeleteAsync(string pAction, string pDocType)
    {
      var varSql = " Action = '" + funcSqlValue(pAction) + "'";
      varSql += " AND DocType = '" + funcSqlValue(pDocType) + "'";

      var result = await funcDeleteByFilterAsync(varSql);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Excluir registro pela Ação, Documento-Tipo e Chave
    /// </summary>
    /// <param name="pAction">Ação</param>
    /// <param name="pDocType">Documento-Tipo</param>
    /// <param name="pDocKey">Chave</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeleteAsync(string pAction, string pDocType, string pDocKey)
    {
      // DocKey is compared exactly here, so an empty key matches only '' and not the placeholder.
      var varSql = " Action = '" + funcSqlValue(pAction) + "'";
      varSql += " AND DocType = '" + funcSqlValue(pDocType) + "'";
      var varPk5 = clsFunction.funcGetValue(pDocKey, "");
      varPk5 = varPk5.Replace("'", "''");
      varSql += " AND DocKey  = '" + varPk5 + "' ";

      var result = await funcDeleteByFilterAsync(varSql);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Excluir pela Chave
    /// </summary>
    /// <param name="pclsObject">Task TaskAction</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeleteByKeyAsync(TaskAction pclsObject)
    {
      if (pclsObject == null)
      {
        return 0;
      }

      // The filter comes from the object's key fields, not its TaskId, so every row sharing that
      // key is deleted, with empty Filial, Channel or Machine matching the placeholders.
      var varSql = funcGetSqlByObject(pclsObject);

      var result = await funcDeleteByFilterAsync(varSql);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Excluir registro pelo Lote
    /// </summary>
    /// <param name="pBatchNum">Lote</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeleteByBatchNumAsync(string pBatchNum)
    {
      // Removes every task of the batch, finished or not.
      var varSql = "BatchNum = '" + funcSqlValue(pBatchNum) + "'";

      var result = await funcDeleteByFilterAsync(varSql);
      _clsBuffer = new TaskAction();
      return result;
    }

    /// <summary>
    /// Excluir registros pendentes
    /// </summary>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcDeletePendentAsync()
    {
      // Removes every unfinished row on all machines.
      var varSql = " ( Finished = '' OR Finished IS NULL ) ";

      var result = await funcDeleteByFilterAsync(varSql);
      _clsBuffer = new TaskAction();
      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Obter Pendências
    /// </summary>
    public async Task<long> funcIsActiveAsync(string pDocType)
    {
      // The count of unfinished rows for the DocType. A value above 0 means work is still pending.
      var varSql = " DocType = '" + funcSqlValue(pDocType) + "' AND ( Finished = '' OR Finished IS NULL )";

      var result = await funcGetAbsTotalAsync(varSql, "");

      return result;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Obter Resumo do Lote
    /// </summary>
    /// <param name="pBatchNum">Lote</param>
    public async Task<AbsBatchDFe.clsStatus> funcGetTotalAsync(string pBatchNum)
    {
      AbsBatchDFe.clsStatus varclsResume = new AbsBatchDFe.clsStatus();

      // Counts tasks per Running and HasError combination of the batch. The aliases fill clsTotal.
      var varSql = " SELECT Running, HasError, count(TaskId) as BthTotal ";
      varSql += " FROM " + typeof(TaskAction).Name.ToLower();
      varSql += " WHERE BatchNum = '" + funcSqlValue(pBatchNum) + "'";
      varSql += " GROUP BY Running, HasError ORDER BY Running, HasError";

      var varclsList = await funcAbsGetByFullSqlWithTypeAsync<clsTotal>(varSql);
      foreach (clsTotal varclsTotal in varclsList)
      {
        // Both flags empty counts as PLANNED. Either flag alone counts as RUNNING, and both flags
        // set count as RUNNERR. For example, groups ('', '', 3), ('X', '', 2) and ('X', 'E', 1)
        // give PLANNED 3, RUNNING 2, RUNNERR 1 and TotGeral 6.
        if ((clsFunction.IsEmpty(varclsTotal.Running)) & (clsFunction.IsEmpty(varclsTotal.HasError)))
        {
          varclsResume.PLANNED += varclsTotal.BthTotal;
        }
        else if ((clsFunction.IsEmpty(varclsTotal.Running)) & (!clsFunction.IsEmpty(varclsTotal.HasError)))
        {
          varclsResume.RUNNING += varclsTotal.BthTotal;
        }
        else if ((!clsFunction.IsEmpty(varclsTotal.Running)) & (clsFunction.IsEmpty(varclsTotal.HasError)))
        {
          varclsResume.RUNNING += varclsTotal.BthTotal;
        }
        else if ((!clsFunction.IsEmpty(varclsTotal.Running)) & (!clsFunction.IsEmpty(varclsTotal.HasError)))
        {
          varclsResume.RUNNERR += varclsTotal.BthTotal;
        }
        else if (clsFunction.IsEmpty(varclsTotal.HasError))
        {
          varclsResume.PLANNED += varclsTotal.BthTotal;
        }
        else
        {
          varclsResume.FINERROR += varclsTotal.BthTotal;
        }

        varclsResume.TotGeral += varclsTotal.BthTotal;
      }

      // Continuing the example: TotPendt 6, TotRunnr 3 and TotError 1. The grouping does not look
      // at Finished.
      varclsResume.TotPendt = varclsResume.PLANNED + varclsResume.PLANERR + varclsResume.RUNNING + varclsResume.RUNNERR;
      varclsResume.TotRunnr = varclsResume.RUNNING + varclsResume.RUNNERR;
      varclsResume.TotFinsh = varclsResume.FINISHED + varclsResume.FINRESTR + varclsResume.FINERROR;
      varclsResume.TotRestr = varclsResume.FINRESTR;
      varclsResume.TotError = varclsResume.PLANERR + varclsResume.FINERROR + varclsResume.RUNNERR;

      return varclsResume;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Executar SQL não query diretamente
    /// </summary>
    /// <param name="pSQL">String SQL</param>
    /// <returns>Task Int</returns>
    public async Task<Int32> funcExecSQLAsync(string pSQL)
    {
      // The SQL text is passed unchanged to funcExecuteAsync, and the base result is returned.
      var varResultado = await funcExecuteAsync(pSQL);
      return varResultado;
    }
    //---------------------------------------------------------------------------
    /// <summary>
    /// Liberar processamento das ações
    /// </summary>
    /// <returns>Quantidade de registros excluídos</returns>
    public async Task<long> funcReleaseAsync(List<Document> pDocList)
    {
      // A null list throws on Count. An empty list returns 0 without deleting anything.
      if (pDocList.Count <= 0)
      {
        return 0;
      }

      // Duplicate document keys are removed before the IN filter is built.
      var varKeyList = (from r in pDocList
                        select r.Chave).Distinct().ToList();

      // Deletes every task whose DocKey is in the list, whatever its Action, Machine or state.
      var varSql = funcGetSqlIn("DocKey", varKeyList);
      _clsBuffer = new TaskAction();

      var result = await funcDeleteByFilterAsync(varSql);

      return result;
    }

    /// <summary>
    /// Liberar processamento das ações
    /// </summary>
    /// <returns>Quantidade de registros excluídos</returns>
    public async Task<long> funcReleaseAsync(List<Event> pDocList)
    {
      if (pDocList.Count <= 0)
      {
        return 0;
      }

      // Event tasks are matched by the composite key Chave-tpEvento-nSeqEvento. For example, key K
      // with type T and sequence 1 gives K-T-1. Only rows whose DocKey was stored in that same
      // form are released.
      var varKeyList = (from r in pDocList
                        select r.Chave + "-" + r.tpEvento + "-" + r.nSeqEvento).Distinct().ToList();

      var varSql = funcGetSqlIn("DocKey", varKeyList);
      _clsBuffer = new TaskAction();

      var result = await funcDeleteByFilterAsync(varSql);

      return result;
    }
    //---------------------------------------------------------------------------
  }
  //---------------------------------------------------------------------------
}
