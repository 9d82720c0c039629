/*
 * Reads and writes ObjectMeasure rows for one profile, and fills MeaType and MeaUnit defaults on
 * every object it returns. The profile comes from the constructor or is loaded lazily through
 * clsDataConfig and kept. The key lookup instead reads the configuration fresh on each call, and
 * funcGetFullListAsync ignores the profile altogether. Single and list inserts and updates stamp
 * the profile ID on each object first. Deletes pass objects straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    /// <summary>
    /// Read results pass through funcFixObject or funcFixObjList before they are returned, so
    /// callers never see an empty MeaType or MeaUnit on a fetched row.
    /// </summary>
    public class clsDataObjectMeasure : clsAbsDataAccess<ObjectMeasure>
    {
        //
        // ----- Propriedades da Classe objeto
        //
        private Configuration _clsConfig;                                      // -----
        /// <summary>
        /// Used only when the constructor received a null configuration.
        /// </summary>
        private clsDataConfig _clsDataConfig = new clsDataConfig();

        //
        // ----- Métodos
        //
        public clsDataObjectMeasure(Configuration pclsConfig)                  // -----
        {                                                                      // -----
            // A null configuration is allowed; the first method that needs it loads it.
            _clsConfig = pclsConfig;                                           // -----
        }                                                                      // -----

        /// <summary>
        /// Applies funcFixObject to each element in place and returns the same list instance. A
        /// null list is returned as null.
        /// </summary>
        private List<ObjectMeasure> funcFixObjList(                            // -----
                                          List<ObjectMeasure> pclsObjList)     // -----
        {                                                                      // -----
          if ( pclsObjList == null) { return pclsObjList; }                    // -----

          for (int varInd = 0; varInd < pclsObjList.Count; varInd++)           // -----
          {
            // The object is changed in place, and the slot is reassigned with the same reference.
            pclsObjList[varInd] = funcFixObject(pclsObjList[varInd]);
          }                                                                    // -----
          return pclsObjList;                                                  // -----
        }                                                                      // -----

        /// <summary>
        /// A null object is returned unchanged; otherwise the object is filled in place and
        /// returned.
        /// </summary>
        private ObjectMeasure funcFixObject(ObjectMeasure pclsObject)          // -----
        {                                                                      // -----
          if ( pclsObject == null) { return pclsObject; }                      // -----

          // An empty or null MeaType defaults to QUANT.
          if ( string.IsNullOrEmpty(pclsObject.MeaType) )                      // -----
          { pclsObject.MeaType = "QUANT"; }                                    // -----

          // An empty or null MeaUnit defaults to Qtd.
          if ( string.IsNullOrEmpty(pclsObject.MeaUnit) )                      // -----
          { pclsObject.MeaUnit = "Qtd"; }                                      // -----

          foreach ( PropertyInfo varPropInfo in typeof(ObjectMeasure).GetProperties())
          {
            if ( string.IsNullOrEmpty((string)varPropInfo.GetValue(pclsObject)) )
            { string varVal = string.Empty; }
          }
          return pclsObject;                                                   // -----
        }                                                                      // -----

        // -----
        // ----- Métodos que atendem as rotas do Web-Api
        // -----

        // -----
        // ----- GET - api/ObjectMeasure/{ObmId}
        // -----

        // -----
        public async Task<ObjectMeasure> funcGetItemByKeyAsync(string pObmId) // -----
        {                                                                      // -----
          // Unlike the other lookups, this one loads a new configuration on every call and ignores
          // both _clsConfig and the constructor argument.
          Configuration vclsConfig = await (new clsDataConfig())               // -----
                                           .funcGetItemByKeyAsync("", true);   // -----
          string varSqlStr =                                                   // -----
                     $"Profile = '{vclsConfig.ID}' AND ObmId = '{pObmId?.Replace("'", "''")}'"; // -----
          // The first match or null; funcFixObject accepts null, so a miss returns null.
          ObjectMeasure clsRet = (await funcGetByFilterAsync(varSqlStr, "", 0, 0)) // -----
             .FirstOrDefault();                                                // -----
          return funcFixObject(clsRet);                                        // -----
        }                                                                      // -----
        public async Task<ObjectMeasure> funcGetItemByMeaIdAsync(string pMeaId) // -----
        {                                                                      // -----
          // Uses the cached or lazily loaded profile, and returns the first row with this MeaId.
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          string varSqlStr =                                                   // -----
                     $"Profile = '{_clsConfig.ID}' AND MeaId = '{pMeaId?.Replace("'", "''")}'"; // -----
          ObjectMeasure clsRet = (await funcGetByFilterAsync(varSqlStr, "", 0, 0)) // -----
             .FirstOrDefault();                                                // -----
          return funcFixObject(clsRet);                                        // -----
        }                                                                      // -----
        public async Task<ObjectMeasure> funcGetItemByMeaExtIdAsync(string pMeaExtId) // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // Same as the MeaId lookup, but on MeaExtId; a miss returns null.
          string varSqlStr =                                                   // -----
                     $"Profile = '{_clsConfig.ID}' AND MeaExtId = '{pMeaExtId?.Replace("'", "''")}'"; // -----
          ObjectMeasure clsRet = (await funcGetByFilterAsync(varSqlStr, "", 0, 0))
             .FirstOrDefault();                                                // -----
          return funcFixObject(clsRet);                                        // -----
        }                                                                      // -----
        public async Task<List<ObjectMeasure>>                                 // -----
                     funcGetListByMeaExtIdAsync(string pMeaExtId)              // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // Returns every row of the profile with this MeaExtId, with defaults applied.
          string varSqlStr =                                                   // -----
                     $"Profile = '{_clsConfig.ID}' AND MeaExtId = '{pMeaExtId?.Replace("'", "''")}'"; // -----
          List<ObjectMeasure> clsRet = await funcGetByFilterAsync(varSqlStr, "", 0, 0); // -----
          return funcFixObjList(clsRet);                                       // -----
        }                                                                      // -----
        public async Task<List<ObjectMeasure>>                                 // -----
                     funcGetListByMeaIdAsync(string pMeaId)                    // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // Returns every row of the profile with this MeaId, with defaults applied.
          string varSqlStr =                                                   // -----
                     $"Profile = '{_clsConfig.ID}' AND MeaId = '{pMeaId?.Replace("'", "''")}'"; // -----
          List<ObjectMeasure> clsRet =                                         // -----
                       await funcGetByFilterAsync(varSqlStr, "", 0, 0);        // -----
          return funcFixObjList(clsRet);                                       // -----
        }                                                                      // -----

        /// <summary>
        /// No profile filter: returns rows of every profile, with defaults applied. It never loads
        /// the configuration.
        /// </summary>
        public async Task<List<ObjectMeasure>> funcGetFullListAsync()          // -----
        {                                                                      // -----
          // -----
          // ----- Coletando full-list de OBM da tabela local.
          // -----
          List<ObjectMeasure> vclsObmFullList =                                // -----
                     await funcGetByFilterAsync("", "", 0, 0);              // -----
          return funcFixObjList(vclsObmFullList);                              // -----

        }                                                                      // -----

        // -----
        // ----- GET - api/ObjectMeasure
        // -----
        public async Task<List<ObjectMeasure>> funcGetListAsync()
        {
          // Loads the profile if needed; unlike funcGetFullListAsync, only this profile's rows are
          // returned.
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // -----
          // ----- Coletando full-list de OBM da tabela local.
          // -----
          string varSqlStr = $"Profile = '{_clsConfig.ID}'";                   // -----
          List<ObjectMeasure> vclsObmFullList =                                // -----
                     await funcGetByFilterAsync(varSqlStr, "", 0, 0);        // -----
          return funcFixObjList(vclsObmFullList);                              // -----

        }                                                                      // -----

        // -----
        // ----- POST - api/ObjectMeasure/{Object}
        // -----
        public async Task<int> funcInsertAsync(ObjectMeasure pObject)          // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----
          // Any Profile the caller set is overwritten before the insert.
          pObject.Profile = _clsConfig.ID;                                     // -----
          return await funcInsertByObjectAsync(pObject);                       // -----
        }                                                                      // -----
        public async Task<int>
                funcInsertByListAsync(List<ObjectMeasure> pObjList)          // -----
        {                                                                      // -----
          // Loads through a new clsDataConfig rather than the _clsDataConfig field; the loaded
          // configuration is still kept in _clsConfig.
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await (new clsDataConfig()).funcGetItemByKeyAsync("", true); } // -----
          // Every object is stamped with the profile before the single list insert; a null list
          // throws.
          foreach ( ObjectMeasure vclsObm in pObjList)                         // -----
          {                                                                    // -----
            vclsObm.Profile = _clsConfig.ID;                                   // -----
          }                                                                    // -----
          return await funcInsertByObjectListAsync(pObjList);                  // -----
        }                                                                      // -----

        // -----
        // ----- PUT - api/ObjectMeasure
        // -----
        public async Task<int> funcUpdateAsync(ObjectMeasure pObject)          // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----
          pObject.Profile = _clsConfig.ID;                                     // -----
          return await funcUpdateByObjectAsync(pObject);                       // -----
        }                                                                      // -----
        public async Task<int>                                                 // -----
                funcUpdateByListAsync(List<ObjectMeasure> pObjList)          // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await (new clsDataConfig()).funcGetItemByKeyAsync("", true); } // -----
          // Stamps every object with the current profile, so a batch update cannot move rows to
          // another profile.
          foreach ( ObjectMeasure vclsObm in pObjList)                         // -----
          {                                                                    // -----
            vclsObm.Profile = _clsConfig.ID;                                   // -----
          }                                                                    // -----
          return await funcUpdateByObjectListAsync(pObjList);                  // -----
        }                                                                      // -----

        // -----
        // ----- DELETE - api/ObjectMeasure
        // -----
        public async Task<int> funcDeleteAsync(ObjectMeasure pObject)          // -----
        {                                                                      // -----
            // Single and list deletes pass objects straight through and do not check or load the
            // profile.
            return await funcDeleteByObjectAsync(pObject);                     // -----
        }                                                                      // -----
        public async Task<int>
                funcDeleteByListAsync(List<ObjectMeasure> pObjList)          // -----
        {                                                                      // -----
          return await funcDeleteByObjectListAsync(pObjList);                  // -----
        }                                                                      // -----

    }                                                                          // -----
}
