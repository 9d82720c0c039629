/*
 * Keeps a process-wide cache of reflected type metadata: each public property with its key, log,
 * event and display flags. It also turns that metadata into SQL text. funcGet looks a type up by
 * full name in a concurrent bag; on a miss, funcGenerate reflects the type and adds it, so every
 * builder uses the same field list and column order. The builders produce INSERT, UPDATE, DELETE,
 * key-filter and ORDER BY text, mostly with @Name parameters. funcGetSelectSql and the object
 * overload of funcGetDeleteSql put quoted key values directly in the text. funcResetBuffer drops
 * the bag and the insert, update and delete caches.
 */
using System.Collections.Concurrent;
using ObjectsComparer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace data.fiscal.io
{
    public static class clsObjectBuffer
    {

        /// <summary>
        /// Set to the result of every funcGet call.
        /// </summary>
        private static ObjItemBuffer _LastObject = null;

        /// <summary>
        /// Created on demand by funcGet and replaced by funcResetBuffer; funcGenerate adds one
        /// ObjItemBuffer per reflected type.
        /// </summary>
        private static ConcurrentBag<ObjItemBuffer> _ObjList;

        private static object _ObjLock = new object();

        /// <summary>
        /// Compares property values for the UPDATE builder that writes only changed columns.
        /// </summary>
        private static Comparer _clsComparer = new Comparer();

        /// <summary>
        /// Maps a type's short Name to its cached INSERT text.
        /// </summary>
        private static ConcurrentDictionary<string, string> _ObjInsertList =
            new ConcurrentDictionary<string, string>();

        private static ConcurrentDictionary<string, string> _ObjFieldList =
            new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The key is the type Name, a NUL character, then the filter, so two different type and
        /// filter pairs cannot join into the same key.
        /// </summary>
        private static ConcurrentDictionary<string, string> _ObjUpdateList =
            new ConcurrentDictionary<string, string>();

        private static ConcurrentDictionary<string, string> _ObjDeleteList =
            new ConcurrentDictionary<string, string>();


        /// <summary>
        /// Clears the cached statements and starts a new bag, so types are reflected again on next
        /// use; the lock covers only the _LastObject write.
        /// </summary>
        public static void funcResetBuffer()
        {
            lock (_ObjLock)
                _LastObject = null;

            _ObjInsertList.Clear();
            _ObjUpdateList.Clear();
            _ObjDeleteList.Clear();

            _ObjList = new ConcurrentBag<ObjItemBuffer>();
        }

        private static bool funcIsEqual<T>(object pObjec01, object pObject02)
        {
            // The XOR is true when exactly one side is null, so (null, 5) returns false at once;
            // both null, or both set, go to the comparer.
            if ((pObjec01 == null) ^ (pObject02 == null))
                return false;

            return _clsComparer.Compare(typeof(T), pObjec01, pObject02);
        }

        private static bool funcIsEqual(Type pObjType, object pObjec01, object pObject02)
        {
            if ((pObjec01 == null) ^ (pObject02 == null))
                return false;

            return _clsComparer.Compare(pObjType, pObjec01, pObject02);
        }

        /// <summary>
        /// Builds a parameterised INSERT for every property of the type. The first result per type
        /// name is cached, so later calls with a different pIgnoreDuplic or pZalnolixType get that first
        /// statement back.
        /// </summary>
        public static string funcGetInsertSql<T>(bool pIgnoreDuplic, string pZalnolixType = "")
        {
            return funcGetInsertSql(typeof(T), pIgnoreDuplic, pZalnolixType);
        }

        public static string funcGetInsertSql(Type pObjType, bool pIgnoreDuplic, string pZalnolixType = "")
        {
            string varSql;

            // A cached statement is returned before pIgnoreDuplic or pZalnolixType is looked at.
            _ObjInsertList.TryGetValue(pObjType.Name, out varSql);

            if (varSql != null)
                return varSql;

            ObjItemBuffer varObjMap = funcGet(pObjType);
            string varFieldList = string.Empty;
            string varValueList = string.Empty;

            foreach (var varField in varObjMap.Fields)
            {
                varFieldList = varFieldList + varField.Name + ", ";
                varValueList = varValueList + "@" + varField.Name + ", ";
            }

            // Removes the trailing ", "; a map with no fields makes this Substring throw
            // ArgumentOutOfRangeException.
            varFieldList = varFieldList.Substring(0, varFieldList.Length - 2);
            varValueList = varValueList.Substring(0, varValueList.Length - 2);

            // For a type Person with properties Id and Name: INSERT INTO person ( Id, Name )
            // values ( @Id, @Name ).
            varSql = "INSERT INTO " + pObjType.Name.ToLower();
            varSql = varSql + " ( " + varFieldList + " )";
            varSql = varSql + " values ( " + varValueList + " )";

            // MYSQL always gets INSERT IGNORE, whatever pIgnoreDuplic is. POSTGRESQL gets ON
            // CONFLICT DO NOTHING only when pIgnoreDuplic is true. Any other value keeps the plain
            // INSERT.
            if (clsFunction.IsEqual(pZalnolixType, "MYSQL"))
            {
                varSql = varSql.Replace("INSERT INTO", "INSERT IGNORE INTO");
            }
            else if (clsFunction.IsEqual(pZalnolixType, "POSTGRESQL"))
            {
                if (pIgnoreDuplic)
                {
                    varSql = varSql + " ON CONFLICT DO NOTHING";
                }
            }

            try
            {
                // TryAdd returns false if another thread cached this type first; the new text is
                // still returned. Exceptions are swallowed unless clsFunction.IsAdmin is set.
                _ObjInsertList.TryAdd(pObjType.Name, varSql);
            }
            catch
            {
                if (clsFunction.IsAdmin)
                    throw;
            }

            return varSql;
        }

        /// <summary>
        /// A comma-separated list of every property name, cached by type Name, such as "Id, Name".
        /// </summary>
        public static string funcGetFieldsSql(Type pObjType)
        {
            string varSql;

            _ObjFieldList.TryGetValue(pObjType.Name, out varSql);

            if (varSql != null)
                return varSql;

            ObjItemBuffer varObjMap = funcGet(pObjType);
            string varFieldList = string.Empty;

            foreach (var varField in varObjMap.Fields)
            {
                varFieldList = varFieldList + varField.Name + ", ";
            }

            varFieldList = varFieldList.Substring(0, varFieldList.Length - 2);

            try
            {
                _ObjFieldList.TryAdd(pObjType.Name, varFieldList);
            }
            catch
            {
                if (clsFunction.IsAdmin)
                    throw;
            }
                
            return varFieldList;
        }

        public static string funcGetInsertSql(object pObject,Dictionary<string,object> pContent)
        {
            Type varObjType = pObject.GetType();

            string varInsertSql = string.Empty;

            string varFieldList = string.Empty;
            string varValueList = string.Empty;

            ObjItemBuffer varObjMap = funcGet(varObjType);

            foreach (var varField in pContent)
            {
                if(varObjMap.Fields.Any(r => clsFunction.IsEqual(r.Name, varField.Key, true)))
                {
                    varFieldList = varFieldList + varField.Key + ", ";
                    varValueList = varValueList + "@" + varField.Key + ", ";
                }
            }

            varFieldList = varFieldList.Substring(0, varFieldList.Length - 2);
            varValueList = varValueList.Substring(0, varValueList.Length - 2);

            varInsertSql = "INSERT INTO " + varObjType.Name.ToLower();
            varInsertSql = varInsertSql + " ( " + varFieldList + " )";
            varInsertSql = varInsertSql + " values ( " + varValueList + " )";

            return varInsertSql;
        }

        /// <summary>
        /// Writes the key properties as a JSON object of name to string value, with null as an
        /// empty string; key Id = 7 gives {"Id":"7"}.
        /// </summary>
        public static string funcGetJsonKeySql(object pObject)
        {
            ObjItemBuffer varObjMap = funcGet(pObject.GetType());
            Dictionary<string, string> varKeyFields = new Dictionary<string, string>();

            foreach (var varField in varObjMap.Fields.Where(r => r.IsKey))
            {
                object varKeyValue = varField.Property.GetValue(pObject);

                if (varKeyValue == null)
                    varKeyValue = string.Empty;

                string varKeyLiteral = varKeyValue.ToString();

                varKeyFields.Add(varField.Name, varKeyLiteral);
            }

            return JsonConvert.SerializeObject(varKeyFields);
        }

        public static string funcGetUpdateSql<T>(string pSqlFilter)
        {
            return funcGetUpdateSql(typeof(T), pSqlFilter);
        }

        /// <summary>
        /// The filter becomes part of the cached text. Statements are cached per type name and
        /// pSqlFilter pair.
        /// </summary>
        public static string funcGetUpdateSql(Type pObjType, string pSqlFilter)
        {
            string varSql;
            _ObjUpdateList.TryGetValue(pObjType.Name + "\0" + pSqlFilter, out varSql);

            if (varSql != null)
                return varSql;

            ObjItemBuffer varObjMap = funcGet(pObjType);

            string varSelectSql = "UPDATE " + pObjType.Name.ToLower() + " SET ";

            // Key columns are left out of SET. pSqlFilter is added after WHERE exactly as given,
            // so it must contain its own parameters or values.
            foreach (var varField in varObjMap.Fields.Where(r => r.IsKey == false))
            {
                varSelectSql = varSelectSql + varField.Name + " = @" + varField.Name + ", ";
            }
            
            varSelectSql = varSelectSql.Substring(0, varSelectSql.Length - 2);
            varSelectSql = varSelectSql + " WHERE " + pSqlFilter;

            try
            {
                _ObjUpdateList.TryAdd(pObjType.Name + "\0" + pSqlFilter, varSelectSql);
            }
            catch
            {
                if (clsFunction.IsAdmin)
                    throw;
            }

            return varSelectSql;
        }

        public static string funcGetUpdateSql<T>(object pObject = null, object pBuffer = null)
        {
            return funcGetUpdateSql(typeof(T), pObject, pBuffer);
        }

        public static string funcGetUpdateSql(Type pObjType, object pObject = null, object pBuffer = null)
        {
            ObjItemBuffer varObjMap = funcGet(pObjType);

            string varUpdateSql = "UPDATE " + pObjType.Name.ToLower() + " SET ";
            string varWhereSql = " WHERE ";

            string varBuffer = string.Empty;
            string varContent = string.Empty;

            // Key values of both objects are joined as text and compared; if they differ, pBuffer
            // is set to null and every non-key column is written.
            foreach (var varField in varObjMap.Fields.Where(r => r.IsKey == true))
            {
                if (pObject == null)
                    continue;

                if (pBuffer == null)
                    continue;

                PropertyInfo varProperty = varField.Property;

                varBuffer = varBuffer + varProperty.GetValue(pBuffer)?.ToString();
                varContent = varContent + varProperty.GetValue(pObject)?.ToString();
            }

            if (!clsFunction.IsEqual(varBuffer, varContent))
                pBuffer = null;

            foreach (var varField in varObjMap.Fields)
            {
                if (varField.IsKey)
                {
                    varWhereSql = varWhereSql + varField.Name + " = @" + varField.Name + " AND ";
                    continue;
                }

                PropertyInfo varProperty = varField.Property;

                if (pObject == null || pBuffer == null)
                {
                    varUpdateSql = varUpdateSql + varField.Name + " = @" + varField.Name + ", ";
                    continue;
                }

                Type varType = varProperty.PropertyType;

                object varBufferValue = varProperty.GetValue(pBuffer);
                object varObjectValue = varProperty.GetValue(pObject);

                // The comparer works on the property's type. For key Id, with Name changed from A
                // to B and Age unchanged, the result is UPDATE person SET Name = @Name WHERE Id =
                // @Id.
                if (!funcIsEqual(varType,varBufferValue, varObjectValue))
                {
                    varUpdateSql = varUpdateSql + varField.Name + " = @" + varField.Name + ", ";
                }
            }

            varUpdateSql = varUpdateSql.Trim();

            // With no changed column the text ends in SET, and an empty string is returned so the
            // caller can skip the statement.
            if (varUpdateSql.EndsWith("SET"))
                return string.Empty;

            // After Trim the trailing ", " is just ",", so one character is cut; the WHERE part
            // loses its final "AND" the same way, by three characters.
            varUpdateSql = varUpdateSql.Substring(0, varUpdateSql.Length - 1);

            varWhereSql = varWhereSql.Trim();
            varWhereSql = varWhereSql.Substring(0, varWhereSql.Length - 3);

            varUpdateSql = varUpdateSql + " " + varWhereSql;
            return varUpdateSql;
        }

        /// <summary>
        /// Not cached. Sets only the pContent keys that match a property, with a WHERE on every key
        /// column.
        /// </summary>
        public static string funcGetUpdateSql(object pObject,Dictionary<string,object> pContent)
        {
            Type varObjType = pObject.GetType();

            ObjItemBuffer varObjMap = funcGet(varObjType);

            string varUpdateSql = "UPDATE " + varObjType.Name.ToLower() + " SET ";
            string varWhereSql = " WHERE ";

            foreach (var varField in varObjMap.Fields.Where(r => r.IsKey == true))
            {
                varWhereSql = varWhereSql + varField.Name + " = @" + varField.Name + " AND ";
            }

            foreach (var varField in pContent)
            {
                if (varObjMap.Fields.Any(r => clsFunction.IsEqual(r.Name, varField.Key, true)))
                {
                    varUpdateSql = varUpdateSql + varField.Key + " = @" + varField.Key + ", ";
                }
            }
            
            varUpdateSql = varUpdateSql.Trim();
            varUpdateSql = varUpdateSql.Substring(0, varUpdateSql.Length - 1);

            varWhereSql = varWhereSql.Trim();
            varWhereSql = varWhereSql.Substring(0, varWhereSql.Length - 3);

            varUpdateSql = varUpdateSql + " " + varWhereSql;
            return varUpdateSql;
        }

        /// <summary>
        /// With no update text, returns every property name of varObjKey's type. Otherwise it reads
        /// the column names between the first SET and the first WHERE.
        /// </summary>
        public static List<string> funcGetFieldList(object varObjKey,string pUptSql)
        {
            List<string> varResult = new List<string>();

            if (string.IsNullOrEmpty(pUptSql))
            {
                foreach (var varField in funcGet(varObjKey.GetType()).Fields)
                {
                    varResult.Add(varField.Name);
                }
            }

            if (varResult.Count > 0)
                return varResult;

            if (string.IsNullOrEmpty(pUptSql))
                return varResult;

            string varUptSql = pUptSql;

            int varTamFldBeg = varUptSql.IndexOf("SET");

            if (varTamFldBeg < 0)
                return varResult;

            varTamFldBeg = varTamFldBeg + 4;

            int varTamFldEnd = varUptSql.IndexOf("WHERE");

            if (varTamFldEnd < 0)
                return varResult;

            int varTamFld = varTamFldEnd - varTamFldBeg;

            string varSqlFlds = varUptSql.Substring(varTamFldBeg, varTamFld);
            // Turning commas and equals signs into @ lets one Split separate names and parameters.
            // "A = @A, B = @B " becomes "A @ @A@ B @ @B ", which splits and trims to A, A, B, B.
            // Blanks are skipped, and Distinct leaves A, B.
            varSqlFlds = varSqlFlds.Replace(",", "@");
            varSqlFlds = varSqlFlds.Replace("=", "@");

            string[] varFields = varSqlFlds.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var varField in varFields)
            {
                var varLiteral = varField.Replace("@", "");
                varLiteral = varLiteral.Replace("=", "");
                varLiteral = varLiteral.Trim();

                if (varLiteral.IsEmpty())
                    continue;

                varResult.Add(varLiteral);
            }

            varResult = varResult.Distinct().ToList();

            return varResult;
        }

        /// <summary>
        /// Returns the key condition without the WHERE keyword. Values are placed in quotes with
        /// single quotes doubled, so O'Brien becomes 'O''Brien'. A null key matches either an empty
        /// string or NULL.
        /// </summary>
        public static string funcGetSelectSql(object pObject)
        {
            ObjItemBuffer varObjMap = funcGet(pObject.GetType());
            string varSelectSql = string.Empty;

            foreach (var varField in varObjMap.Fields.Where(r => r.IsKey))
            {
                object varKeyValue = varField.Property.GetValue(pObject);

                if (varKeyValue != null)
                {
                    varSelectSql += string.Format("{0} = '{1}' AND ", varField.Name, varKeyValue.ToString().Replace("'", "''"));
                }
                else
                    varSelectSql = varSelectSql + " ( " + varField.Name + " = '' OR " +
                        varField.Name + " IS NULL ) AND ";

            }

            // Trim, then cutting three characters, removes the trailing AND; a type with no key
            // property leaves an empty string, and Substring throws.
            varSelectSql = varSelectSql.Trim();
            varSelectSql = varSelectSql.Substring(0, varSelectSql.Length - 3);

            return varSelectSql;
        }

        public static string funcGetDeleteSql<T>()
        {
            return funcGetDeleteSql(typeof(T));
        }

        public static string funcGetDeleteSql(Type pObjType)
        {
            ObjItemBuffer varObjMap = funcGet(pObjType);

            string varSelectSql = "DELETE FROM " + pObjType.Name.ToLower() + " WHERE ";

            foreach (var varField in varObjMap.Fields.Where(r => r.IsKey))
            {
                varSelectSql = varSelectSql + varField.Name + " = @" + varField.Name + " AND ";
            }

            varSelectSql = varSelectSql.Trim();
            varSelectSql = varSelectSql.Substring(0, varSelectSql.Length - 3);

            return varSelectSql;
        }

        /// <summary>
        /// The same key condition as funcGetSelectSql, with values placed in the text instead of
        /// passed as parameters.
        /// </summary>
        public static string funcGetDeleteSql(object pObject)
        {
            Type varObjType = pObject.GetType();

            ObjItemBuffer varObjMap = funcGet(varObjType);

            string varSelectSql = "DELETE FROM " + varObjType.Name.ToLower() + " WHERE ";

            foreach (var varField in varObjMap.Fields.Where(r => r.IsKey))
            {
                object varKeyValue = varField.Property.GetValue(pObject);

                if (varKeyValue != null)
                {
                    varSelectSql += string.Format("{0} = '{1}' AND ", varField.Name, varKeyValue.ToString().Replace("'", "''"));
                }
                else
                    varSelectSql = varSelectSql + "( " + varField.Name + " = '' OR " +
                        varField.Name + " IS NULL ) AND ";
            }

            varSelectSql = varSelectSql.Trim();
            varSelectSql = varSelectSql.Substring(0, varSelectSql.Length - 3);

            return varSelectSql;
        }

        public static string funcGetOrderBySql<T>(bool pAddOrderBy = true)
        {
            return funcGetOrderBySql(typeof(T), pAddOrderBy);
        }

        /// <summary>
        /// Lists key columns in property order, each ASC; keys A and B give " ORDER BY A ASC, B
        /// ASC". With no key the result is empty, and pAddOrderBy false leaves out the prefix.
        /// </summary>
        public static string funcGetOrderBySql(Type pObjType,bool pAddOrderBy = true)
        {
            ObjItemBuffer varObjMap = funcGet(pObjType);

            string varSelectSql = string.Empty;

            foreach (var varField in varObjMap.Fields.Where(r => r.IsKey))
            {
                varSelectSql = varSelectSql + varField.Name + " ASC, ";
            }

            varSelectSql = varSelectSql.Trim();

            if (varSelectSql.EndsWith(","))
                varSelectSql = varSelectSql.Substring(0, varSelectSql.Length - 1);

            if (!varSelectSql.IsEmpty() & pAddOrderBy)
                varSelectSql = " ORDER BY " + varSelectSql;

            return varSelectSql;
        }

        public static ObjItemBuffer funcGet<T>()
        {
            return funcGet(typeof(T));
        }

        /// <summary>
        /// Checks _LastObject, then the bag by full type name, then reflects the type. Any
        /// exception gives an empty ObjItemBuffer, so the builders see a type with no columns.
        /// </summary>
        public static ObjItemBuffer funcGet(Type pObjType)
        {
            ObjItemBuffer varResult = new ObjItemBuffer();

            try
            {
                if (_ObjList == null)
                    _ObjList = new ConcurrentBag<ObjItemBuffer>();

                if (_LastObject != null && _LastObject.Equals(pObjType.FullName))
                    return _LastObject;

                varResult = _ObjList.FirstOrDefault(r => r.ObjName.Equals(pObjType.FullName));

                if (varResult == null)
                    varResult = funcGenerate(pObjType);

                if (varResult == null)
                    varResult = new ObjItemBuffer();
            }
            catch
            {
                varResult = new ObjItemBuffer();
            }

            _LastObject = varResult;

            return varResult;
        }

        private static ObjItemBuffer funcGenerate<T>()
        {
            return funcGenerate(typeof(T));
        }

        /// <summary>
        /// Class-level Description, LogClass and StorageClass attributes fill the map. Each public
        /// property becomes a field in the order GetProperties returns, and that order is the
        /// column order of every generated statement.
        /// </summary>
        private static ObjItemBuffer funcGenerate(Type pObjType)
        {
            ObjItemBuffer varResult = new ObjItemBuffer();

            varResult.ObjName = pObjType.FullName;

            DescriptionAttribute varDescription = pObjType.GetCustomAttribute<DescriptionAttribute>();

            if (varDescription != null)
                varResult.ObjDesc = varDescription.Description;

            LogClassAttribute varLogClass = pObjType.GetCustomAttribute<LogClassAttribute>();

            if (varLogClass != null)
            {
                varResult.IsLogClass = true;
                varResult.InCaseOfBuffer = varLogClass.InCaseOfBuffer;
                varResult.InsertOnlyInLogUser = varLogClass.InsertOnlyInLogUser;
            }

            StorageClassAttribute varStorageClass = pObjType.GetCustomAttribute<StorageClassAttribute>();

            if (varStorageClass != null)
                varResult.StorageType = string.Format("{0}", varStorageClass.Type);

            PropertyInfo[] varPropertis = pObjType.GetProperties();

            foreach (var varPropery in varPropertis)
            {
                ObjFieldBuffer varField = new ObjFieldBuffer();

                varField.Name = varPropery.Name;
                varField.Property = varPropery;

                object[] varAttributes = varPropery.GetCustomAttributes(false);

                foreach (var varAttribute in varAttributes)
                {
                    // Attribute types must match exactly, so a subclass of KeyAttribute or the
                    // others sets no flag. GetCustomAttributes(false) does not read inherited
                    // attributes.
                    Type varType = varAttribute.GetType();

                    if (varType.Equals(typeof(KeyAttribute)))
                        varField.IsKey = true;

                    if (varType.Equals(typeof(AppFieldAttribute)))
                        varField.IsAppField = true;

                    if (varType.Equals(typeof(LogFieldAttribute)))
                    {
                        varField.IsLogField = true;
                        varResult.LogFieldCount++;
                    }

                    if (varType.Equals(typeof(EvtFieldAttribute)))
                    {
                        varField.IsEvtField = true;
                        varResult.EvtFieldCount++;
                    }

                    if (varType.Equals(typeof(LogUserAttribute)))
                    {
                        varField.IsLogUser = true;
                        varResult.LogUserCount++;
                    }

                    if (varType.Equals(typeof(DisplayAttribute)))
                    {
                        DisplayAttribute varDisplay = (DisplayAttribute)varAttribute;
                        varField.Description = varDisplay.Name;
                    }
                }

                varResult.Fields.Add(varField);
            }

            try
            {
                // Threads that miss at the same time may each add a map for one type; funcGet's
                // FirstOrDefault then returns one of them.
                _ObjList.Add(varResult);
            }
            catch
            {
                if (clsFunction.IsAdmin)
                    throw;
            }

            return varResult;
        }
    }
}
