/*
 * Loads, creates and saves the Configuration row for this computer. funcGetItemByKeyAsync picks
 * the row by an explicit ID, by the name set through funcSetUserName, or by the stored fingerprint
 * joined to the operating system user name with a hyphen. It then repairs or creates the row,
 * fills defaults and caches a clone in the static _clsBuffer. funcInsertAsync and funcUpdateAsync
 * keep that buffer in step, so each update is compared against the last known values. The static
 * fields are shared by every instance, so changing the user name, resetting or deleting clears the
 * buffer and the next read goes back to the database. funcGetFingerPrint and funcGetDevUserId
 * split an ID into its fingerprint part and its user part; they are used to build IDs and by
 * funcIsNewSerial.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io
{
    /// <summary>
    /// All state is held in static fields, so every instance of this class reads and writes the
    /// same buffer, external user name and default row.
    /// </summary>
    public class clsDataConfig : clsAbsDataAccess<Configuration>
    {
        //Para conseguir controlar o update de campos, no caso das configurações, foi preciso criar um buffer para armazenar o valor inicial do objeto
        //que será alterado. Depois, com esse buffer, é feito um comparativo de cada campo e somente se for diferente o campo será atualizado.
        //Com essa solução, foi possível criar um tratamento para corrigir falhas de atualização das configurações entre diversos computadores rodando a nota fiscal.
        private static Configuration _clsBuffer = null;

        /// <summary>
        /// Criado para identificar se está sendo feito login em nome de outro usuário
        /// </summary>
        private static String _ExtUserName;

        /// <summary>
        /// Cached copy of the row with ID "MONITOR". It is filled on the first call to
        /// funcGetDefaultAsync and kept for the life of the process; callers only ever receive
        /// clones of it.
        /// </summary>
        private static Configuration _clsDefault = null;

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal in a filter
        /// string. A null input becomes an empty string, for example O'Hara becomes O''Hara.
        /// </summary>
        private static String funcSqlText(String pValue)
        {
            return (pValue ?? String.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Clears the buffer so that the next funcGetItemByKeyAsync reloads the row under the new
        /// name instead of returning a clone cached for the previous user.
        /// </summary>
        public void funcSetUserName(String pUserName)
        {
            _ExtUserName = pUserName;
            _clsBuffer = null;
        }

        /// <summary>
        /// With pResetFingerPrint set, the stored fingerprint is also emptied. A later lookup then
        /// has no fingerprint to match and builds its filters from an empty prefix.
        /// </summary>
        public void funcResetBuffer(bool pResetFingerPrint = false)
        {
            _clsBuffer = null;

            if (pResetFingerPrint)
            {
                clsFingerPrint.Set(string.Empty);
            }
        }

        /// <summary>
        /// Reads only the in-memory buffer and never touches the database. When nothing has been
        /// loaded yet, it returns a new, empty Configuration rather than null.
        /// </summary>
        public Configuration funcGetItemFromBuffer()
        {
            Configuration _clsReturn = _clsBuffer;

            if (_clsReturn == null)
            {
                return new Configuration();
            }

            // A clone is returned so that edits by the caller cannot change the buffer that
            // funcUpdateAsync compares against.
            _clsReturn = _clsReturn.GetClone();

            return _clsReturn;
        }

        /// <summary>
        /// Returns the "MONITOR" row, creating it with store "DBASRV" when the table has none. The
        /// row is written only when it was just created, so the in-memory change to "FOLDER" below
        /// is not saved for a row that already existed.
        /// </summary>
        private async Task<Configuration> funcGetDefaultAsync()
        {
            Configuration _clsReturn = null;
            if (_clsDefault != null)
            {
                return _clsDefault.GetClone();
            }

            string _Filter = " ID = 'MONITOR'";

            _clsDefault = (await funcGetByFilterAsync(_Filter)).FirstOrDefault();

            bool _MustInsert = false;
            if (_clsDefault == null)
            {
                _clsDefault = new Configuration()
                {
                    ID = "MONITOR",
                    ZalnolixFileStore = "DBASRV",
                };

                _MustInsert = true;
            }

            // Any store value other than "DBASRV", including empty, is changed to "FOLDER" in the
            // cached copy.
            if (!clsFunction.IsEqual(_clsDefault.ZalnolixFileStore, "DBASRV"))
            {
                _clsDefault.ZalnolixFileStore = _clsDefault.ZalnolixFileStore = "FOLDER";
            }

            if (_MustInsert)
            {
                await funcInsertByObjectAsync(_clsDefault, false);
            }

            _clsReturn = _clsDefault.GetClone();

            return _clsReturn;
        }

        /// <summary>
        /// Pega as configuração da qual o Email do Usuário faz parte do Finger Print.
        /// Registra email_Add e Text_Email para identificar as configurações, porém ...
        /// ... envia a configuração referente ao "UserName" do logado no computador.
        /// </summary>
        /// <param name="pConfigId"></param>
        /// <param name="pBuffer"></param>
        /// <returns></returns>
        public async Task<Configuration> funcGetItemByKeyAsync(String pConfigId = "", Boolean pBuffer = true)
        {

            // Runs the lookup chain described in the file overview. It returns a buffer clone when
            // the cached ID already matches, otherwise it queries in stages and normalizes the
            // result before caching it.
            Configuration _varObjeto = new Configuration();
            if (!pBuffer)
            {
                _clsBuffer = null;
            }

            Configuration _varBuffer = _clsBuffer;
            String _fingerPrint = clsFingerPrint.Get();

            // Only one branch is taken. When pConfigId is given and the buffer holds another ID,
            // the later branches are not tried and the code falls through to the database queries.
            if (!clsFunction.IsEmpty(pConfigId) && (_varBuffer != null))
            {
                if (clsFunction.IsEqual(_varBuffer.ID, pConfigId))
                {
                    return _varBuffer.GetClone();
                }
            }
            else if (!clsFunction.IsEmpty(_ExtUserName) && (_varBuffer != null))
            {
                if (clsFunction.IsEqual(_varBuffer.ID, _ExtUserName))
                {
                    return _varBuffer.GetClone();
                }
            }
            else if ((_varBuffer != null))
            {
                String _searchId = _fingerPrint + "-" + Environment.UserName;
                if (clsFunction.IsEqual(_varBuffer.ID, _searchId))
                {
                    return _varBuffer.GetClone();
                }
            }

            Boolean _MustInsert = false;
            Boolean _MustUpdate = false;
            List<Configuration> _LstPersistentObjectBase = new List<Configuration>();
            String _Filter = String.Empty;

            // The queries run in order and each runs only while the list is still empty. First ID
            // equal to pConfigId, then an ID ending in "-pConfigId" with an email, then the
            // external user name, then fingerprint-user with an email, then a LIKE on
            // fingerprint%user, then the bare fingerprint.
            if (!clsFunction.IsEmpty(pConfigId))
            {
                _Filter = " ID = '" + funcSqlText(pConfigId) + "'";
                _LstPersistentObjectBase = await funcGetByFilterAsync(_Filter);
            }
            //tenta pegar a configuração pelo final do pConfigId ...
            if (_LstPersistentObjectBase.Count <= 0 && !clsFunction.IsEmpty(pConfigId))
            {
                _Filter = " ID LIKE '%-" + funcSqlText(pConfigId) + "'";
                _Filter = _Filter + " AND UserEmail <> '' AND UserEmail IS NOT NULL ";
                _LstPersistentObjectBase = await funcGetByFilterAsync(_Filter);
            }
            if (_LstPersistentObjectBase.Count <= 0 && !clsFunction.IsEmpty(_ExtUserName))
            {
                _Filter = " ID = '" + funcSqlText(_ExtUserName) + "'";
                _LstPersistentObjectBase = await funcGetByFilterAsync(_Filter);
            }
            if (_LstPersistentObjectBase.Count <= 0)
            {
                _Filter = " ID = '" + funcSqlText(_fingerPrint) + "-" + funcSqlText(Environment.UserName) + "'";
                _Filter = _Filter + " AND UserEmail <> '' AND UserEmail IS NOT NULL ";
                _LstPersistentObjectBase = await funcGetByFilterAsync(_Filter);
            }
            if (_LstPersistentObjectBase.Count <= 0)
            {
                _Filter = " ID LIKE '" + funcSqlText(_fingerPrint) + "%" + funcSqlText(Environment.UserName) + "'";
                _Filter = _Filter + " AND UserEmail <> '' AND UserEmail IS NOT NULL ";
                _LstPersistentObjectBase = await funcGetByFilterAsync(_Filter);

                // A row found only through this loose LIKE is marked for insert, so a row with the
                // exact fingerprint-user ID is written below.
                if (_LstPersistentObjectBase.Count > 0)
                {
                    _MustInsert = true;
                }
            }
            if (_LstPersistentObjectBase.Count <= 0)
            {
                _Filter = " ID = '" + funcSqlText(_fingerPrint) + "'";
                _LstPersistentObjectBase = await funcGetByFilterAsync(_Filter);
                // A row keyed only by the bare fingerprint is likewise copied into a new row with
                // the fingerprint-user ID.
                if (_LstPersistentObjectBase.Count > 0)
                {
                    _MustInsert = true;
                }
            }

            //para garantir que todas as configurações estão populadas com np mesma finger print ...
            _varObjeto = _LstPersistentObjectBase.FirstOrDefault(r => !clsFunction.IsEmpty(r.UserEmail));

            //tenta pegar o item pelo fingerprint completo do usuário e ID da configuração completo ...
            if (_varObjeto == null)
            {
                String _varSearchId = _fingerPrint + "-" + Environment.UserName;
                _varObjeto = _LstPersistentObjectBase.FirstOrDefault(r => clsFunction.IsEqual(r.ID, _varSearchId, true));
            }

            if (_varObjeto == null)
            {
                _varObjeto = _LstPersistentObjectBase.FirstOrDefault();
            }

            //se não achar um email valido, procura um email valido no campo do userName, caso alguém ...
            //... sobre escreva o finger print definido para funcionar ...

            if (_varObjeto != null && clsFunction.IsEmpty(_varObjeto.UserEmail))
            {
                // The fingerprint is first stripped of a trailing "-user" or "-pConfigId" so the
                // pattern fingerprint-%-user can reach IDs that carry an extra middle segment. For
                // example, "ABC-user1" becomes "ABC" and the filter is ID LIKE 'ABC-%-user1'.
                _fingerPrint = funcGetFingerPrint(_fingerPrint, pConfigId, Environment.UserName);
                _Filter = " ID LIKE '" + funcSqlText(_fingerPrint) + "-%-" + funcSqlText(Environment.UserName) + "'";

                Configuration _varObjetoTrue = (await funcGetByFilterAsync(_Filter)).FirstOrDefault(r => !clsFunction.IsEmpty(r.UserEmail));
                if (_varObjetoTrue != null)
                {
                    _varObjeto = _varObjetoTrue.GetClone();
                    // The row that has an email replaces the one that had none and is marked for
                    // update. Its ID is rewritten below to fingerprint-user, so the update targets
                    // that ID.
                    _MustUpdate = true;
                }

            }

            // Every row that is inserted, updated or created from nothing gets the ID
            // fingerprint-user and store "DBASRV" before it is written.
            if ((_MustInsert || _MustUpdate) || _varObjeto == null)
            {
                if (_varObjeto == null)
                {
                    _varObjeto = new Configuration();
                    _MustInsert = true;
                }

                _fingerPrint = funcGetFingerPrint(_fingerPrint, pConfigId, Environment.UserName);

                _varObjeto.ID = _fingerPrint + "-" + Environment.UserName;
                _varObjeto.ZalnolixFileStore = "DBASRV";
                if (_MustInsert)
                {
                    _varObjeto = await funcInsertAsync(_varObjeto);
                }
                else
                {
                    _varObjeto = await funcUpdateAsync(_varObjeto);
                }

            }

            if (_varObjeto == null)
            {
                _varObjeto = new Configuration();
            }

            // The fingerprint is taken back out of the final ID; for example, ID "ABC-user1" with
            // user "user1" gives "ABC". It is saved only for a plain lookup, so a lookup by
            // explicit ID or for another user leaves the stored fingerprint unchanged.
            _fingerPrint = funcGetFingerPrint(_varObjeto.ID, pConfigId, Environment.UserName);
            if (clsFunction.IsEmpty(pConfigId) && clsFunction.IsEmpty(_ExtUserName))
            {
                clsFingerPrint.Set(_fingerPrint);
            }

            // Both email fields are passed through funcFixEmail before defaults are applied, so
            // the buffer and the caller see the same values.
            _varObjeto.EmailAddress = clsFunction.funcFixEmail(_varObjeto.EmailAddress);
            _varObjeto.UserEmail = clsFunction.funcFixEmail(_varObjeto.UserEmail);

            if (clsFunction.IsEmpty(_varObjeto.ZalnolixType))
            {
                _varObjeto.ZalnolixType = "SQLLITE";
            }

            // Backup defaults are filled only when BackupActive is not empty; an inactive backup
            // keeps its empty destination and type.
            if (!clsFunction.IsEmpty(_varObjeto.BackupActive))
            {
                if (clsFunction.IsEmpty(_varObjeto.BackupDestin))
                {
                    _varObjeto.BackupDestin = "FOLDER";
                }
                if (clsFunction.IsEmpty(_varObjeto.BackupType))
                {
                    _varObjeto.BackupType = "DIFR";
                }
            }

            if (clsFunction.IsEmpty(_varObjeto.ZalnolixDesc))
            {
                _varObjeto.ZalnolixDesc = "Conexão Padrão";
            }

            // With a local database, the store is copied from the "MONITOR" row. Otherwise a store
            // other than "DBASRV" is replaced by the store and folder of the first non-MONITOR row
            // that uses "DBASRV", if there is one, and saved at once.
            intDatabase _varclsDatabase = await new clsZalnolixFactory().funcGetClassAsync();
            if (_varclsDatabase.funcIsLocalZalnolix())
            {
                var _DefaultConfig = await funcGetDefaultAsync();
                _varObjeto.ZalnolixFileStore = _DefaultConfig.ZalnolixFileStore;
            }
            else if (!clsFunction.IsEqual(_varObjeto.ZalnolixFileStore, "DBASRV"))
            {
                //Para os casos em que a aplicação é fechada antes de salvar a configuração ...
                var _Configuration = (await funcGetListAsync()).Where(c => !String.Equals(c.ID, "MONITOR")).ToList().FirstOrDefault(r => clsFunction.IsEqual(r.ZalnolixFileStore, "DBASRV"));
                if (_Configuration != null)
                {
                    _varObjeto.ZalnolixFileStore = _Configuration.ZalnolixFileStore;
                    _varObjeto.ZalnolixFileFolder = _Configuration.ZalnolixFileFolder;
                }

                await funcUpdateAsync(_varObjeto);
            }
            else
            {
                _varObjeto.ZalnolixFileStore = "DBASRV";
            }

            if (_varObjeto != null)
            {
                // The buffer holds a clone, so later changes to the returned object show up as
                // differences in funcUpdateAsync.
                _clsBuffer = _varObjeto.GetClone();
            }

            return _varObjeto;
        }

        /// <summary>
        /// Insere uma configuração para retornar o clone do entityBase da tabela de configuração.
        /// Este método foi criado para conseguir efetuar o controle da atualização do cadastro, evitando conflitos entre PC's diferentes.
        /// </summary>
        /// <param name="pObject"></param>
        /// <returns></returns>
        public async Task<Configuration> funcInsertAsync(Configuration pObject)
        {
            // When pObject has no ID, one is filled in the same way as in funcUpdateAsync: the
            // external user name, else fingerprint-user.
            Configuration _varObjeto = null;

            if (clsFunction.IsEmpty(pObject.ID))
            {
                if (!clsFunction.IsEmpty(_ExtUserName))
                {
                    pObject.ID = _ExtUserName;
                }
                else
                {
                    pObject.ID = clsFingerPrint.Get() + "-" + Environment.UserName;
                }
            }

            if (pObject != null)
            {
                _clsBuffer = pObject.GetClone();
            }


            intDatabase _varclsDatabase = await new clsZalnolixFactory().funcGetClassAsync();
            List<Configuration> _varConfigList = await funcGetListAsync();

            // With a local database, the store comes from the "MONITOR" row. Otherwise "DBASRV" is
            // set when any non-MONITOR row already uses it or when there are no rows at all; in
            // any other case the caller's value is kept.
            if (_varclsDatabase.funcIsLocalZalnolix())
            {
                var _DefaultConfig = await funcGetDefaultAsync();
                pObject.ZalnolixFileStore = _DefaultConfig.ZalnolixFileStore;
            }
            else
            {
                _varConfigList = _varConfigList.Where(c => !String.Equals(c.ID, "MONITOR")).ToList();
                //A configuração que pega a base de dados stá setada para SERVIDOR por padrão. Então, ele só irá salvar essa configuração
                //No caso de ser a primeira configuração, ou seja, a que define a base de dados do computador.

                if (_varConfigList.Any(r => clsFunction.IsEqual(r.ZalnolixFileStore, "DBASRV")) || (_varConfigList.Count == 0))
                {
                    pObject.ZalnolixFileStore = "DBASRV";
                }

            }

            // An existing row with the same ID turns the insert into an update. The buffer is
            // first set to the stored row so that funcUpdateAsync compares the new values against
            // what is in the table, and pObject takes the stored spelling of the ID.
            _varObjeto = _varConfigList.FirstOrDefault(r => clsFunction.IsEqual(r.ID, pObject.ID, true));

            if (_varObjeto != null)
            {
                pObject.ID = _varObjeto.ID;
                _clsBuffer = _varObjeto.GetClone();
                await funcUpdateAsync(pObject);
            }
            else
            {
                await funcInsertByObjectAsync(pObject, false);
            }

            // The buffer always ends as a clone of the object just written, whichever path was
            // taken.
            _clsBuffer = pObject.GetClone();
            return pObject;
        }

        /// <summary>
        /// Returns the text after the last hyphen, or the operating system user name when there is
        /// no hyphen. For example, "ABC-DEF-user1" gives "user1", and "ABC" gives the current user
        /// name.
        /// </summary>
        public String funcGetDevUserId(String pProfile)
        {
            String _Profile = clsFunction.funcGetValue(pProfile);
            String _devUserId = String.Empty;

            int _lastHyphenIndex = _Profile.LastIndexOf("-");
            if (_lastHyphenIndex >= 0)
            {
                _devUserId = clsFunction.funcSubString(_Profile, _lastHyphenIndex + 1, 999);
            }
            else
            {
                _devUserId = Environment.UserName;
            }

            return _devUserId;
        }

        /// <summary>
        /// Removes a trailing "-pUserName" or, failing that, "-pConfigId" from pProfile; both
        /// suffix checks ignore case. For example, ("ABC-user1", "", "user1") gives "ABC". The
        /// regex branch is a further attempt at removing the user suffix when neither EndsWith
        /// check matched.
        /// </summary>
        public String funcGetFingerPrint(String pProfile, String pConfigId, String pUserName)
        {
            String _Profile = clsFunction.funcGetValue(pProfile);
            String _confidId = clsFunction.funcGetValue(pConfigId);
            String _userName = clsFunction.funcGetValue(pUserName);

            if ((!clsFunction.IsEmpty(_userName)) && _Profile.EndsWith("-" + _userName, StringComparison.OrdinalIgnoreCase))
            {
                _Profile = _Profile.Substring(0, _Profile.Length - ("-" + _userName).Length);
            }
            else if ((!clsFunction.IsEmpty(_confidId)) && _Profile.EndsWith("-" + _confidId, StringComparison.OrdinalIgnoreCase))
            {
                _Profile = _Profile.Substring(0, _Profile.Length - ("-" + _confidId).Length);
            }
            else if ((!clsFunction.IsEmpty(_userName)))
            {
                _Profile = System.Text.RegularExpressions.Regex.Replace(
                    _Profile,
                    ("-" + _userName) + "$",
                    "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            // Results longer than 39 characters are passed through funcSubString with 39.
            if (_Profile.Length > 39)
            {
                _Profile = clsFunction.funcSubString(_Profile, 39);
            }

            return _Profile;
        }

        /// <summary>
        /// Adds up the non-negative results of each delete and reports success only when the sum
        /// equals the number of rows. For example, 3 rows each returning 1 gives 3 == 3, so true.
        /// The buffer and the stored fingerprint are cleared even when some deletes fail.
        /// </summary>
        public async Task<bool> funcDeleteAll()
        {
            List<Configuration> _LstConfig = await funcGetListAsync();
            int totalConfigs = _LstConfig.Count();
            int deletedConfigs = 0;

            foreach (var _Config in _LstConfig)
            {
                var result = await funcDeleteByObjectAsync(_Config);
                deletedConfigs += result < 0 ? 0 : result;
            }

            funcResetBuffer(true);

            return deletedConfigs == totalConfigs;
        }

        /// <summary>
        /// This method hides the base method with new, so the buffer is reset only when the call is
        /// made through a clsDataConfig reference.
        /// </summary>
        public new async Task<int> funcDeleteByObjectAsync(Configuration config)
        {
            var result = await base.funcDeleteByObjectAsync(config);
            funcResetBuffer();
            return result;
        }

        /// <summary>
        /// Loads the current row and fills only its empty connection fields from pModel, so values
        /// already stored take precedence. With pSave set, it writes through
        /// funcUpdateByObjectAsync directly instead of funcUpdateAsync.
        /// </summary>
        public async Task<Configuration> funcSyncZalnolixDataAsync(Configuration pModel, bool pSave)
        {
            var _clsConfig = await funcGetItemByKeyAsync();
            if (_clsConfig == null)
            {
                return pModel;
            }

            if (pModel == null)
            {
                return _clsConfig;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixDesc))
            {
                _clsConfig.ZalnolixDesc = pModel.ZalnolixDesc;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixType))
            {
                _clsConfig.ZalnolixType = pModel.ZalnolixType;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixName))
            {
                _clsConfig.ZalnolixName = pModel.ZalnolixName;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixServer))
            {
                _clsConfig.ZalnolixServer = pModel.ZalnolixServer;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixService))
            {
                _clsConfig.ZalnolixService = pModel.ZalnolixService;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixPort))
            {
                _clsConfig.ZalnolixPort = pModel.ZalnolixPort;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixUserId))
            {
                _clsConfig.ZalnolixUserId = pModel.ZalnolixUserId;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixPassword))
            {
                _clsConfig.ZalnolixPassword = pModel.ZalnolixPassword;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixConStr))
            {
                _clsConfig.ZalnolixConStr = pModel.ZalnolixConStr;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixFileStore))
            {
                _clsConfig.ZalnolixFileStore = pModel.ZalnolixFileStore;
            }

            if (clsFunction.IsEmpty(_clsConfig.ZalnolixFileFolder))
            {
                _clsConfig.ZalnolixFileFolder = pModel.ZalnolixFileFolder;
            }

            if (pSave)
            {
                await funcUpdateByObjectAsync(_clsConfig);
            }

            return _clsConfig;
        }

        public async Task<List<Configuration>> funcGetListAsync(intDatabase pclsDatabase)
        {
            var _RetVal = await funcGetByFilterAsync(pclsDatabase);
            return _RetVal;
        }

        public async Task<List<Configuration>> funcGetListAsync()
        {
            var _RetVal = await funcGetByFilterAsync();
            return _RetVal;
        }

        /// <summary>
        /// Skips the database when pObject equals the buffer. Otherwise it passes the buffer as the
        /// baseline to funcUpdateByObjectAsync, then makes the buffer a clone of pObject so the
        /// next update compares against these values.
        /// </summary>
        public async Task<Configuration> funcUpdateAsync(Configuration pObject)
        {
            if (clsFunction.IsEmpty(pObject.ID))
            {
                if (!clsFunction.IsEmpty(_ExtUserName))
                {
                    pObject.ID = _ExtUserName;
                }
                else
                {
                    pObject.ID = clsFingerPrint.Get() + "-" + Environment.UserName;
                }
            }

            if (this.funcIsEqual(typeof(Configuration), pObject, _clsBuffer))
            {
                _clsBuffer = pObject.GetClone();
                return pObject;
            }

            await funcUpdateByObjectAsync(pObject, _clsBuffer);
            _clsBuffer = pObject.GetClone();
            return pObject;
        }

        /// <summary>
        /// Overwrites the five backup fields on the caller's object and saves only the fields that
        /// differ from the buffer.
        /// </summary>
        public async Task<Configuration> funcSetDefaultBackupAsync(Configuration pObject)
        {
            pObject.BackupActive = "X";
            pObject.BackupType = "FULL";
            pObject.BackupDestin = "CLOUD";
            pObject.BackupFrequency = "EACH_120HOUR";
            pObject.BackupFolder = String.Empty;

            return await funcUpdateAsync(pObject);
        }

        /// <summary>
        /// Splits each serial into a user ID and a fingerprint and returns true when either part
        /// differs. For example, "ABC-user1" and "ABC-user2" both give the fingerprint "ABC" but
        /// different user IDs, so the result is true.
        /// </summary>
        public bool funcIsNewSerial(string pLocSerial, string pApiSerial)
        {
            var _Retorno = false;

            var _locUserId = funcGetDevUserId(pLocSerial);
            var _locFingerPrint = funcGetFingerPrint(pLocSerial, string.Empty, _locUserId);

            var _apiUserId = funcGetDevUserId(pApiSerial);
            var _apiFingerPrint = funcGetFingerPrint(pApiSerial, string.Empty, _apiUserId);

            if (!clsFunction.IsEqual(_apiFingerPrint, _locFingerPrint))
            {
                // Não é igual pois o fingerPrint enviado é falso
                _Retorno = true;
            }
            else if (!clsFunction.IsEqual(_apiUserId, _locUserId))
            {
                // Não é o mesmo computador, mas os finger prints são iguais. Login múltiplo
                _Retorno = true;
            }
            else if (!clsFunction.Contains(_apiFingerPrint, _locFingerPrint))
            {
                // Não é igual pois o fingerPrint enviado é falso
                _Retorno = true;
            }
            else if (!clsFunction.Contains(_apiUserId, _locUserId))
            {
                // Não é o mesmo computador, mas os finger prints são iguais. Identificou-se outro computador
                _Retorno = true;
            }

            return _Retorno;
        }

        /// <summary>
        /// Counts the rows whose UserEmail equals the given value, using an escaped equality
        /// filter.
        /// </summary>
        public async Task<long> funcGetTotalByUserEmailAsync(String pUserEmail)
        {
            var _filter = " UserEmail = '" + funcSqlText(pUserEmail) + "'";
            var _itemCount = await funcGetAbsTotalAsync(_filter);

            return _itemCount;
        }
    }
}
