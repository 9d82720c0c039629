/*
 * Manages FilialExt rows identified by Filial, ObjType and ObjKey, building filter text with
 * single quotes doubled. Before insert and update, an empty ObjDesc is filled with a fixed label
 * for the IE and Connect types. The list sync fetches a branch's stored rows once and matches the
 * new list against them by ObjType and ObjKey. It upserts each new entry and deletes stored rows
 * missing from the new list. The single-object sync chooses insert or update by looking the object
 * up first.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataFilialExt : clsAbsDataAccess<FilialExt>
    {

        /// <summary>
        /// Doubles single quotes for use inside a quoted literal; null stays null.
        /// </summary>
        private static String funcSqlText(String pValue)
        {
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Exact match on all three key parts. Returns the first row, or null.
        /// </summary>
        public async Task<FilialExt> funcGetItemByIeAsync(String pFilial, String pObjType, String pObjKey)
        {
            String varFilter = "Filial = '" + funcSqlText(pFilial) + "'";
            varFilter += " and ObjType = '" + funcSqlText(pObjType) + "'";
            varFilter += " and ObjKey = '" + funcSqlText(pObjKey) + "'";
            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult.FirstOrDefault();
        }

        public async Task<List<FilialExt>> funcGetListByFilialAsync(String pFilial, String pExtSyst)
        {
            String varFilter = " Filial = '" + funcSqlText(pFilial) + "'";
            // Also returns rows whose ExtSyst is empty or NULL, so rows with no system set come
            // back for any pExtSyst.
            varFilter += " AND ( ExtSyst = '"+ funcSqlText(pExtSyst) + "' OR ExtSyst = '' OR ExtSyst IS NULL )";
            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult;
        }

        public async Task<List<FilialExt>> funcGetListByFilialAsync(String pFilial)
        {

            String varFilter = "Filial = '" + funcSqlText(pFilial) + "'";
            var varResult = await funcGetByFilterAsync(varFilter);

            return varResult;
        }


        /// <summary>
        /// A non-empty description is returned unchanged. For other types with an empty
        /// description, the value passed in is returned as is.
        /// </summary>
        public String funcGetObjDesc(String pObjType, String pObjDesc)
        {
            if (!clsFunction.IsEmpty(pObjDesc))
                return pObjDesc;

            if (clsFunction.IsEqual(pObjType, "IE"))
                pObjDesc = "Inscrição Estadual";
            else if (clsFunction.IsEqual(pObjType, "Connect"))
                pObjDesc = "Sistema Externo";

            return pObjDesc;              
        }

        /// <summary>
        /// Null returns null without touching the database. The description default is applied to
        /// the caller's object, so the caller sees it too.
        /// </summary>
        public async Task<FilialExt> funcInsertAsync(FilialExt pObject)
        {
            if (pObject == null)
                return null;

            pObject.ObjDesc = funcGetObjDesc(pObject.ObjType, pObject.ObjDesc);

            await funcInsertByObjectAsync(pObject);

            return pObject;
        }

        /// <summary>
        /// Same null guard and description default as insert.
        /// </summary>
        public async Task<FilialExt> funcUpdateAsync(FilialExt pObject)
        {
            if (pObject == null)
                return null;

            pObject.ObjDesc = funcGetObjDesc(pObject.ObjType, pObject.ObjDesc);

            await funcUpdateByObjectAsync(pObject, null); 

            return pObject;
        }


        public async Task<Boolean> funcSyncAsync(String pFilial, List<FilialExt> pclsNewList)
        {

            // Matching ignores Filial, so new items are written with whatever Filial they carry.
            // Example: stored IE/1 and Connect/A, new IE/1 and IE/2 gives update IE/1, insert
            // IE/2, delete Connect/A.
            List<FilialExt> varclsZalnolixList  = await funcGetListByFilialAsync(pFilial);

            // Inserts run before deletes; varclsZalnolixList is read once beforehand, so rows inserted
            // here are not seen by the delete pass.
            foreach (FilialExt varclsItem in pclsNewList)
            {
                var varItem = varclsZalnolixList.FirstOrDefault(r => clsFunction.IsEqual(r.ObjType, varclsItem.ObjType) && clsFunction.IsEqual(r.ObjKey, varclsItem.ObjKey));
                if (varItem == null)
                    await funcInsertAsync(varclsItem);
                else
                {
                    await funcUpdateAsync(varclsItem);
                }
            }

            foreach (FilialExt varclsItem in varclsZalnolixList)
            {
                var varItem = pclsNewList.FirstOrDefault(r => clsFunction.IsEqual(r.ObjType, varclsItem.ObjType) && clsFunction.IsEqual(r.ObjKey, varclsItem.ObjKey));
                if (varItem == null)
                    await funcDeleteAsync(varclsItem);              
            }

            // Returns true on every path that finishes; a failing write surfaces as an exception,
            // not as false.
            return true;
        }

        public async Task<FilialExt> funcSyncAsync(FilialExt pObject)
        {
            // The base lookup on the object decides the branch: no row means insert, otherwise
            // update. Either way the returned object comes from those methods.
            FilialExt varFilialEx = await funcGetItemByObjectAsync(pObject);

            if (varFilialEx == null)
                pObject = await funcInsertAsync(pObject);
            else
                pObject = await funcUpdateAsync(pObject);

            return pObject;
        }




        /// <summary>
        /// Null returns 0 without a delete call.
        /// </summary>
        public async Task<int> funcDeleteAsync(FilialExt pObject)
        {
            if (pObject == null)
                return 0;
            else
              return await funcDeleteByObjectAsync(pObject);
        }

        /// <summary>
        /// Deletes every row of one ObjType for the branch and returns the base class's count.
        /// </summary>
        public async Task<int> funcDeleteByFilialTypeAsync(String pFilial, String pObjType)
        {
            String varFilter = "Filial = '"+funcSqlText(pFilial)+"'";
            varFilter += " and ObjType = '" + funcSqlText(pObjType) + "'";

            return await funcDeleteByFilterAsync(varFilter);
        }

   

    }
}
