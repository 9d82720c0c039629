/*
 * Provides the shared base for database engines. Derived classes supply the provider primitives
 * for open, close, query and execute, and this base builds dialect-specific paged SELECT text,
 * retries failed SQL commands and brings a schema up to date from an XML script. Initialisation
 * runs funcInitializeAsync, then funcExecuteScriptAsync, which loads the embedded or saved script
 * and evaluates each record's check queries through funcQueryAsync. It then rewrites the chosen
 * statement with funcReplace and executes it, deferring CREATE INDEX statements on non-admin runs.
 * Progress is reported through EventZalnolixManager, and completion is recorded by saving the
 * script to disk and by updating a parameter row named after that file.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using util.fiscal.io;

namespace data.fiscal.io{
    /// <summary>
    /// Dialect branches compare _ZalnolixType against keys such as SQLSERVER, SQLSRVLOC, SQLLITE,
    /// ORACLE, POSTGRESQL, MYSQL, SYBASE, FIREBIRD and ODBCCON. An unmatched or empty value falls
    /// through to generic LIMIT/OFFSET paging and to the dialect-neutral steps of funcReplace.
    /// </summary>
    public abstract class clsAbsEngineer
    {

        /// <summary>
        /// The empty default keeps this non-null, which matters because funcReplace,
        /// funcGetSqlStrAsync and funcGetChecker call ToUpper on it directly.
        /// </summary>
        protected string _ZalnolixType =  string.Empty ;
        /// <summary>
        /// Database name that funcReplace substitutes for the ##DBANAME## placeholder in script
        /// statements.
        /// </summary>
        protected string _ZalnolixName =  string.Empty ;
        /// <summary>
        /// Read only when the type is ODBCCON: a dialect string containing SQL SERVER, in any case,
        /// makes both funcGetSqlPage overloads use SQL Server paging.
        /// </summary>
        protected string _ZalnolixDialect =  string.Empty ;
        /// <summary>
        /// Passed to clsFileManager to locate the on-disk copy of the initialisation script for
        /// this database.
        /// </summary>
        protected string _ZalnolixGuid =  string.Empty ;
        protected string _ConString =  string.Empty ;

        /// <summary>
        /// Holds the last local database path resolved by funcGetSqlLiteFile or
        /// funcGetSqlSrvLocFile, and both of them write to it.
        /// </summary>
        private string _SqlLiteFilePath =  string.Empty ;
        protected clsAbsEngineer() { }

       #region Abstract Methods 

        /// <summary>
        /// The base uses these provider primitives as follows. funcEscalarAsync reads the
        /// script-done count, funcQueryAsync&lt;Object&gt; evaluates script checks and
        /// funcExecuteNonQueryAsync runs script statements. funcOpenAsync and funcCloseAsync back
        /// funcTestConAsync, and funcHasPagination chooses between OFFSET/FETCH and a ROW_NUMBER
        /// wrapper on SQL Server.
        /// </summary>
        public abstract  Task<object> funcEscalarAsync(string pStringSql);
        public abstract Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql );
        public abstract Task<IEnumerable<T>> funcQueryAsync<T>(string pStringSql,Dictionary<string,object> pParamList);
        public abstract Task<int> funcExecuteNonQueryAsync(string pStringSql );
        public abstract Task<int> funcExecuteNonQueryAsync(string pStringSql ,  List<clsObjectType> pParamList);
        public abstract Task<int> funcExecuteAsync(string pStringSql ,Object pObjectList);
        public abstract Task<clsReturn> funcCloseAsync();
        public abstract  Task<clsReturn> funcOpenAsync();
        /// <summary>
        /// Called by funcHandleSqlException when an error message is classified as corruption; a
        /// result without errors lets the failed command be tried again.
        /// </summary>
        protected  abstract Task<clsReturn> funcRecoveryDataAsync();
        public abstract Task<DbDataReader> funcGetDataReaderAsync(string pStringSql );
        public abstract DbDataReader funcGetDataReader(string pStringSql );
        public abstract bool funcHasPagination();
        #endregion
        
        #region Events
        /// <summary>
        /// Raised once per script record during funcExecuteScriptAsync, always with the same args
        /// instance, whose TaskPoint climbs toward TaskCount.
        /// </summary>
        public event EventDataBaseHandler EventZalnolixManager;

        public virtual void OnEventZalnolixManager(EventDataBaseEventArgs e) {
            // The delegate is copied to a local first, so a subscriber removed on another thread
            // between the null check and the call cannot cause a null invocation.
            EventDataBaseHandler handler = EventZalnolixManager;
            handler?.Invoke( this , e );
        }

        private void funcEventZalnolixManager(object sender, EventDataBaseEventArgs e)
        {
            OnEventZalnolixManager(e);
        }
         #endregion

        /// <summary>
        /// Static, so its single permit is shared by every instance of every derived engine.
        /// </summary>
        protected static SemaphoreSlim varSemaphoreSlim = new SemaphoreSlim(1);
        #region Database Helpers

        /// <summary>
        /// Static three-state flag shared by all engines. funcReplace appends ON CONFLICT DO
        /// NOTHING to PostgreSQL INSERT statements only when it is exactly true, so null and false
        /// behave alike.
        /// </summary>
        public static bool? _HasIgnoreDuplicateKey = null;
        /// <summary>
        /// Size figures for one storage category. Every property is a value type or a string, so
        /// the memberwise copy in GetClone yields a fully independent object.
        /// </summary>
        public class clsZalnolixCategorySizeModel:ICloneable
        {
            public  enStorageType CatIdent {get;set;}
            public  string Category {get;set;}
            public  string CateDesc {get;set;}
            public  decimal CateSize {get;set;}
            public  decimal CatePerc {get;set;}
            public  bool CatLock {get;set;}
            public clsZalnolixCategorySizeModel GetClone() {
                return (clsZalnolixCategorySizeModel)this.MemberwiseClone();
            }

            object ICloneable.Clone()
            {
                return (clsZalnolixCategorySizeModel)this.MemberwiseClone();
            }
        }

        /// <summary>
        /// Row and size figures for one table. Cloning also copies Category, so changing the
        /// clone's category never alters the original's.
        /// </summary>
        public class clsZalnolixTableRowSizeModel : ICloneable
        {
            public  string TableName {get;set;}
            public  long TableRows {get;set;}
            public  decimal TableSize {get;set;}
            public  clsZalnolixCategorySizeModel Category {get;set;}
            public clsZalnolixTableRowSizeModel GetClone()
            {
                clsZalnolixTableRowSizeModel newObj = (clsZalnolixTableRowSizeModel)this.MemberwiseClone();
                if(this.Category != null) {
                    newObj.Category = this.Category.GetClone();
                }
                return newObj;
            }

            object ICloneable.Clone()
            {
                clsZalnolixTableRowSizeModel newObj = (clsZalnolixTableRowSizeModel)this.MemberwiseClone();
                if(this.Category != null) {
                    newObj.Category = this.Category.GetClone();
                }
                return newObj;
            }
        }

        public class clsZalnolixTableItemModel {
            public  string TableName {get;set;}
        }

        public class clsZalnolixIndexItemModel {
            public  string IndexName {get;set;}
        }
        /// <summary>
        /// The admin, backup, table-list, reindex, shrink and size helpers here return new empty
        /// results without touching the database. They are not virtual, so a derived class can only
        /// hide them with new.
        /// </summary>
        public  async Task<clsReturn> funcCreateAdminUserAsync() {
            return new clsReturn();
        }
        public  async Task<clsReturn> funcBackupDataAsync() {
            return new clsReturn();
        }
        public  async Task<List<clsZalnolixTableItemModel>> funcGetTablesAsync() {
            var varList = new List<clsZalnolixTableItemModel>();
            return varList;
        }

        public  async Task<clsReturn> funcDatabaseReIndexAsync(List<clsZalnolixTableItemModel> pTableList = null) {
            return new clsReturn();
        }

        public  async Task<clsReturn> funcDatabaseShrinkAsync(bool pReindex = false) {
            return new clsReturn();
        }

        public  async Task<long> funcGetZalnolixSizeAsync() {
            return 00;
        }
 

        public  async Task<List<clsZalnolixTableRowSizeModel>> funcGetTableRowSizeAsync() {
            return new List<clsZalnolixTableRowSizeModel>();
        }

        /// <summary>
        /// Does nothing in the base; an engine that keeps connection pools can override it.
        /// </summary>
        public virtual void funcClearAllPools() {
        }
        #endregion


        public  string funcGetZalnolixType() { return _ZalnolixType; }
        public  string funcGetZalnolixName() { return _ZalnolixName; }
        public  string funcGetZalnolixGuid() { return _ZalnolixGuid; }

        /// <summary>
        /// Succeeds only if both open and close succeed. When opening fails, that result is
        /// returned at once and no close is attempted.
        /// </summary>
        public  async Task<clsReturn> funcTestConAsync() {
            var varReturn = await funcOpenAsync();
            if(varReturn.HasError) {
                return varReturn;
            }
            varReturn = await funcCloseAsync();
            return varReturn;
        }

        /// <summary>
        /// Returns the member's own DescriptionAttribute text, ignoring inherited attributes, or
        /// the member name when there is none, always lower-cased. A null member yields null.
        /// Example: a property ItemCode marked [Description("ITEM_CD")] gives item_cd.
        /// </summary>
        protected string GetDescriptionFromAttribute(MemberInfo member) {
            if(member==null ) { return null ;}
            var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(member, typeof(DescriptionAttribute), false);
            return (attribute?.Description ?? member.Name).ToLower() ;
        }

        /// <summary>
        /// Decides what a failed attempt in funcRunSqlActionAsync does next: returning normally
        /// means retry, and throwing ends the loop. The compiler fills in the caller file, line and
        /// member, which are used only in messages.
        /// </summary>
        protected async Task funcHandleSqlException(Exception varException,string varQuery ,int varCounter,[CallerFilePath] string filePath = "",[CallerLineNumber] int lineNumber = 0,[CallerMemberName] string memberName = "") {
            string varMessage = clsFunction.funcGetExceptionMessage("",varException).ToUpper() ;
            // A counter above three stops retrying whatever the error kind. funcRunSqlActionAsync
            // adds two per failure, so the second failure, with counter 4, always ends here.
            if(varCounter > 3 ) {
                throw new Exception(string.Format("Error in SQL Command {0} on function {1} on {2} on file {3}",varQuery, memberName,lineNumber,filePath),varException);
            }
            // Corruption triggers the engine's recovery. If recovery reports no error the method
            // returns and the command is retried; otherwise the original message and the recovery
            // messages are thrown together.
            if(clsFunction.funcIsCorrupted(varMessage)) {
                var varRecoveryReturn = await funcRecoveryDataAsync() ;
                if(!varRecoveryReturn.HasError) { return ; }
                varMessage = varMessage + string.Format("Error in SQL Command {0} on function {1} on {2} on file {3}.",varQuery,memberName,lineNumber,filePath);
                varMessage = varMessage +"Error on Recovery : " + varRecoveryReturn.funcGetAllMessageResult(true) ;
                throw new Exception(varMessage,varException);
            }

            // Deadlocks and timeouts are treated as transient: wait three seconds, then return so
            // the caller tries again.
            if (clsFunction.funcIsDeadLock(varMessage) || clsFunction.funcIsTimeOut(varMessage) ) {
                await Task.Delay(3000);
                return;
            }
            // Any other error is thrown at once without a retry.
            throw new Exception("Error in SQL Command " + varQuery,varException);
        }

        /// <summary>
        /// Runs actionToExecute and retries through funcHandleSqlException. Trace: the first
        /// failure raises varCounter to 2, so a deadlock or timeout waits 3 s and the action runs
        /// again. A second failure raises it to 4 and throws, so the action runs at most twice.
        /// </summary>
        protected  async Task<T> funcRunSqlActionAsync<T>(string query
                                        ,Func<Task<T>> actionToExecute 
                                        ,bool dealWithDuplicate=false
                                        ,[CallerFilePath] string filePath = ""
                                        ,[CallerLineNumber] int lineNumber = 0
                                        ,[CallerMemberName] string memberName = "") {
            int varCounter = 0;
            try {
                while(true) {
                    try {
                        return await actionToExecute();
                    } catch (Exception varException) {
                        string varMessage = clsFunction.funcGetExceptionMessage("",varException).ToUpper() ;
                        varCounter += 1 ;
                        // With dealWithDuplicate set, a duplicate-key error counts as success and
                        // yields default(T): 0 for int, null for reference types.
                        if(dealWithDuplicate) {
                            if(clsFunction.funcIsDuplicKey(varMessage)) {
                                return default(T);
                            }
                        }

                        varCounter += 1;
                        await funcHandleSqlException(varException,query,varCounter,filePath, lineNumber, memberName);
                    }
                }
            }
            catch (Exception erro) {
                // Every exception leaving the loop, including the one at the retry limit, is
                // wrapped once more with the query text.
                throw new Exception("Erro on RunSqlAction " + query, erro);
            }
            return default(T);
        }

        /// <summary>
        /// Adds the SQL Server WITH(NOLOCK) table hint to simple SELECTs so they read without
        /// shared locks. Other dialects and non-SELECT text come back unchanged. So does text that
        /// already holds the hint or that contains COUNT or JOIN anywhere, in any case, although
        /// SQL Server text is still trimmed.
        /// </summary>
        protected string funcHandleSelectNoLockStatement(string pZalnolixType,string pSqlString) {
            if(!clsFunction.IsEqual(pZalnolixType,"SQLSERVER","SQLSRVLOC",false)) {
                return pSqlString;
            }
            pSqlString = pSqlString.Trim();
            if (!pSqlString.ToUpper().StartsWith("SELECT")) {
                return pSqlString ;
            }
            if(pSqlString.ToUpper().Contains("WITH(NOLOCK)")) {
                return pSqlString ;
            }
            if(pSqlString.ToUpper().Contains("COUNT")) {
                return pSqlString ;
            }
            if(pSqlString.ToUpper().Contains("JOIN")) {
                return pSqlString ;
            }
            // The hint goes just before WHERE, trying the three exact casings in turn. Replace
            // changes every occurrence, so a nested WHERE is hinted too. Example: SELECT * FROM
            // item WHERE id=1 becomes SELECT * FROM item  WITH(NOLOCK) WHERE  id=1.
            if (pSqlString.Contains("WHERE")) {
                // Substituindo "WHERE" preservando a capitalização restante
                pSqlString = pSqlString.Replace("WHERE", " WITH(NOLOCK) WHERE "); // Todos maiúsculas
            } else if (pSqlString.Contains("Where")) {
                pSqlString = pSqlString.Replace("Where", " WITH(NOLOCK) Where "); // Somente a primeira letra maiúscula
            } else if (pSqlString.Contains("where")) {
                pSqlString = pSqlString.Replace("where", " WITH(NOLOCK) where ");
            } else if(!pSqlString.ToUpper().Contains("WHERE")) {
                // Reached only when no WHERE exists in any casing. The hint is placed before
                // GROUP, otherwise before ORDER, otherwise appended at the end.
                pSqlString = pSqlString.Trim();
                if (pSqlString.Contains(" GROUP ")) {
                    pSqlString = pSqlString.Replace(" GROUP ", " WITH(NOLOCK) GROUP "); 
                } else if (pSqlString.Contains(" Group ")) {
                    pSqlString = pSqlString.Replace(" Group ", " WITH(NOLOCK) Group "); 
                } else if (pSqlString.Contains(" group ")) {
                    pSqlString = pSqlString.Replace(" group ", " WITH(NOLOCK) group "); 
                } else if (pSqlString.Contains(" ORDER ")) {
                    pSqlString = pSqlString.Replace(" ORDER ", " WITH(NOLOCK) ORDER "); 
                } else if (pSqlString.Contains(" Order ")) {
                    pSqlString = pSqlString.Replace(" Order ", " WITH(NOLOCK) Order "); 
                } else if (pSqlString.Contains(" order ")) {
                    pSqlString = pSqlString.Replace(" order ", " WITH(NOLOCK) order "); 
                } else if(pSqlString.EndsWith(";")) {
                    // A trailing semicolon is dropped before appending: SELECT * FROM item;
                    // becomes SELECT * FROM item WITH(NOLOCK).
                    pSqlString = pSqlString.Substring(0,pSqlString.Length - 1) + " WITH(NOLOCK)";
                } else {
                    pSqlString = pSqlString + " WITH(NOLOCK)";
                }
            } else {
                // A WHERE in a mixed casing such as wHere leaves the query unchanged.
                return pSqlString ;
            }
            return pSqlString;
        }


        /// <summary>
        /// Builds a paged SELECT for one table. The table is pTableName if given, else pObjType's
        /// name, else T's name, and is always lower-cased. pFilter and pOrder are inserted verbatim
        /// after WHERE and ORDER BY. A pPageSize of 0 disables the dialect-specific paging
        /// branches.
        /// </summary>
        public  string funcGetSqlPage<T>(string pFilter,string pOrder,long pPageSize=0,long pStart=0,Type pObjType=null,string pTableName =null,string pSelect="*")
        {
            string varQueryCommand  ;
            string varZalnolixType = _ZalnolixType;
            // An ODBC connection whose dialect string mentions SQL SERVER is paged with SQL Server
            // syntax.
            if(clsFunction.IsEqual(varZalnolixType, "ODBCCON")) {
                if(this._ZalnolixDialect.ToUpper().Contains("SQL SERVER")) {
                    varZalnolixType = "SQLSERVER";
                }
            }
            string varTableName = clsFunction.IsEmpty(pTableName) ? null : pTableName ;
            if(pObjType != null) {
                varTableName = varTableName ?? pObjType.Name.ToLower();
            } else {
                varTableName = varTableName ?? typeof(T).Name.ToLower() ;
            }
            varTableName = varTableName.ToLower();
            pFilter = clsFunction.funcGetValue(pFilter,"") ;
            // Oracle treats '' as NULL, so comparisons with '' are rewritten to compare with a
            // single space. This happens only when the filter mentions NULL or null.
            if(clsFunction.IsEqual(varZalnolixType,"ORACLE")) {
                if(pFilter.Contains("NULL") || pFilter.Contains("null")) {
                    pFilter = pFilter.Replace("<> ''","<> ' '").Replace("<>''","<> ' '");
                    pFilter = pFilter.Replace("= ''","= ' '").Replace("=''","= ' '");
                }
            }
            varQueryCommand = "SELECT " + pSelect + " FROM " + varTableName ;
            if(!clsFunction.IsEmpty(pFilter)) {
                varQueryCommand = varQueryCommand + " WHERE " + pFilter ;
            }
            if(!clsFunction.IsEmpty(pOrder)) {
                varQueryCommand = varQueryCommand + " ORDER BY " + pOrder ;
            }

            // Oracle nests the query twice around ROWNUM. Example: pStart 20 and pPageSize 10 keep
            // ROWNUM <= 30 inside and rnum > 20 outside, giving rows 21 to 30. With pSelect * the
            // extra rnum column is returned as well.
            if(clsFunction.IsEqual(varZalnolixType,"ORACLE")  &&  pPageSize > 0 ) {
                varQueryCommand = "SELECT " + pSelect + " FROM ( SELECT a.*, ROWNUM rnum " ;
                varQueryCommand = varQueryCommand + " FROM ( SELECT * FROM " + varTableName.ToLower();
                if(!clsFunction.IsEmpty(pFilter)) {
                    varQueryCommand = varQueryCommand + " WHERE " + pFilter ;
                }
                if(!clsFunction.IsEmpty(pOrder)) {
                    varQueryCommand = varQueryCommand + " Order By " + pOrder ;
                }
                varQueryCommand = varQueryCommand + $") a WHERE ROWNUM <= {pStart+pPageSize}";
                varQueryCommand += $") WHERE rnum > {pStart}";
            } else if(clsFunction.IsEqual(varZalnolixType,"SQLSERVER","SQLSRVLOC",false)  &&  pPageSize > 0 ) {
                if (pStart <= 0) {
                    // The first page uses TOP, as in SELECT TOP 10  * FROM item. Replace affects
                    // every SELECT in the text, including any inside pSelect or pFilter.
                    varQueryCommand = varQueryCommand.Replace("SELECT","SELECT TOP " + pPageSize + " ");
                } else {
                    if(funcHasPagination()) {
                        // SQL Server accepts OFFSET/FETCH only after ORDER BY, so this path needs
                        // pOrder.
                        varQueryCommand = varQueryCommand + $" OFFSET {pStart} ROWS FETCH NEXT {pPageSize} ROWS ONLY ";
                    } else {
                        // Without OFFSET support, rows are numbered in a CTE and a BETWEEN range
                        // is picked: pStart 20 and pPageSize 10 select ROWNUM 21 to 30. The OVER
                        // clause is emitted only when pOrder is given.
                        varQueryCommand = " WITH SQLSOURCE AS ( SELECT " + pSelect + ", ROW_NUMBER() ";
                        if(!clsFunction.IsEmpty(pOrder)) {
                            varQueryCommand = varQueryCommand + " OVER ( ORDER BY " + pOrder + " ) ";
                        }
                        varQueryCommand = varQueryCommand + " AS ROWNUM FROM " + varTableName.ToLower();
                        if(!clsFunction.IsEmpty(pFilter)) {
                            varQueryCommand = varQueryCommand + " WHERE " + pFilter ;
                        }
                        varQueryCommand = varQueryCommand + " ) SELECT " + pSelect + " FROM SQLSOURCE WHERE ROWNUM " ;
                        varQueryCommand = varQueryCommand + $" BETWEEN {pStart+1} AND {pStart+pPageSize}" ;
                    }
                }
            } else if(clsFunction.IsEqual(varZalnolixType,"SYBASE")  &&  pPageSize > 0 ) {
                // Both replacements target the same keyword, and the second puts TOP in front of
                // the first's START AT. pStart 20 and pPageSize 10 yield SELECT TOP 10  START AT
                // 21, the order Sybase expects.
                if(pStart > 0) {
                    varQueryCommand = varQueryCommand.Replace("SELECT",$"SELECT START AT {pStart+1} ");;
                }
                if(pPageSize > 0) {
                    varQueryCommand = varQueryCommand.Replace("SELECT",$"SELECT TOP {pPageSize} ");;
                }
            } else if(clsFunction.IsEqual(varZalnolixType,"FIREBIRD")  &&  pPageSize > 0 ) {
                // Same layering as Sybase: SKIP is inserted first and FIRST is then placed before
                // it, as in SELECT FIRST 10  SKIP 20.
                if(pStart > 0) {
                    varQueryCommand = varQueryCommand.Replace("SELECT",$"SELECT SKIP {pStart} ");;
                }
                varQueryCommand = varQueryCommand.Replace("SELECT",$"SELECT FIRST {pPageSize} ");
            } else {
                // Reached by every other dialect, and by any dialect when pPageSize is 0. LIMIT
                // appears only for a positive page size and OFFSET only for a positive start.
                if(pPageSize > 0 ) {
                    varQueryCommand = varQueryCommand + $" LIMIT {pPageSize}" ;
                }
                if(pStart > 0 ) {
                    varQueryCommand = varQueryCommand + $" OFFSET {pStart}" ;
                }
            }

            return varQueryCommand;
        }

        /// <summary>
        /// Pages an already complete statement using the same dialect rules as the generic
        /// overload, wrapping or rewriting pSqlFull instead of building it from parts.
        /// </summary>
        public  string funcGetSqlPage(string pSqlFull,long pPageSize=0,long pStart=0) {
            string varQueryCommand  ;
            string varZalnolixType = _ZalnolixType;
            if(clsFunction.IsEqual(varZalnolixType, "ODBCCON")) {
                if(this._ZalnolixDialect.ToUpper().Contains("SQL SERVER")) {
                    varZalnolixType = "SQLSERVER";
                }
            }

            pSqlFull = clsFunction.funcGetValue(pSqlFull,"") ;
            // Only Select and select are normalised, so the later SELECT replacements find the
            // keyword; other casings such as SeLeCt stay as they are.
            pSqlFull = pSqlFull.Replace("Select","SELECT").Replace("select","SELECT");
            if(clsFunction.IsEqual(varZalnolixType,"ORACLE")) {
                if(pSqlFull.Contains("NULL") || pSqlFull.Contains("null")) {
                    pSqlFull = pSqlFull.Replace("<> ''","<> ' '").Replace("<>''","<> ' '");
                    pSqlFull = pSqlFull.Replace("= ''","= ' '").Replace("=''","= ' '");
                }
            }
            // Example: pStart 40 and pPageSize 20 wrap the query so that ROWNUM <= 60 applies
            // inside and rnum > 40 outside, returning rows 41 to 60.
            if(clsFunction.IsEqual(varZalnolixType,"ORACLE")  &&  pPageSize > 0 ) {
                string varSql =  pSqlFull;
                string varSql1 = $"SELECT a.*, ROWNUM rnum FROM ( {varSql} ) a WHERE ROWNUM <= {pStart+pPageSize}";
                pSqlFull = $"SELECT * FROM ( {varSql1} ) WHERE rnum > {pStart}";
            } else if(clsFunction.IsEqual(varZalnolixType,"SQLSERVER","SQLSRVLOC",false)  &&  pPageSize > 0 ) {
                if (pStart <= 0) {
                    pSqlFull = pSqlFull.Replace("SELECT","SELECT TOP " + pPageSize + " ");
                } else {
                    // When funcHasPagination is false and pStart is positive, the statement is
                    // returned without any paging clause.
                    if(funcHasPagination()) {
                        pSqlFull = pSqlFull + $" OFFSET {pStart} ROWS FETCH NEXT {pPageSize} ROWS ONLY ";
                    }
                }            
            } else if(clsFunction.IsEqual(varZalnolixType,"SYBASE")  &&  pPageSize > 0 ) {
                if(pStart > 0) {
                    pSqlFull = pSqlFull.Replace("SELECT",$"SELECT START AT {pStart+1} ");;
                }
                if(pPageSize > 0) {
                    pSqlFull = pSqlFull.Replace("SELECT",$"SELECT TOP {pPageSize} ");;
                }
            } else if(clsFunction.IsEqual(varZalnolixType,"FIREBIRD")  &&  pPageSize > 0 ) {
                if(pStart > 0) {
                    pSqlFull = pSqlFull.Replace("SELECT",$"SELECT SKIP {pStart} ");;
                }
                pSqlFull = pSqlFull.Replace("SELECT",$"SELECT FIRST {pPageSize} ");
            } else {
                if(pPageSize > 0 ) {
                    pSqlFull = pSqlFull + $" LIMIT {pPageSize}" ;
                }
                if(pStart > 0 ) {
                    pSqlFull = pSqlFull + $" OFFSET {pStart}" ;
                }
            }
            return pSqlFull ;
        }


        /// <summary>
        /// Asks clsFileManager for the SQLite database path on every call and stores it in
        /// _SqlLiteFilePath.
        /// </summary>
        protected string funcGetSqlLiteFile() {
            _SqlLiteFilePath = new clsFileManager().funcGetSqlLiteZalnolixName();
            return _SqlLiteFilePath;
        }


        /// <summary>
        /// Same as funcGetSqlLiteFile but for the local SQL Server file, and it overwrites the same
        /// field.
        /// </summary>
        protected string funcGetSqlSrvLocFile() {
            _SqlLiteFilePath = new clsFileManager().funcGetSqlSrvLocZalnolixName();
            return _SqlLiteFilePath;
        }

        /// <summary>
        /// Entry point for schema setup. pHardInit forces the script to run even when it is
        /// recorded as done. pRunFixer runs the saved on-disk script without saving or marking it
        /// again. Exceptions escaping funcExecuteScriptAsync become an error message with code 9999
        /// instead of propagating.
        /// </summary>
        public  async Task<clsReturn> funcInitializeAsync(bool pHardInit,bool pRunFixer=false)
        {
            clsReturn varclsReturnFunc = new clsReturn();            
            try {
                varclsReturnFunc = await funcExecuteScriptAsync(pHardInit,pRunFixer);                
            }
            catch (Exception erro)
            {
                string varMessageError = "Erro ao inicializar o banco de dados. Mensagem : " + erro.Message ;
                varclsReturnFunc.AddMessage(new clsMessage("E","9999",varMessageError,erro));
            }
            return varclsReturnFunc;
        }


        /// <summary>
        /// Reports as yyyy-MM-dd when the local database was created. It uses the creation time of
        /// the SQLite or local SQL Server file, else the data folder's, else today. Any other type
        /// leaves the path empty, funcGetFileInfo then returns null, and the folder date is used.
        /// </summary>
        public  string funcGetCreationDate() {
            clsFileManager varFileManager = new clsFileManager();
            string repDate = string.Empty;
            try {
                string varFilePath = string.Empty;
                string varFolderPath = string.Empty;
                if(clsFunction.IsEqual(this._ZalnolixType,"SQLLITE")) {
                    varFilePath =  funcGetSqlLiteFile();
                } else if (clsFunction.IsEqual(this._ZalnolixType,"SQLSRVLOC")) {
                    varFilePath =  funcGetSqlSrvLocFile();
                }
                varFolderPath = varFileManager.funcGetFolderPath("");
                FileInfo varFileInfo = funcGetFileInfo(varFilePath);
                DirectoryInfo varDirectoryInfo = funcGetDirectoryInfo(varFolderPath);
                if(varFileInfo != null && varFileInfo.Exists) {
                    repDate = varFileInfo.CreationTime.ToString("yyyy-MM-dd");
                } else if (varDirectoryInfo != null && varDirectoryInfo.Exists) {
                    repDate = varDirectoryInfo.CreationTime.ToString("yyyy-MM-dd");
                } else {
                    repDate = DateTime.Now.ToString("yyyy-MM-dd");
                }
            } catch (Exception ) {
                repDate =  DateTime.Now.ToString("yyyy-MM-dd");
            }
            return repDate ;
        }


        /// <summary>
        /// Always measures the SQLite file, whatever the engine type. file.Length / 1024 is integer
        /// division, so bytes are cut to whole kilobytes before the second division: 3,500,000
        /// bytes becomes 3417 KB, then about 3.337 MB.
        /// </summary>
        public  double funcGetFileSizeInMegaBytes() {
            double varReturn = 0;
            try {
                FileInfo file = new FileInfo( this.funcGetSqlLiteFile() );
                if(file.Exists) {
                    varReturn = file.Length / 1024   ;
                    varReturn = varReturn / 1024  ;
                } else {
                    varReturn = 0;
                }
            } catch (Exception ) {
                varReturn  =  0;
            }
            return varReturn;
        }

        /// <summary>
        /// Private single-argument overload used by the script runner, delegating to
        /// funcExecuteNonQueryAsync.
        /// </summary>
        private async  Task<int> funcExecuteAsync(string pSQL){
            return await funcExecuteNonQueryAsync(pSQL);
        }

        /// <summary>
        /// Runs the deferred CREATE INDEX statements in list order and returns the sum of their
        /// reported counts; a null list returns 0. A failing statement throws and skips the rest.
        /// </summary>
        private async  Task<int>  funcCreateIndexListAsync(List<string>  pSqlList) {
             int varReturnFunc = 0;
            if (pSqlList == null) {
                return varReturnFunc;
            }
            foreach (var varItemSql in pSqlList) {
                var ret =  await funcExecuteNonQueryAsync(varItemSql);
                varReturnFunc += ret;
            }
            return varReturnFunc;
        }
        /// <summary>
        /// True when the check query yields at least one row. Only the first row is reached, and
        /// its value is ignored.
        /// </summary>
        private async Task<bool> funcCheckItmAsync(string pSQL) {
            bool varReturn = false;
            var retSql  = await this.funcQueryAsync<Object>(pSQL);
            foreach (object itmSql in retSql ) {
                varReturn = true;
                break;
            }        
            return varReturn;
        }

        /// <summary>
        /// A script counts as done when the parameter table has a row whose Code equals the
        /// script's file name, with the directory ignored. Any failure, such as a missing parameter
        /// table, reads as not done.
        /// </summary>
        private async Task<bool> funcGetScriptDoneAsync(string pFilePath ) {
            int varRegistros = 0;
            try {
                FileInfo fileInfo = new FileInfo(pFilePath);                
                String pSQL = "SELECT COUNT(*) FROM parameter "
                             + " WHERE Code = '" + fileInfo.Name + "'" ;
                object objFind = await funcEscalarAsync(pSQL);
                // The count may arrive as null or DBNull; both are treated as zero.
                if(objFind==null) {
                    varRegistros = 0;
                } else if(Convert.IsDBNull(objFind)) {
                    varRegistros = 0;
                } else {
                    varRegistros =  Convert.ToInt32(objFind);
                }
            } catch  {
                varRegistros = 0;
            }
            return varRegistros > 0 ;
        }

        /// <summary>
        /// Marks the script done by setting the value of that parameter row to the file name. The
        /// affected-row count is not checked, so it returns true even when no row matches; only an
        /// exception gives false.
        /// </summary>
        private async Task<bool> funcSetScriptDoneAsync(string pFilePath ) {
            bool varReturn = false;
            try {
                FileInfo fileInfo = new FileInfo(pFilePath);                
                String varSQL = " UPDATE parameter" 
                             + " SET value = '" + fileInfo.Name + "' "
                             + " WHERE code = '" + fileInfo.Name + "'" ;

                await funcExecuteNonQueryAsync(varSQL);            
               varReturn= true;
            } catch  {
                varReturn  = false;
            }
            return varReturn;
        }
        /// <summary>
        /// Applies the XML script record by record. A record runs its sqlst statement only when
        /// every check matches, so a record with no checks never runs.
        /// </summary>
        protected async Task<clsReturn> funcExecuteScriptAsync(bool pHardInit,bool pRunFixer=false)
        {
            clsReturn varclsReturnFunc = new clsReturn();
            clsXmlHelper varFuncHelper = new clsXmlHelper();
            clsFileManager varFileManager = new clsFileManager();
            List<string> varIndexStrList = new List<string>();
            
            // setup inicial do banco de dados no SQLLite
            string varSqlScriptFilePath = varFileManager.funcGetSqlScriptFilePath(_ZalnolixGuid);
            // A soft run stops at once when the script copy already exists on disk. It continues
            // when the copy is missing or when pHardInit forces it.
            if(!pHardInit  && System.IO.File.Exists(varSqlScriptFilePath)) {
                return varclsReturnFunc ;
            }
            // A soft run consults the database's own done-marker, while a hard run skips that
            // check and always executes.
            bool varExecuteSql = !pHardInit;
            if(varExecuteSql) {
                varExecuteSql = await funcGetScriptDoneAsync(varSqlScriptFilePath);
            }
            if(varExecuteSql) {
                return varclsReturnFunc ;
            }

            try {
                XmlDocument varDocument = new XmlDocument();
                // A null XmlResolver stops the parser from fetching external entities or DTDs, and
                // PreserveWhitespace keeps the text intact for the later Save.
                varDocument.XmlResolver = null;
                varDocument.PreserveWhitespace = true;
                // Normal runs read the embedded script. Fixer runs prefer the saved copy and fall
                // back to the embedded one.
                if(!pRunFixer) {
                    varDocument.LoadXml(data.fiscal.io.Properties.Resources.SqlScript);
                } else {
                    if(System.IO.File.Exists(varSqlScriptFilePath)) {
                        varDocument.Load(varSqlScriptFilePath);
                    } else {
                        varDocument.LoadXml(data.fiscal.io.Properties.Resources.SqlScript);
                    }
                }

                var varXMLNodeList = varDocument.GetElementsByTagName("record");
                EventDataBaseEventArgs varArguments = new EventDataBaseEventArgs();
                // One args object is reused: TaskCount is the record total, and TaskPoint is
                // incremented before each event, so subscribers see 1 through N.
                varArguments.TaskCount = varXMLNodeList.Count;
                varArguments.RetMessage = "Configurando dicionário de dados ...";
                foreach (XmlNode varXmlNode in varXMLNodeList) {
                    varArguments.TaskPoint += 1;
                    OnEventZalnolixManager(varArguments);
                    // Up to five checks are collected in order, check first and then check01 to
                    // check04, each resolved for the current dialect.
                    clsChecker varChecker = new clsChecker();
                    List<clsChecker> varCheckList = new List<clsChecker>();
                    varChecker = funcGetChecker(varXmlNode,"check");
                    if(varChecker != null) {
                        varCheckList.Add(varChecker);
                    }
                    varChecker = funcGetChecker(varXmlNode,"check01");
                    if(varChecker != null) {
                        varCheckList.Add(varChecker);
                    }
                    varChecker = funcGetChecker(varXmlNode,"check02");
                    if(varChecker != null) {
                        varCheckList.Add(varChecker);
                    }
                    varChecker = funcGetChecker(varXmlNode,"check03");
                    if(varChecker != null) {
                        varCheckList.Add(varChecker);
                    }
                    varChecker = funcGetChecker(varXmlNode,"check04");
                    if(varChecker != null) {
                        varCheckList.Add(varChecker);
                    }

                    bool varExecute = false;
                    // Every check must agree with its Validate flag. A match sets varExecute and
                    // moves on; the first mismatch clears it and stops. Example: a check with type
                    // true passes only if its query returns a row.
                    foreach (var varSqlCheckItem in varCheckList) {
                        string varSqlComand = string.Empty;
                        try {
                                varSqlComand = funcReplace(varSqlCheckItem.SqlCheck);
                                var varRetCheck = await funcCheckItmAsync(varSqlComand);
                                var varRetCheckBool = varRetCheck.Equals(varSqlCheckItem.Validate);
                                if(varRetCheckBool) {
                                    varExecute  = true ;
                                    continue ;
                                }
                                varExecute  = false ;
                                break ;
                        }
                        catch (Exception erro) {
                            // A failing check query aborts the whole run with its SQL text; the
                            // outer catch records it in the result.
                            throw new Exception("Error in SQL Checker [ " + varSqlComand + " ]",erro);
                        }
                    }

                    if(varExecute) {
                        string varSqlScript = await funcGetSqlStrAsync(varXmlNode,"sqlst");
                        if(!string.IsNullOrEmpty(varSqlScript)) {
                            try {
                                varSqlScript = funcReplace(varSqlScript);                                
                                // For non-admin runs, CREATE INDEX text is queued and runs only
                                // after all records have been processed. When IsAdmin is true,
                                // indexes run inline in record order.
                                if(clsFunction.Contains(
                                                        clsFunction.funcGetValue(varSqlScript,"").ToLower()
                                                        ,"create index" )
                                && !clsFunction.IsAdmin ) {
                                    varIndexStrList.Add(varSqlScript);
                                    continue;
                                }
                                await funcExecuteAsync(varSqlScript);
                            }
                            catch (Exception erro) {
                                // Duplicate-key errors are ignored, so records that insert seed
                                // rows can run again; any other error aborts the run.
                                if(!clsFunction.funcIsDuplicKey(erro.Message)) {
                                    throw new Exception("Error in SQL Script [ " + varSqlScript + " ]",erro);
                                }
                            }                            
                        }
                    }            
                }
                if(!clsFunction.IsAdmin) {
                    await funcCreateIndexListAsync(varIndexStrList);     
                }
                // The script copy is saved and the database marked only on normal runs, and that
                // is what lets the next soft run skip the work. A failure here is swallowed and
                // leaves ActionDone false even though every statement ran.
                try {
                    if(!pRunFixer) {
                        varDocument.Save(varSqlScriptFilePath);
                    }    
                    if(!pRunFixer) {
                        await funcSetScriptDoneAsync(varSqlScriptFilePath);
                    }
                    varclsReturnFunc.ActionDone = true ;
                } catch  {
                }
            } catch (Exception erro) {
                // Errors from loading, checks or statements come back in the result instead of
                // being thrown.
                varclsReturnFunc.AddException(erro);
            }
            

            return varclsReturnFunc;
        }

        /// <summary>
        /// Adapts a generic script statement to the current dialect in fixed stages: metadata view
        /// renames, placeholder substitution, dialect quoting and casing for DDL, a general casing
        /// pass, then restoring SQL Server view names. The last stage must follow the casing pass,
        /// which would otherwise lower-case INFORMATION_SCHEMA again.
        /// </summary>
        private string funcReplace(string pSqlValue) {
            string varZalnolixName = this._ZalnolixType.ToUpper();
            if(varZalnolixName.Equals("POSTGRESQL")) {
                pSqlValue = pSqlValue.Replace("table_schema","table_catalog");
            } else if (varZalnolixName.Equals("SQLSERVER") || varZalnolixName.Equals("SQLSRVLOC") ) {
                pSqlValue = pSqlValue.Replace("table_schema","table_catalog");
            } else if (varZalnolixName.Equals("ORACLE") ) {
                // Oracle has no information_schema. The views map to its user_ dictionary views,
                // and the schema filter and semicolons are removed.
                pSqlValue = pSqlValue.Replace("information_schema.tables","user_tables");
                pSqlValue = pSqlValue.Replace("information_schema.columns","user_tab_cols");
                pSqlValue = pSqlValue.Replace("information_schema.statistics","user_indexes");
                pSqlValue = pSqlValue.Replace("table_schema = '##DBANAME##' and ","");
                pSqlValue = pSqlValue.Replace("character_maximum_length","data_length");
                pSqlValue = pSqlValue.Replace(";","");
            }
            // ##DBANAME## becomes the database name, and the three comparison tokens become >=, <=
            // and <.
            pSqlValue = pSqlValue.Replace("##DBANAME##",this._ZalnolixName);
            pSqlValue = pSqlValue.Replace("#MAIOR_OU_IGUAL#",">=");
            pSqlValue = pSqlValue.Replace("#MENOR_OU_IGUAL#","<=");
            pSqlValue = pSqlValue.Replace("#LT#","<");

            // MySQL DDL turns single quotes into backtick identifiers and lower-cases the whole
            // statement, literal values included.
            if(varZalnolixName.Equals("MYSQL") ) {
                if(pSqlValue.ToUpper().Contains("CREATE TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","`");
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("ALTER TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","`");
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("DROP TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","`");
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("CREATE INDEX")) {
                    pSqlValue  = pSqlValue.Replace("'","`");
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("DROP INDEX")) {
                    pSqlValue  = pSqlValue.Replace("'","`");
                    pSqlValue = pSqlValue.ToLower();
                }
            } else if(varZalnolixName.Equals("POSTGRESQL") ) {
                if(pSqlValue.ToUpper().Contains("CREATE TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    // Postgress usa aspa dupla como identificador para object
                    // Event type "\" usa aspas simples para identificar string literal
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("ALTER TABLE")) {
                    pSqlValue = pSqlValue.ToLower();
                    // Postgress usa aspa dupla como identificador para object
                    // Evento type "\" usa aspas simples para identificar string literal
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                } else if(pSqlValue.ToUpper().Contains("DROP TABLE")) {
                    // Postgress usa aspa dupla como identificador para object
                    // Event type "\" usa aspas simples para identificar string literal
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("CREATE INDEX")) {
                    // Postgress usa aspa dupla como identificador para object
                    // Event type "\" usa aspas simples para identificar string literal
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("DROP INDEX")) {
                    // Postgress usa aspa dupla como identificador para object
                    // Event type "\" usa aspas simples para identificar string literal
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("INSERT INTO")) {
                    if(_HasIgnoreDuplicateKey == true) {
                        // Example: INSERT INTO parameter ... VALUES (...) gets ON CONFLICT DO
                        // NOTHING appended when _HasIgnoreDuplicateKey is true.
                        pSqlValue = pSqlValue + " ON CONFLICT DO NOTHING ";
                    }
                }
            } else if(varZalnolixName.Equals("SQLSERVER") || varZalnolixName.Equals("SQLSRVLOC") ) {
                // SQL Server DDL is unquoted and lower-cased. ALTER TABLE also has add column
                // rewritten to add, because T-SQL's ADD takes no COLUMN keyword.
                if(pSqlValue.ToUpper().Contains("CREATE TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("ALTER TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToLower();
                    pSqlValue = pSqlValue.Replace("add column","add ");                
                } else if(pSqlValue.ToUpper().Contains("DROP TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("CREATE INDEX")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToLower();
                } else if(pSqlValue.ToUpper().Contains("DROP INDEX")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToLower();
                }
            } else if(varZalnolixName.Equals("ORACLE") ) {
                // Oracle dictionary queries are upper-cased in full because Oracle stores unquoted
                // names in upper case, so names inside literals must match.
                if(pSqlValue.ToUpper().Contains("USER_TABLES")) {
                    pSqlValue  = pSqlValue.ToUpper() ;
                } else if(pSqlValue.ToUpper().Contains("USER_TAB_COLS")) {
                    pSqlValue  = pSqlValue.ToUpper() ;
                }
                if(pSqlValue.ToUpper().Contains("CREATE TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToUpper();
                } else if(pSqlValue.ToUpper().Contains("ALTER TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.Replace("ADD COLUMN","ADD ");                
                    pSqlValue = pSqlValue.Replace(";","");
                    pSqlValue = pSqlValue.ToUpper();
                } else if(pSqlValue.ToUpper().Contains("DROP TABLE")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToUpper();
                } else if(pSqlValue.ToUpper().Contains("CREATE INDEX")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToUpper();
                } else if(pSqlValue.ToUpper().Contains("DROP INDEX")) {
                    pSqlValue  = pSqlValue.Replace("'","") ;
                    pSqlValue  = pSqlValue.Replace("`","") ;
                    pSqlValue = pSqlValue.ToUpper();
                }
            }

            // General casing pass after the dialect steps. Text mentioning SCHEMA is lower-cased
            // completely; otherwise everything before the last WHERE, SET or VALUES is lower-cased
            // and the rest is kept. Example: SELECT * FROM Parameter WHERE code = 'Ab' becomes
            // select * from parameter WHERE code = 'Ab'.
            if(pSqlValue.ToUpper().Contains("SCHEMA") ) {
                pSqlValue = pSqlValue.ToLower();
            } else if(pSqlValue.ToUpper().Contains("SELECT") && pSqlValue.ToUpper().Contains("WHERE") ) {
                int position = pSqlValue.ToUpper().LastIndexOf("WHERE");
                pSqlValue = pSqlValue.Substring(0,position).ToLower() + pSqlValue.Substring(position);
            } else if(pSqlValue.ToUpper().Contains("UPDATE") && pSqlValue.ToUpper().Contains("SET") ) {
                int position = pSqlValue.ToUpper().LastIndexOf("SET");
                pSqlValue = pSqlValue.Substring(0,position).ToLower() + pSqlValue.Substring(position);
            } else if(pSqlValue.ToUpper().Contains("INSERT") && pSqlValue.ToUpper().Contains("VALUES") ) {
                int position = pSqlValue.ToUpper().LastIndexOf("VALUES");
                pSqlValue = pSqlValue.Substring(0,position).ToLower() + pSqlValue.Substring(position);
            } else if(pSqlValue.ToUpper().Contains("DELETE") && pSqlValue.ToUpper().Contains("WHERE")) {
                int position = pSqlValue.ToUpper().LastIndexOf("WHERE");
                pSqlValue = pSqlValue.Substring(0,position).ToLower() + pSqlValue.Substring(position);
            }

            if(varZalnolixName.Equals("SQLSERVER") || varZalnolixName.Equals("SQLSRVLOC") ) {
                // Restores upper-case view names for SQL Server after the casing pass lowered
                // them.
                pSqlValue = pSqlValue.Replace("information_schema.tables","INFORMATION_SCHEMA.TABLES");
                pSqlValue = pSqlValue.Replace("information_schema.columns","INFORMATION_SCHEMA.COLUMNS");
            }

            return pSqlValue;
        }

        /// <summary>
        /// Finds a record's statement for the current dialect. It tries key_dialect first, such as
        /// sqlst_postgresql, then key_global, then the plain key. SQLLITE only ever uses the plain
        /// key, and SQLSRVLOC shares the sqlserver variant. Returns the node text, or null when
        /// none exists.
        /// </summary>
        private async Task<string> funcGetSqlStrAsync(XmlNode pXmlNode,string pNodeKey) {
            string varZalnolixName = this._ZalnolixType.ToUpper();
            string varXmlNodeName = pNodeKey ;
            XmlNode varNodeFind = null;
            if(varZalnolixName.Equals("SQLSRVLOC")) {
                varZalnolixName = "SQLSERVER";
            }

            if(!varZalnolixName.Equals("SQLLITE")) {
                varXmlNodeName = pNodeKey + "_" + varZalnolixName.ToLower();
                varNodeFind = pXmlNode.SelectSingleNode(varXmlNodeName);
            } 
            if (varNodeFind == null  && !varZalnolixName.Equals("SQLLITE") ) { // check global
                varXmlNodeName = pNodeKey + "_global" ;
                varNodeFind =  pXmlNode.SelectSingleNode(varXmlNodeName);
            } 

            if(varNodeFind == null) {             // check common
                varXmlNodeName = pNodeKey ;
                varNodeFind =  pXmlNode.SelectSingleNode(varXmlNodeName);
            }
            if(varNodeFind==null){
                return null;
            }
            return varNodeFind.InnerText ;
        }


        /// <summary>
        /// Resolves a check node with the same dialect, then global, then plain lookup as
        /// funcGetSqlStrAsync.
        /// </summary>
        protected clsChecker funcGetChecker(XmlNode pXmlNode,string pNodeKey) {
            string varZalnolixName = this._ZalnolixType.ToUpper();
            string varXmlNodeName = pNodeKey ;
            XmlNode varNodeFind = null;
            if(varZalnolixName.Equals("SQLSRVLOC")) {
                varZalnolixName = "SQLSERVER";
            }

            if(!varZalnolixName.Equals("SQLLITE")) {
                varXmlNodeName = pNodeKey + "_" + varZalnolixName.ToLower();
                varNodeFind = pXmlNode.SelectSingleNode(varXmlNodeName);
            } 
            if (varNodeFind == null  && !varZalnolixName.Equals("SQLLITE") ) { // check global
                varXmlNodeName = pNodeKey + "_global" ;
                varNodeFind =  pXmlNode.SelectSingleNode(varXmlNodeName);
            } 

            if(varNodeFind == null) {             // check common
                varXmlNodeName = pNodeKey ;
                varNodeFind =  pXmlNode.SelectSingleNode(varXmlNodeName);
            }
            if(varNodeFind==null){
                return null;
            }
            clsChecker varClsChecker = new clsChecker ();
            varClsChecker.SqlCheck =  varNodeFind.InnerText ;
            // The type attribute sets the expected outcome. Missing, empty or false in any case
            // means the check passes when the query returns no rows; any other value means it
            // passes when a row comes back.
            XmlAttribute varValideType = varNodeFind.Attributes["type"];
            string varValideTypeStr = string.Empty; 
            if (varValideType!=null ) { 
                varValideTypeStr = varValideType.Value ;
            }
            if(string.IsNullOrEmpty(varValideTypeStr)) {
                varClsChecker.Validate = false ;
            } else if (varValideTypeStr.ToUpper().Equals("FALSE")) {
                varClsChecker.Validate = false;
            } else {
                varClsChecker.Validate = true;
            }

            return varClsChecker ;

        }

        /// <summary>
        /// One check query plus whether rows are expected from it.
        /// </summary>
        protected class clsChecker {
            public string SqlCheck ;
            public bool Validate ;
        }

        /// <summary>
        /// Returns null instead of throwing for a path FileInfo rejects, such as an empty string.
        /// </summary>
        public  FileInfo funcGetFileInfo(string pFilePath) {
            FileInfo varFileInfo = null;
            try {
                varFileInfo = new FileInfo(pFilePath) ;
            } catch  {
            }
            return varFileInfo;
        }


        /// <summary>
        /// Directory counterpart of funcGetFileInfo, likewise returning null for a rejected path.
        /// </summary>
        public  DirectoryInfo funcGetDirectoryInfo(string pFilePath) {
            DirectoryInfo varDirectoryInfo = null;
            try {
                varDirectoryInfo = new DirectoryInfo(pFilePath) ;
            } catch  {
            }
            return varDirectoryInfo;
        }
    }
}
