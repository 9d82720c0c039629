/*
 * Defines the contract each database engine class fulfils: opening, testing and closing a
 * connection; maintenance such as reindex, shrink, backup and size queries; blob storage keyed by
 * table and key column; SQL text builders for paging; and query and execute methods, both raw and
 * through object mapping. The enums and the event delegate that go with it live here too. Because
 * it extends IDisposable, callers can release an engine's connection with a using block.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using util.fiscal.io;
using System.IO;
using static data.fiscal.io.clsAbsEngineer;

namespace data.fiscal.io
{
    #region Interface
    public interface intDatabase : IDisposable
    {
        event EventDataBaseHandler EventZalnolixManager;
        Task<clsReturn> funcOpenAsync();
        Task<clsReturn> funcTestConAsync();
        Task<clsReturn> funcCloseAsync();
        Task<clsReturn> funcDatabaseReIndexAsync(List<clsZalnolixTableItemModel> pTableList = null);
        Task<clsReturn> funcDatabaseShrinkAsync(bool pReindex = false);
        Task<long> funcGetZalnolixSizeAsync();
        Task<List<clsZalnolixTableItemModel>> funcGetTablesAsync();
        Task<List<clsZalnolixTableRowSizeModel>> funcGetTableRowSizeAsync();
        Task<bool> funcIsZalnolixExistAsync();
        void funcClearAllPools();
        string funcGetCreationDate();
        double funcGetFileSizeInMegaBytes();
        Task<bool> funcHasIgnoreDuplicAsync();
        /// <summary>
        /// In the OLE DB engine, the table name has no effect and the answer is always true.
        /// </summary>
        Task<bool> funcHasIgnoreDuplicAsync(string pTableName);
        string funcGetZalnolixType();
        bool funcIsLocalZalnolix();
        bool funcHasPagination();
        string funcGetZalnolixName();
        string funcGetZalnolixGuid();
        Task<bool> funcExistBinaryAsync(string pTableName, string pKeyName, string pKeyValue);
        Task<MemoryStream> funcGetBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin);
        Task<MemoryStream> funcGetBinaryBySelectAsync(string pSqlSelect, string pFieldBin);
        Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream);
        Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldBin, MemoryStream pMemoryStream);
        Task<int> funcInsertBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream);
        Task<int> funcUpdateBinaryAsync(string pTableName, string pKeyName, string pKeyValue, string pFieldName, string pFieldValue, string pFieldBin, MemoryStream pMemoryStream);
        Task<clsReturn> funcCreateDataBaseAsync();
        Task<clsReturn> funcCreateAdminUserAsync();
        Task<clsReturn> funcDeleteDataBaseAsync();
        Task<clsReturn> funcInitializeAsync(bool pHardInit, bool pRunFixer = false);
        Task<clsReturn> funcBackupDataAsync();
        /// <summary>
        /// The generic form builds paged SQL from a filter, an order and an optional object type or
        /// table name. The non-generic form wraps complete SQL. Page size and start default to 0 in
        /// both.
        /// </summary>
        string funcGetSqlPage<T>(string pFilter, string pOrder, long pPageSize = 0, long pStart = 0, Type pObjType = null, string pTableName = null, string pSelect = "*");
        string funcGetSqlPage(string pSqlFull, long pPageSize = 0, long pStart = 0);

        Task<object> funcEscalarAsync(string pStringSql);
        Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql);
        Task<DbDataReader> funcGetDataReaderAsync(string pStringSql);
        /// <summary>
        /// Synchronous counterpart of funcGetDataReaderAsync; in both, the returned reader belongs
        /// to the caller, who must dispose it.
        /// </summary>
        DbDataReader funcGetDataReader(string pStringSql);
        Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql, Dictionary<string, Object> pParamList);

        Task<int> funcExecuteNonQueryAsync(string pStringSql);
        /// <summary>
        /// For the OLE DB engine, list order must follow placeholder order, because binding is
        /// positional.
        /// </summary>
        Task<int> funcExecuteNonQueryAsync(string pStringSql, List<clsObjectType> pParamList);
        Task<int> funcExecuteAsync(string pStringSql, Object pObjectList);
        
    }
    #endregion

    #region Enumerators
    /// <summary>
    /// No explicit values, so members number 0 through 6 in declaration order; inserting or
    /// reordering members changes the numbers of those after it.
    /// </summary>
    public enum enStorageType
    {
        Dados_Mestre,
        Dados_Temporarios,
        Dados_Siscomex,
        Documentos_Fiscais,
        Controle_Processos,
        Auditor_Fiscal,
        Dados_Binarios
    }

    /// <summary>
    /// enSyncType and enChangeType have the same members in the same order but are separate types;
    /// converting between them needs a cast, which maps by number.
    /// </summary>
    public enum enSyncType
    {
        INSERT,
        UPDATE,
        DELETE
    }

    public enum enChangeType
    {
        INSERT,
        UPDATE,
        DELETE
    }
    #endregion

    #region Delegates
    /// <summary>
    /// Standard sender-plus-arguments event shape, used by EventZalnolixManager.
    /// </summary>
    public delegate void EventDataBaseHandler(object sender, EventDataBaseEventArgs e);
    #endregion
}
