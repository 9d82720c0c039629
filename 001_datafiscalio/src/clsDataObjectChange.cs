/*
 * Records and queries change-log entries (ObjectChange) for other model objects. funcInsertAsync
 * stamps each entry with its own GUID, the configured user email and profile ID, the machine name
 * and one shared timestamp, then inserts the batch. funcGetListAsync builds a filter from an
 * object's type name, up to three key values and an optional time range. funcGetTotalAsync and
 * funcReleaseAsync count and delete entries between two ucDtTime bounds. funcGetTypeList lists the
 * types marked with LogClassAttribute, keyed by their clsObjectBuffer descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using data.fiscal.io.Models;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataObjectChange : clsAbsDataAccess<ObjectChange>
    {
        /// <summary>
        /// Supplies the Configuration whose user email and ID are written into each inserted entry.
        /// </summary>
        private clsDataConfig _clsDataConfig = new clsDataConfig();

        /// <summary>
        /// Ordem padrão de exibição na consulta
        /// </summary>
        private string varSqlOrder = "ucDtTime DESC";

        /// <summary>
        /// Obtêm descrição da ação
        /// </summary>
        /// <param name="pAction">Informe a ação: INSERT, UPDATE, DELETE</param>
        /// <returns>Retorna a descrição</returns>
        public string funcGetActionDesc(string pAction)
        {
            if (clsFunction.IsEqual(pAction, "INSERT"))
                return "Inclusão";

            if (clsFunction.IsEqual(pAction, "UPDATE"))
                return "Alteração";

            if (clsFunction.IsEqual(pAction, "DELETE"))
                return "Exclusão";

            // Any other action text gets an empty description.
            return String.Empty;
        }
        
        /// <summary>
        /// Obtêm a lista de tipos de logs e uma descrição
        /// </summary>
        /// <param name="pclsObject">Objeto principal</param>
        /// <returns>Retorna lista de tipos e descrição</returns>
        public Dictionary<string, Type> funcGetTypeList(Object pclsObject = null)
        {
            string varObjPreDesc = String.Empty;
            // When an object is given, only types whose description starts with that object's
            // description are kept; with null, every described type is kept.
            if (pclsObject != null)
                varObjPreDesc = clsObjectBuffer.funcGet(pclsObject.GetType()).ObjDesc;

            var varLst = GetType().Assembly.GetTypes()
                .Where(r => r.IsClass && r.GetCustomAttribute<LogClassAttribute>() != null);

            Dictionary<string, Type> varDicList = new Dictionary<string, Type>();

            foreach (Type varclsItem in varLst)
            {
                // Only classes that derive directly from Object are offered; a marked class with
                // any other base class is skipped.
                if (varclsItem.BaseType != typeof(Object))
                    continue;

                ObjItemBuffer varItemBuffer = clsObjectBuffer.funcGet(varclsItem);

                // Types without a description are left out, because the description is the
                // dictionary key.
                if (varItemBuffer.ObjDesc.IsEmpty())
                    continue;
                      
                if (varObjPreDesc.IsEmpty())
                {
                    // Dictionary.Add throws if two types have the same description.
                    varDicList.Add(varItemBuffer.ObjDesc, varclsItem);
                    continue;
                }

                if (varItemBuffer.ObjDesc.StartsWith(varObjPreDesc))
                    varDicList.Add(varItemBuffer.ObjDesc, varclsItem);
            }

            varLst = varLst.OrderBy(r => r.Name).ToList();

            return varDicList;
        }

        /// <summary>
        /// Obtêm os logs de acordo com o objeto informado
        /// </summary>
        /// <param name="pclsObject">Objeto</param>
        /// <param name="pDtStart">Data Hora Inicial</param>
        /// <param name="pDtEndOf">Data Hora Final</param>
        /// <returns>Lista</returns>
        public async Task<List<ObjectChange>> funcGetListAsync(Object pclsObject, String pDtStart, String pDtEndOf)
        {
            // A FilialView is passed through funcCopy<FilialView, Filial> before its type name and
            // key fields are read.
            if (clsFunction.IsEqual(pclsObject.GetType().Name, "FilialView", true))
                pclsObject = funcCopy<FilialView, Filial>(pclsObject);
            string varSqlStr = $" ucObject = '{pclsObject.GetType().Name}' ";

            ObjItemBuffer varObjItemBuffer = clsObjectBuffer.funcGet(pclsObject.GetType());
           
            // Key fields map in order to ucObjKey01 to ucObjKey03; an empty key value is skipped
            // but still uses its number, so an empty first key and a second key of 5 give
            // ucObjKey02 = '5'.
            int varNrKey = 0;
            foreach (var varclsItem in varObjItemBuffer.Fields
                .Where(r => r.IsKey))
            {
                varNrKey++;

                // Key fields after the third are ignored.
                if (varNrKey > 3)
                    break;

                object varValue = varclsItem.Property.GetValue(pclsObject);

                if (varValue.IsEmpty())
                    continue;

                string varIndex = varNrKey.ToString().PadLeft(2, '0');
                // Single quotes are doubled before the value is placed in the SQL text.
                varSqlStr += $" AND ucObjKey{varIndex} = '{Convert.ToString(varValue)?.Replace("'", "''")}' ";
            }

            // Either bound may be empty, which leaves that side of the time range open.
            if (!pDtStart.IsEmpty())
                varSqlStr += $" AND ucDtTime >= '{pDtStart?.Replace("'", "''")}' ";

            if (!pDtEndOf.IsEmpty())
                varSqlStr += $" AND ucDtTime <= '{pDtEndOf?.Replace("'", "''")}' ";
      
            // Results come newest first, ordered by ucDtTime.
            return await this.funcGetByFilterAsync(varSqlStr, varSqlOrder);
        }
        
        /// <summary>
        /// Insere um log
        /// </summary>
        /// <param name="pObjList">Lista a ser inserida</param>
        /// <returns>Lista com os dados inseridos</returns>
        public async Task<List<ObjectChange>> funcInsertAsync(List<ObjectChange> pObjList)
        {
            if (pObjList == null)
                return pObjList;

            // Null or empty input is returned as it is, without reading the configuration or
            // touching the database.
            if (pObjList.Count <= 0)
                return pObjList;

            Configuration varclsConfig = _clsDataConfig.funcGetItemFromBuffer();
            // Without a stored configuration, a new Configuration supplies the email and profile
            // values.
            if (varclsConfig == null)
            {
                varclsConfig = new Configuration();
            }

            // Read once, so every entry in one call carries the same timestamp.
            string vardtTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

            foreach (ObjectChange varclsItem in pObjList)
            {
                // Each entry gets its own upper-case GUID.
                varclsItem.ucGuid = Guid.NewGuid().ToString().ToUpper();
                varclsItem.ucEmail = varclsConfig.UserEmail;
                varclsItem.ucMachine = Environment.MachineName;
                varclsItem.ucProfile = varclsConfig.ID;
                varclsItem.ucDtTime = vardtTime;
            }

            await this.funcInsertByObjectListAsync(pObjList);
            return pObjList;
        }

        /// <summary>
        /// Obtêm o total de itens
        /// </summary>
        /// <param name="pDateStart">Data Inicial</param>
        /// <param name="pDateEndOf">Data Final</param>
        /// <returns>Total de Itens</returns>
        public async Task<long> funcGetTotalAsync(string pDateStart, string pDateEndOf)
        {
            // Both bounds are inclusive.
            string varSqlStr = $"ucDtTime >= '{pDateStart?.Replace("'", "''")}' AND ucDtTime <= '{pDateEndOf?.Replace("'", "''")}' ";

            return await funcGetAbsTotalAsync(varSqlStr, "");
        }

        /// <summary>
        /// Efetua a limpeza em lotes de acordo com o limite de consulta
        /// </summary>
        /// <param name="pDateStart">Dt Início</param>
        /// <param name="pDateEndOf">Dt Final</param>
        /// <returns>Retorna verdadeiro ao concluir</returns>
        public async Task<bool> funcReleaseAsync(string pDateStart, string pDateEndOf)
        {
            string varSqlStr = $"ucDtTime >= '{pDateStart?.Replace("'", "''")}' AND ucDtTime <= '{pDateEndOf?.Replace("'", "''")}' ";

            // Entries are fetched and deleted in batches no larger than the query limit.
            int varQueryLimit = await clsDataGeral.funcGetQueryLimitAsync();

            while (true)
            {
                var varLst = await this.funcGetByFilterAsync(varSqlStr, "", varQueryLimit);

                if (varLst.Count <= 0)
                    break;

                // Stopping when a delete removes nothing keeps the loop from fetching the same
                // rows again forever.
                if (await this.funcDeleteByObjectListAsync(varLst) <= 0)
                    break;
            }

            return true;
        }
    }
}
