/*
 * Reads and writes InstallMeasure rows scoped to one profile: every query filters on Profile equal
 * to the configuration's ID, and insert and update stamp that ID on the object. The configuration
 * comes from the constructor or, when null, is loaded once through clsDataConfig and then kept for
 * the rest of the instance's life. Lookups go by InmId, by InsId, MeaId and InmDate together, by
 * MeaId alone or with InmDate, or by InsId. Delete is the only call that does not touch the
 * profile.
 */
using System;
using System.Collections.Generic;
using util.fiscal.io;
using System.Linq;
using System.Threading.Tasks;

namespace data.fiscal.io
{
    /// <summary>
    /// Each instance carries its own configuration, so two instances built with different
    /// configurations read and write different profiles.
    /// </summary>
    public class clsDataInstallMeasure : clsAbsDataAccess<InstallMeasure>
    {
        //
        // ----- Propriedades da Classe objeto
        //
        private Configuration _clsConfig;                                      // -----
        /// <summary>
        /// Used only to load the configuration when none was passed to the constructor.
        /// </summary>
        private clsDataConfig _clsDataConfig = new clsDataConfig();

        //
        // ----- Métodos
        //
        public clsDataInstallMeasure(Configuration pclsConfig)                 // -----
        {                                                                      // -----
            // Passing null defers loading: the first call that needs the profile loads it.
            _clsConfig = pclsConfig;                                           // -----
        }                                                                      // -----

        //
        // ----- Métodos que atendem as rotas do Web-Api
        //

        // -----
        // ----- GET - api/InstallMeasure/{InmId}
        public async Task<InstallMeasure> funcGetItemByKeyAsync(               // -----
                                                         string pInmId)        // -----
        {                                                                      // -----
          // This guard runs before every profile-scoped call, so the configuration is fetched once
          // and reused until the instance is dropped.
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // The profile ID is interpolated as is, and only the InmId has its quotes doubled.
          string varSqlStr = $"Profile = '{_clsConfig.ID}' AND InmId = '{pInmId?.Replace("'", "''")}'";  // -----
          return
             (await funcGetByFilterAsync(varSqlStr, "", 0, 0))                 // -----
             .FirstOrDefault();                                                // -----
        }                                                                      // -----

        public async Task<InstallMeasure> funcGetItemByDateAsync(              // -----
                                                           string pInsId,      // -----
                                                           string pMeaId,      // -----
                                                           string pInmDate)    // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // All four conditions must match; the first matching row is returned, or null.
          string varSqlStr = $"Profile = '{_clsConfig.ID}' AND InsId = '{pInsId?.Replace("'", "''")}'";  // -----
          varSqlStr +=
                $"AND MeaId = '{pMeaId?.Replace("'", "''")}' AND InmDate = '{pInmDate?.Replace("'", "''")}'"; // -----

          return
             (await funcGetByFilterAsync(varSqlStr, "", 0, 0))                 // -----
             .FirstOrDefault();                                                // -----
        }                                                                      // -----

        public async Task<List<InstallMeasure>>                                // -----
                          funcGetListByMeaIdAndDateAsync(string pMeaId)        // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // Filters only on profile and MeaId, so all dates for that measure are returned.
          string varSqlStr = $"Profile = '{_clsConfig.ID}'";                   // -----
          varSqlStr +=
                $" AND MeaId = '{pMeaId?.Replace("'", "''")}'";                // -----

          return
             await funcGetByFilterAsync(varSqlStr, "", 0, 0);                  // -----
        }                                                                      // -----

        // -----
        public async Task<List<InstallMeasure>>                                // -----
                          funcGetListByMeaIdAndDateAsync(string pMeaId,        // -----
                                                         string pInmDate)      // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // Adds InmDate to the filter, so the result holds only rows for that measure on that
          // date.
          string varSqlStr = $"Profile = '{_clsConfig.ID}'";                   // -----
          varSqlStr +=
                $" AND MeaId = '{pMeaId?.Replace("'", "''")}' AND InmDate = '{pInmDate?.Replace("'", "''")}'"; // -----

          return
             await funcGetByFilterAsync(varSqlStr, "", 0, 0);                  // -----
        }                                                                      // -----

        // -----
        public async Task<List<InstallMeasure>>                                // -----
                          funcGetListByInsIdAsync(string pInsId)               // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // All measures for one InsId within the profile.
          string varSqlStr = $"Profile = '{_clsConfig.ID}' AND InsId = '{pInsId?.Replace("'", "''")}'"; // -----
          return
             await funcGetByFilterAsync(varSqlStr, "", 0, 0);                  // -----
        }                                                                      // -----

        // -----
        // ----- GET - api/InstallMeasure
        public async Task<List<InstallMeasure>> funcGetListAsync()             // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----

          // Every row of the current profile; rows of other profiles are never returned here.
          string varSqlStr = $"Profile = '{_clsConfig.ID}'";                   // -----
          return await funcGetByFilterAsync(varSqlStr, "", 0, 0);              // -----

        }                                                                      // -----

        // -----
        // ----- POST - api/InstallMeasure/{Object}
        public async Task<int> funcInsertAsync(InstallMeasure pObject)         // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----
          // Any Profile the caller set is overwritten, so the row always lands in this instance's
          // profile.
          pObject.Profile = _clsConfig.ID;                                     // -----
          return await funcInsertByObjectAsync(pObject);                       // -----
        }                                                                      // -----

        // -----
        // ----- PUT - api/InstallMeasure
        public async Task<int> funcUpdateAsync(InstallMeasure pObject)         // -----
        {                                                                      // -----
          if ( _clsConfig == null)                                             // -----
          { _clsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true); } // -----
          // Same as insert: the update is forced into the current profile.
          pObject.Profile = _clsConfig.ID;                                     // -----
          return await funcUpdateByObjectAsync(pObject);                       // -----
        }                                                                      // -----

        // -----
        // ----- DELETE - api/InstallMeasure
        public async Task<int> funcDeleteAsync(InstallMeasure pObject)         // -----
        {                                                                      // -----
          // Deletes the given object without loading the configuration or checking its Profile.
          return await funcDeleteByObjectAsync(pObject);                       // -----
        }                                                                      // -----

    }
}
