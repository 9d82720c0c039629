/*
 * Keeps one process-wide cache of Filial rows, limited to those the current user may VIEW, and
 * serves lookups, lists, counts and edits on them as FilialView objects. Any lookup that finds the
 * cache empty fills it through funcLoadBufferList, which reads every row in the configured sort
 * and checks access one row at a time. Key, root and external-id lookups go to a filtered database
 * query when the cache has no match, unless told to stay in the cache. Insert, update and delete
 * write through the base data-access methods, add a sync entry, and then patch the cache with
 * funcSetBufferAsync. One static SemaphoreSlim guards every swap of the cache list, and this class
 * only replaces that list, never changes it in place, so readers that take no lock keep a stable
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations.Schema;
using ObjectsComparer;
using util.fiscal.io;
using System.Reflection;

namespace data.fiscal.io
{
    /// <summary>
    /// Data access for branches: stored Filial rows are changed into FilialView objects on the way
    /// out and copied back into Filial on the way in, with funcCopy doing the mapping both ways.
    /// </summary>
    public class clsDataFilial : clsAbsDataAccess<Filial>
    {
        /// <summary>
        /// The static cache is shared by all instances. It holds only the rows that passed the
        /// FILIAL-MANAGER VIEW check when it was loaded. An empty list means "not loaded", so many
        /// methods reload it on their next call.
        /// </summary>
        private static List<Filial> _clsBufferList = new List<Filial>();
        /// <summary>
        /// The sort clause used for the last load, or one that funcGetListAsync or
        /// funcGetListFromDbAsync stored when it found this empty; it is compared with the current
        /// parameter-driven sort.
        /// </summary>
        private static string _SqlSort = string.Empty;
        /// <summary>
        /// Used only during a cache load, to keep the rows the current user may VIEW.
        /// </summary>
        private static clsDataAuthAccess _clsDataAuthAccess = new clsDataAuthAccess();

        /// <summary>
        /// Holds one slot, so only one cache load, reset or patch runs at a time. SemaphoreSlim is
        /// not reentrant: code that holds it must not call funcLoadBufferList or
        /// funcSetBufferAsync, or it waits on itself forever.
        /// </summary>
        private static System.Threading.SemaphoreSlim _semaphore = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Reads and writes named parameters, such as the sort flags and the stored default branch
        /// key.
        /// </summary>
        private static clsDataParameter _clsDataParam = new clsDataParameter();

        //CARREGA LISTA DO CACHE
        public async Task<bool> funcBufferDataAsync()
        {
            // Fills the cache only if it is empty; a cache that is already loaded is left as it
            // is.
            return await funcLoadBufferList();
        }

        /// <summary>
        /// Drops the cache by swapping in a new empty list under the lock; the next lookup reloads
        /// it from the database.
        /// </summary>
        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync(); // Adquire o bloqueio assíncrono
                _clsBufferList = new List<Filial>();
            }
            finally
            {
                _semaphore.Release(); // Libera o bloqueio
            }
            return true;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. A'B
        /// becomes A''B; null becomes an empty string.
        /// </summary>
        private static string funcEscapeSqlValue(string pValue)
        {
            return pValue == null ? string.Empty : pValue.Replace("'", "''");
        }

        /// <summary>
        /// Builds the ORDER BY text from two parameters. Both set gives "Nome ASC, Cnpj ASC", only
        /// the first gives "Nome ASC", only the second gives "Cnpj ASC", and neither set, or any
        /// exception while reading them, falls back to "Nome ASC".
        /// </summary>
        private async Task<string> funcGetSqlSortAsync()
        {
            string varSqlSort = string.Empty;
            try
            {
                string varSortByDesct = await _clsDataParam.funcGetAsync("FILIAL_ORDERBY_DESCT");
                string varSortByIdent = await _clsDataParam.funcGetAsync("FILIAL_ORDERBY_IDENT");

                // Both flags count only when non-empty per clsFunction.IsEmpty; their actual
                // values are not looked at.
                if (!clsFunction.IsEmpty(varSortByDesct) && !clsFunction.IsEmpty(varSortByIdent))
                {
                    varSqlSort = "Nome ASC, Cnpj ASC";
                }
                else if (!clsFunction.IsEmpty(varSortByDesct))
                {
                    varSqlSort = "Nome ASC";
                }
                else if (!clsFunction.IsEmpty(varSortByIdent))
                {
                    varSqlSort = "Cnpj ASC";
                }
                else
                {
                    varSqlSort = "Nome ASC";
                }
            }
            catch
            {
                // A failing parameter read must not block loading, so the name sort is used.
                varSqlSort = "Nome ASC";
            }
            return varSqlSort;
        }

        /// <summary>
        /// Loads the cache from the database in the given sort, or in the parameter-driven sort
        /// when none is passed. The sort is read before the lock is taken, so the parameter reads
        /// never run while the semaphore is held.
        /// </summary>
        private async Task<bool> funcLoadBufferList(string pSqlSort = "")
        {
            if (clsFunction.IsEmpty(pSqlSort))
            {
                pSqlSort = await funcGetSqlSortAsync();
            }
            try
            {
                // WaitAsync sits inside the try, so the finally releases the slot on every path,
                // including the early return below.
                await _semaphore.WaitAsync(); // Adquire o bloqueio assíncrono
                // A second caller that was waiting on the lock finds the list already filled and
                // returns without another database read. A non-empty cache is therefore never
                // reloaded here, whatever sort was asked for.
                if (_clsBufferList.Count > 0)
                {
                    return true;
                }
                List<Filial> varTempList = new List<Filial>();
                // An empty filter reads every row; the sort decides the order of the cache and so
                // the order of unsorted list results.
                List<Filial> varclsRecords = await funcGetByFilterAsync("", pSqlSort);
                foreach (Filial varclsItem in varclsRecords)
                {
                    // Each row costs one awaited access check. Rows that fail it never enter the
                    // cache, so cache-only lookups can't return them.
                    if (await _clsDataAuthAccess.funcHasAccessAsync("FILIAL-MANAGER", "VIEW", varclsItem.CNPJ))
                    {
                        varTempList.Add(varclsItem);
                    }
                }
                // The finished list is assigned in one step, so readers see either the old list or
                // the complete new one, never a partial one.
                _clsBufferList = varTempList.ToList();
                _SqlSort = pSqlSort;
            }
            finally
            {
                _semaphore.Release(); // Libera o bloqueio
            }
            return true;
        }

        /// <summary>
        /// Builds an unsaved FilialView for a new branch. Name, document and state come from the
        /// partner when one is given. Flags and environment come from the default branch. Every
        /// scan stream gets an initial window so its first run starts from a past date.
        /// </summary>
        public async Task<FilialView> funcNewFilialAsync(Partner pclsPartner)
        {
            FilialView varclsFilial = new FilialView();
            varclsFilial.TipoDoc = "CNPJ";
            varclsFilial.TreeOpen = "X"; //VIEW STATE = N CLOSE, X OPEN

            //M852-ADD CERTIFICATE ACT 
            varclsFilial.CertifType = "A1"; //A1;A3

            //MODULO:PLACARD
            if (pclsPartner != null)
            {
                // Nome/NomeView and CNPJ/CNPJView start with the same values, so the display
                // fields match the stored ones until demo mode rewrites them in funcGetFilialView.
                varclsFilial.Nome = clsFunction.funcGetValue(pclsPartner.Name, "");
                varclsFilial.NomeView = clsFunction.funcGetValue(pclsPartner.Name, "");
                varclsFilial.CNPJ = clsFunction.funcGetValue(pclsPartner.ID, "");
                varclsFilial.CNPJView = clsFunction.funcGetValue(pclsPartner.ID, "");
                // The partner's state abbreviation is turned into a state code; when it isn't
                // found, Estado stays empty and the default branch's state is used below.
                var varclsEstado = await new clsDataEstado().funcGetItemBySiglaAsync(pclsPartner.CodUf);
                if (varclsEstado != null)
                {
                    varclsFilial.Estado = varclsEstado.Code;
                }
                //ACCORDING TO identifiers on COPARTNER FILIAL EMITENTE on Table PLACARD.dbo.COPARTNER
                if (clsFunction.funcIsCNPJ(varclsFilial.CNPJ))
                {
                    // The document type follows clsFunction.funcIsCNPJ, so a partner ID that fails
                    // that check is treated as CPF.
                    varclsFilial.TipoDoc = "CNPJ";
                }
                else
                {
                    varclsFilial.TipoDoc = "CPF";
                }
            }

            FilialView varclsDefault;
            // funcGetFilialDefaultAsync never returns null; with no stored branch it returns a
            // built-in default.
            varclsDefault = await funcGetFilialDefaultAsync();

            // Only fills the state when the partner gave none or gave an unknown abbreviation.
            if (clsFunction.IsEmpty(varclsFilial.Estado))
            {
                varclsFilial.Estado = varclsDefault.Estado;
            }

            // Feature flags are copied from the default branch, so a new branch behaves like the
            // default one.
            varclsFilial.DisableAutoScan = varclsDefault.DisableAutoScan;
            varclsFilial.GetNFeAndEvent = varclsDefault.GetNFeAndEvent;
            varclsFilial.NFeDownAuto = varclsDefault.NFeDownAuto;

            //AUTENTIQCAÇÃO TO FIX TO CURRENT TIME FROM SERVER
            DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
            // Inbound windows start 120 days before today at 00:00:01, built by formatting today's
            // date with a fixed time and parsing it back. LastScan is set to the present moment.
            // The "X" flag set just after makes the first run query from the window start.
            varclsFilial.FirstScanNFeIn = varDateTime.AddDays(-120).ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.LastScanNFe = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.NFeInFirstScan = "X"; //CASE X: POEM CONSULTAR PELO FirstScanNFeIn; CASE -:APENAS CONSULTA DE ACORDO COM NSU_NFE;
            varclsFilial.NFeInLastScan = string.Empty;

            varclsFilial.GetNFeInBot = string.Empty;
            varclsFilial.NFeInBotPoint = string.Empty;
            varclsFilial.NFeInBotDownAuto = string.Empty;

            varclsFilial.GetCTeAndEvent = varclsDefault.GetCTeAndEvent;
            varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
            varclsFilial.FirstScanCTeIn = varDateTime.AddDays(-120).ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.LastScanCTe = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.CTeInFirstScan = "X"; //CASE X: POEM CONSULTAR PELO FirstScanCTeIn; CASE -:APENAS CONSULTA DE ACORDO COM NSU_cte;
            varclsFilial.CTeInLastScan = string.Empty;

            varclsFilial.GetMDFeAndEvent = varclsDefault.GetMDFeAndEvent;
            varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
            varclsFilial.FirstScanMDFeIn = varDateTime.AddDays(-120).ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.LastScanMDFe = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.MDFeInFirstScan = "X"; //CASE X: POEM CONSULTAR PELO FirstScanMDFeIn; CASE -:APENAS CONSULTA DE ACORDO COM NSU_mdfe;
            varclsFilial.MDFeInLastScan = string.Empty;

            varclsFilial.GetNFSeAndEvent = varclsDefault.GetNFSeAndEvent;
            varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
            varclsFilial.FirstScanNFSeIn = varDateTime.AddDays(-120).ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.LastScanNFSe = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.NFSeInFirstScan = "X"; //CASE X: POEM CONSULTAR PELO FirstScanNFSeIn; CASE -:APENAS CONSULTA DE ACORDO COM NSU_nfse;
            varclsFilial.NFSeInLastScan = string.Empty;

            //M766 - OUT
            varclsFilial.GetNFeOutAndEvent = varclsDefault.GetNFeOutAndEvent;
            varclsFilial.NFeOutDownAuto = varclsDefault.NFeOutDownAuto;
            varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
            // Outbound streams use a shorter window of 90 days back instead of 120.
            varclsFilial.FirstScanNFeOut = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.LastScanNFeOut = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.NFeOutFirstScan = "X"; //CASE X: POEM CONSULTAR PELO FirstScanNFeOut; CASE -:APENAS CONSULTA DE ACORDO COM NSU_NFeOut;
            varclsFilial.NFeOutLastScan = string.Empty;

            varclsFilial.GetNFCeOutAndEvent = varclsDefault.GetNFCeOutAndEvent;
            varclsFilial.NFCeOutDownAuto = varclsDefault.NFCeOutDownAuto;
            varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
            varclsFilial.FirstScanNFCeOut = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.LastScanNFCeOut = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.NFCeOutFirstScan = "X"; //CASE X: POEM CONSULTAR PELO FirstScanNFCeOut; CASE -:APENAS CONSULTA DE ACORDO COM NSU_NFCeOut;
            varclsFilial.NFCeOutLastScan = string.Empty;

            //CONFIGURAÇÃO TODOS DOWNAUTOMATIC as 'X', POIS DOWNLOAD TAG NÃO ESTA TERMINADO e AS TAG SENDO BAIXADAS FICAM COM STATUS 'N'
            varclsFilial.GetCTeOutAndEvent = varclsDefault.GetCTeOutAndEvent;
            varclsFilial.CTeOutDownAuto = varclsDefault.GetCTeOutAndEvent;
            varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
            varclsFilial.FirstScanCTeOut = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.LastScanCTeOut = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            varclsFilial.CTeOutFirstScan = "X"; //CASE X: POEM CONSULTAR PELO FirstScanCTeOut; CASE -:APENAS CONSULTA DE ACORDO COM NSU_CTeOut;
            varclsFilial.CTeOutLastScan = string.Empty;

            varclsFilial.GetCFeOutAndEvent = varclsDefault.GetCFeOutAndEvent;
            varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
            varclsFilial.FirstScanCFeOut = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
            // For this stream the last-scan pointer equals the window start, not the present
            // moment as the other streams use.
            varclsFilial.LastScanCFeOut = varclsFilial.FirstScanCFeOut;
            varclsFilial.CFeOutFirstScan = "X"; //CASE X: POEM CONSULTAR PELO FirstScanCFeOut; CASE -:APENAS CONSULTA DE ACORDO COM NSU_CFeOut;
            varclsFilial.CFeOutLastScan = string.Empty;

            //M790:USADO BUSCAR NFE CTE etc;
            //X;-;POINTERS;
            varclsFilial.DFeOutTimerScan = varclsDefault.DFeOutTimerScan;
            // Environment is taken from the default branch; the built-in default sets it to "1".
            varclsFilial.Environment = varclsDefault.Environment;

            //MONITOR COMEX M600
            varclsFilial.ComexScanFrequency = "EACH_24HOUR";
            varclsFilial.ComexDFeMaxTime = "200";
            // The due pointer has a date only, 90 days back, with no time part, unlike the scan
            // windows.
            varclsFilial.ComexDuePointer = DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd");

            return varclsFilial;
        }

        /// <summary>
        /// Sets NFeDownAuto to "X" on a view that has it empty, but only when the stored
        /// configuration has a first-access date that is not after a fixed cutoff. A view that
        /// already has a value, a configuration with no first-access date, or a later first access
        /// leaves the view unchanged.
        /// </summary>
        private async Task<FilialView> funcFixNFeDownAutoAsync(FilialView pclsFilial)
        {
            if (!clsFunction.IsEmpty(pclsFilial.NFeDownAuto))
            {
                return pclsFilial;
            }
            Configuration varclsConfig = await new clsDataConfig().funcGetItemByKeyAsync();
            // With no recorded first access there is nothing to compare, so the view is returned
            // as it is.
            if (clsFunction.IsEmpty(varclsConfig.FirstAccessDate))
            {
                return pclsFilial;
            }
            DateTime varFirstAccessDate = clsFunction.funcGetDate(varclsConfig.FirstAccessDate);

            // The comparison is strict, so a first access exactly on the cutoff day still gets the
            // "X" value.
            DateTime varCheckDate = new DateTime(2026, 06, 16);
            if (varFirstAccessDate > varCheckDate)
            {
                return pclsFilial;
            }
            pclsFilial.NFeDownAuto = "X";
            return pclsFilial;
        }

        /// <summary>
        /// Finds the default branch in three steps: the key stored in the FilialDefault parameter;
        /// otherwise the first cached, non-dummy branch, whose CNPJ is then stored as the new
        /// default; otherwise an unsaved FilialView with built-in flags. Each result then passes
        /// through funcFixNFeDownAutoAsync.
        /// </summary>
        public async Task<FilialView> funcGetFilialDefaultAsync()
        {
            FilialView varclsDefault = null;
            // A stored key shorter than 11 characters, or one the user can't see, gives null here
            // and falls through to the list step.
            string varFilialDefault = await _clsDataParam.funcGetAsync("FilialDefault");
            if (!clsFunction.IsEmpty(varFilialDefault))
            {
                varclsDefault = await funcGetItemByKeyAsync(varFilialDefault);
            }

            if (varclsDefault == null)
            {
                // funcGetListAsync loads the cache if needed and drops the dummy branch, so the
                // dummy can never become the default.
                List<FilialView> varclsRecords = await funcGetListAsync(false, false);
                varclsDefault = varclsRecords.FirstOrDefault();
                if (varclsDefault != null)
                {
                    // Saving the chosen CNPJ makes later calls resolve the default through the
                    // stored key in one step.
                    await _clsDataParam.funcSetAsync("FilialDefault", varclsDefault.CNPJ);
                }
            }

            // Happens only when the user can see no branch at all; this object is never saved
            // here.
            if (varclsDefault == null)
            {
                varclsDefault = new FilialView();
                varclsDefault.DisableAutoScan = "";
                varclsDefault.GetNFeAndEvent = "X";
                varclsDefault.NFeDownAuto = "X";
                varclsDefault.GetNFeInBot = string.Empty;
                varclsDefault.NFeInBotPoint = string.Empty;
                varclsDefault.NFeInBotDownAuto = string.Empty;

                varclsDefault.GetCTeAndEvent = "X";
                varclsDefault.GetMDFeAndEvent = "";
                varclsDefault.GetNFSeAndEvent = "X";

                varclsDefault.GetNFeOutAndEvent = "";
                varclsDefault.NFeOutDownAuto = string.Empty;
                varclsDefault.GetNFCeOutAndEvent = "";
                varclsDefault.NFCeOutDownAuto = string.Empty;
                varclsDefault.GetCTeOutAndEvent = "";
                varclsDefault.CTeOutDownAuto = string.Empty;
                varclsDefault.GetCFeOutAndEvent = "X";

                varclsDefault.DFeOutTimerScan = "EACH_24HOUR"; //DfeOutTimerScanEnum
                varclsDefault.Environment = "1"; //PROD;

                varclsDefault.ComexScanFrequency = "EACH_24HOUR";
                varclsDefault.ComexDFeMaxTime = "200";
                varclsDefault.ComexDuePointer = DateTime.Now.AddDays(-30).ToString("yyyy-MM-dd");
            }
            // Applied to all three sources, so a stored default branch with an empty NFeDownAuto
            // can also get "X".
            varclsDefault = await funcFixNFeDownAutoAsync(varclsDefault);
            return varclsDefault;
        }

        //GERALMENTE AO CLONAR FILIAIS
        private List<string> funcGetFieldList()
        {
            //EVITA CLONAR O CONTEUDO DA VIEW DA FILIAL ACIMA
            List<string> varFieldList = new List<string>()
            {
                //NOTA FISCAL ELETRNOICA
                "GetNFeAndEvent",
                "NFeInPastPeriod",
                "NFeInFirstScan",
                "NFeDownAuto", //DownAuto FLAGS:W-WAITING;N-NewAlert;D-Downloading;P-PendingAccept;X-Terminish;
                "NFeDownTag",
                "NFeDownCont",
                //CONHECIMENTO DE TRANSPORTE ELETRNOICO
                "GetCTeAndEvent",
                "CTeInPastPeriod",
                "CTeInFirstScan",
                //MANIFESTO APENAS consulta via role manifestacao-index.
                "GetMDFeAndEvent",
                "MDFeInPastPeriod",
                "MDFeInFirstScan",
                //NOTA FISCAL SERVICO
                "GetNFSeAndEvent",
                "NFSeInPastPeriod",
                "NFSeInFirstScan",
                //CONSULTAS DE NOTA FISCAL DE SERVIÇO - ESTADO PE;//BA;//ES
                "GetCFeOutAndEvent",
                "FirstScanCFeOut",
                "LastScanCFeOut",
                "CFeOutFirstScan",
                "CFeOutLastScan",
                //MONITORAMENTO NFE ANTECIPACION
                "GetNFeOutAndEvent",
                "NFeOutDownAuto",
                "FirstScanNFeOut",
                "LastScanNFeOut",
                "NFeOutFirstScan",
                "NFeOutLastScan",
                //MONITORAMENTO NFCE ANTECIPACION
                "GetNFCeOutAndEvent",
                "NFCeOutDownAuto",
                "FirstScanNFCeOut",
                "LastScanNFCeOut",
                "NFCeOutFirstScan",
                "NFCeOutLastScan",
                //CONHECIMENTO DE TRANSPORTE ELETRÔNICO DE OUTROS FORNECEDORES (ANTECIPAÇÃO)
                "GetCTeOutAndEvent",
                "CTeOutDownAuto",
                "FirstScanCTeOut",
                "LastScanCTeOut",
                "CTeOutFirstScan",
                "CTeOutLastScan",
                //AJUSTES M790;M837;
                "DisableAutoScan",
                "DFeOutDownTag",
                "DFeOutTimerScan",
                "Environment",
                //MONITOR CMMEX
                "ComexScanFrequency",
                "ComexDFeMaxTime",
                "EnableGoaisScan",
                "ComexScanDue",
                "ComexScanNFe",
                "ComexScanFrequency",
                "ComexDFeMaxTime",
                "ComexEmailAlert",
                "DFeScanType",
                "DFeScanBegin",
                "DFeScanEndOf",
                "GetNFeInBot", //ASK 4 INFO NFE FROM MY TDN BOT SCRIPT;
                "NFeInBotDownAuto" //ASK TO BOT TO DOWN TAG BY TODAY;  
            };
            // funcIsChanged and funcSetChanges compare and copy only these settings fields.
            // Identity fields such as CNPJ or Nome are not in the list, so they are never copied
            // between branches. Names that match no FilialView property are skipped.
            return varFieldList;
        }

        /// <summary>
        /// Returns true as soon as any listed setting differs between the two views, using the base
        /// funcIsEqual for each property type. Listed names with no matching property count as
        /// unchanged, so two views that differ only in unlisted fields give false.
        /// </summary>
        public bool funcIsChanged(FilialView pclsClone, FilialView pclsFilial)
        {
            bool varIsDiff = false;
            List<string> varFieldList = funcGetFieldList();
            PropertyInfo[] varPropertyInfoClone = typeof(FilialView).GetProperties();
            foreach (var varField in varFieldList)
            {
                // Property names are matched through clsFunction.IsEqual, not plain string
                // equality.
                PropertyInfo varPropertyMain = varPropertyInfoClone.FirstOrDefault(r => clsFunction.IsEqual(r.Name, varField));
                if (varPropertyMain != null)
                {
                    object varValueOld = varPropertyMain.GetValue(pclsClone);
                    object varValueNow = varPropertyMain.GetValue(pclsFilial);
                    // The loop stops at the first difference, since one is enough for the result.
                    if (!funcIsEqual(varPropertyMain.PropertyType, varValueOld, varValueNow))
                    {
                        varIsDiff = true;
                        break;
                    }
                }
            }
            return varIsDiff;
        }

        /// <summary>
        /// A three-way merge: for each listed setting whose value in pclsSource differs from the
        /// snapshot pclsClone, that value is written into pclsDestin. Settings the user left alone
        /// keep whatever pclsDestin already had. Returns the same pclsDestin object.
        /// </summary>
        public FilialView funcSetChanges(Filial pclsClone, FilialView pclsSource, FilialView pclsDestin)
        {
            List<string> varFieldList = funcGetFieldList();
            PropertyInfo[] varPropertyInfoClone = typeof(FilialView).GetProperties();
            foreach (var varField in varFieldList)
            {
                PropertyInfo varPropertyMain = varPropertyInfoClone.FirstOrDefault(r => clsFunction.IsEqual(r.Name, varField));
                if (varPropertyMain != null)
                {
                    // The property comes from FilialView but is read from the Filial snapshot, so
                    // it is looked up on the object's runtime type.
                    object varValueOld = varPropertyMain.GetValue(pclsClone);
                    object varValueNow = varPropertyMain.GetValue(pclsSource);
                    if (!funcIsEqual(varPropertyMain.PropertyType, varValueOld, varValueNow))
                    {
                        // Only changed settings are written, so values already in the destination
                        // are not overwritten with stale snapshot values.
                        varPropertyMain.SetValue(pclsDestin, varValueNow);
                    }
                }
            }
            return pclsDestin;
        }

        /// <summary>
        /// Makes a template for a sibling branch from an existing one. It clones the view, cuts the
        /// document down to the 8-character root (CNPJ) or clears it (CPF), and resets every scan
        /// pointer, NSU and work-process field so the copy starts its scans over. TipoDoc must not
        /// be null, and for CNPJ both CNPJ and CNPJView need at least 8 characters, or Substring
        /// throws.
        /// </summary>
        public FilialView funcCopyFilial(FilialView pclsFilial)
        {
            FilialView varCopyFilial = pclsFilial.GetClone();
            varCopyFilial.TreeOpen = "X";

            //IND FILIAL CNPJ, CPF CLEAN 
            if (varCopyFilial.TipoDoc.Equals("CNPJ"))
            {
                // E.g. a 14-character CNPJ keeps only its first 8 characters, leaving the user to
                // type the branch suffix.
                varCopyFilial.CNPJ = varCopyFilial.CNPJ.Substring(0, 8);
                varCopyFilial.CNPJView = varCopyFilial.CNPJView.Substring(0, 8);
            }
            else
            {
                // A CPF has no root to share, so both document fields are emptied.
                varCopyFilial.CNPJ = varCopyFilial.CNPJView = string.Empty;
            }

            //SYS STATE INFO CLEAN
            varCopyFilial.NSUNFe = varCopyFilial.NSUCTe = string.Empty;
            // NSU pointers are cleared and the first-scan flags set back to "X", so the new branch
            // starts its queries from its own window.
            varCopyFilial.NSUMDFe = varCopyFilial.NSUNFSe = string.Empty;
            varCopyFilial.NFeInFirstScan = varCopyFilial.CTeInFirstScan = "X";
            varCopyFilial.MDFeInFirstScan = varCopyFilial.NFSeInFirstScan = "X";
            varCopyFilial.LastScanNFe = varCopyFilial.LastScanCTe = string.Empty;
            varCopyFilial.LastScanMDFe = varCopyFilial.LastScanNFSe = string.Empty;

            //SYS STATE CONSULTA NOTAS SAIDA CLEAN
            varCopyFilial.NFeOutFirstScan = varCopyFilial.NFCeOutFirstScan = varCopyFilial.CTeOutFirstScan = "X";
            //SYS STATE CONSULTA NOTAS SAIDA CLEAN
            varCopyFilial.CFeOutFirstScan = "X";

            //CLONA AJUSTES M790;
            varCopyFilial.Environment = pclsFilial.Environment;

            //PROCESS SERVICE MANAGMENT;
            varCopyFilial.WorkProcIdent = string.Empty;
            // Work-process assignments are cleared so the copy is not picked up by the process
            // that handles the original.
            varCopyFilial.WorkProcLocal = string.Empty;

            return varCopyFilial;
        }

        /// <summary>
        /// Finds a branch by document. The order is: exact match in the cache, then the cache with
        /// a leading "000" stripped from 14-character keys, then, unless pOnlyInBuffer is set, the
        /// same two tries against the database. A 14-character key "000" followed by 11 characters
        /// is retried as those 11 characters. Each hit is returned as a view built from a clone, so
        /// editing it never touches the cached row.
        /// </summary>
        public async Task<FilialView> funcGetItemByKeyAsync(string pCNPJ, bool pOnlyInBuffer = false)
        {
            // Null becomes empty and returns null.
            pCNPJ = clsFunction.funcGetValue(pCNPJ, "");
            if (clsFunction.IsEmpty(pCNPJ))
            {
                return null;
            }

            // Keys shorter than 11 characters never match, so an 8-character root must go through
            // funcGetItemByRootAsync.
            if(pCNPJ.Length < 11)
            {
                return null;
            }


            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }
            // clsFunction.IsEqual decides the match; the first cached row that matches wins.
            Filial varclsFilial = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.CNPJ, pCNPJ));
            if (varclsFilial != null)
            {
                return funcGetFilialView(varclsFilial.GetClone());
            }

            //CORRIGE CNPJ DUMMY COM ZEROS NO INICIO
            if (pCNPJ.StartsWith("000") && pCNPJ.Length == 14)
            {
                // Only reached when the exact key missed, so a real row stored with the leading
                // zeros still wins over the stripped form.
                varclsFilial = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.CNPJ, pCNPJ.Substring(3)));
            }

            if (varclsFilial != null)
            {
                return funcGetFilialView(varclsFilial.GetClone());
            }

            // Cache-only callers, such as funcGetListByListAsync, stop here, so rows the user
            // can't VIEW are not fetched from the database.
            if (pOnlyInBuffer)
            {
                return null;
            }

            // The database step doesn't use the access-filtered cache, so it can return a branch
            // the user failed the VIEW check for, or one stored after the cache was loaded.
            string varSqlFilter = "Cnpj = '" + funcEscapeSqlValue(pCNPJ) + "'";
            string varSqlOrder = "Nome";
            varclsFilial = (await funcGetByFilterAsync(varSqlFilter, varSqlOrder)).FirstOrDefault();
            if (varclsFilial != null)
            {
                return funcGetFilialView(varclsFilial.GetClone());
            }
   
            //CORRIGE CNPJ DUMMY COM ZEROS NO INICIO
            if (pCNPJ.StartsWith("000") && pCNPJ.Length == 14)
            {
                // The same leading-zero retry as in the cache, now as a database query.
                varSqlFilter = "Cnpj = '" + funcEscapeSqlValue(pCNPJ.Substring(3)) + "'";
                varclsFilial = (await funcGetByFilterAsync(varSqlFilter, varSqlOrder)).FirstOrDefault();
            }

            // When every try misses, null is returned.
            return varclsFilial == null ? null : funcGetFilialView(varclsFilial.GetClone());
        }

        /// <summary>
        /// Looks up the cached branch whose Certificado matches the given serial. An empty serial
        /// gives null, and only the cache is searched.
        /// </summary>
        public async Task<FilialView> funcGetItemByCertAsync(string pCrtSerial, bool pOnlyInBuffer = false)
        {
            if (clsFunction.IsEmpty(pCrtSerial))
            {
                return null;
            }

            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }
            // The first match wins if more than one branch uses the same certificate.
            Filial varclsFilial = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Certificado, pCrtSerial));
            return varclsFilial == null ? null : funcGetFilialView(varclsFilial.GetClone());
        }

        /// <summary>
        /// Finds a branch by external identifier: first in the cache, then, unless pOnlyInBuffer is
        /// set, with an exact database query. There is no empty check, so an empty identifier can
        /// match a branch whose ExtIdent is empty.
        /// </summary>
        public async Task<FilialView> funcGetItemByExtIdAsync(string pExtIdent, bool pOnlyInBuffer = false)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }
            // Matching goes through clsFunction.IsEqual, so null and empty handling follows that
            // helper.
            Filial varclsFilial = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.ExtIdent, pExtIdent));
            if (varclsFilial != null)
            {
                return funcGetFilialView(varclsFilial.GetClone());
            }

            if (pOnlyInBuffer)
            {
                return null;
            }

            // The value is quote-escaped before it is put into the literal.
            string varSqlFilter = "ExtIdent = '" + funcEscapeSqlValue(pExtIdent) + "'";
            string varSqlOrder = "Nome";
            varclsFilial = (await funcGetByFilterAsync(varSqlFilter, varSqlOrder)).FirstOrDefault();
            return varclsFilial == null ? null : funcGetFilialView(varclsFilial.GetClone());
        }

        /// <summary>
        /// Finds the first branch whose CNPJ starts with the 8-character root of the given value,
        /// in the cache first and then in the database. Which branch counts as "first" depends on
        /// the cache order, or on name order in the database.
        /// </summary>
        public async Task<FilialView> funcGetItemByRootAsync(string pCNPJ, bool pOnlyInBuffer = false)
        {
            if (clsFunction.IsEmpty(pCNPJ))
            {
                return null;
            }

            // Any full CNPJ is cut to its root, so a full 14-character document and its root give
            // the same result.
            pCNPJ = clsFunction.funcSubString(pCNPJ, 8);
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }

            // Uses StartsWith directly on r.CNPJ, so every cached row must have a non-null CNPJ
            // here.
            Filial varclsFilial = _clsBufferList.FirstOrDefault(r => r.CNPJ.StartsWith(pCNPJ));
            if (varclsFilial != null)
            {
                return funcGetFilialView(varclsFilial.GetClone());
            }

            if (pOnlyInBuffer)
            {
                return null;
            }

            // The trailing % makes the LIKE match any CNPJ that begins with the root.
            string varSqlFilter = "Cnpj like '" + funcEscapeSqlValue(pCNPJ) + "%'";
            string varSqlOrder = "Nome";
            varclsFilial = (await funcGetByFilterAsync(varSqlFilter, varSqlOrder)).FirstOrDefault();
            return varclsFilial == null ? null : funcGetFilialView(varclsFilial.GetClone());
        }

        /// <summary>
        /// Lists every cached branch sharing the given CNPJ prefix, dummy branch included, without
        /// going to the database. A null prefix becomes empty, which matches every cached row.
        /// </summary>
        public async Task<List<FilialView>> funcGetListByRootAsync(string pCNPJ)
        {
            //SÓ EXISTE SE BUSCANDO O BUFFER
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }
            // The prefix is used as given, not cut to 8 characters as in funcGetItemByRootAsync.
            List<Filial> varclsList = _clsBufferList
                .Where(r => r.CNPJ.StartsWith(pCNPJ ?? string.Empty)).ToList();
            return funcGetFilialView(varclsList, true);
        }

        /// <summary>
        /// Maps a list of document keys to views in the same order, searching only the cache. Keys
        /// that miss, are empty or are shorter than 11 characters are dropped, so the result can be
        /// shorter than the input.
        /// </summary>
        public async Task<List<FilialView>> funcGetListByListAsync(List<string> pFilialList)
        {
            List<FilialView> varFilialList = new List<FilialView>();

            //SÓ EXISTIRÁ NO BUFFER SE FOR CHAMADO POR ALGUMA DATATABLE COM ACESSO AO CACHE
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }
            // pFilialList must not be null, since it is enumerated directly.
            foreach (string varCNPJItem in pFilialList)
            {
                // Passing true stops funcGetItemByKeyAsync from querying the database, so each key
                // costs only a cache search.
                FilialView varclsFilial = await funcGetItemByKeyAsync(varCNPJItem, true);
                if (varclsFilial != null)
                {
                    varFilialList.Add(varclsFilial);
                }
            }
            return varFilialList;
        }

        /// <summary>
        /// Returns the cached branches as views, loading the cache on first use. pOnlyAvailable
        /// keeps only branches whose funcIsOpen() is true. pLoadDummy decides whether the dummy
        /// branch stays. The FilialOpen list is read on every call.
        /// </summary>
        public async Task<List<FilialView>> funcGetListAsync(bool pLoadDummy, bool pOnlyAvailable = false)
        {
            //GET PERMITED FILIAIS
            List<FilialOpen> varFilialOpenList = await new clsDataFilialOpen(await new clsDataConfig().funcGetItemByKeyAsync()).funcGetListAsync();

            //GET CACHE USING SORT
            string varSqlSort = await funcGetSqlSortAsync();
            // When no load has run yet, the current sort is stored so the comparison below starts
            // from a known value.
            if (clsFunction.IsEmpty(_SqlSort))
            {
                _SqlSort = varSqlSort;
            }
            // A changed sort asks for a reload, but funcLoadBufferList rebuilds only an empty
            // cache, so a filled one keeps its order.
            if (!clsFunction.IsEqual(varSqlSort, _SqlSort))
            {
                await funcLoadBufferList(varSqlSort);
            }
            else if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList(varSqlSort);
            }

            //GET FROM BUFFER LIST
            List<Filial> varclsRecords = new List<Filial>();
            // Available rows are cloned one by one; the unfiltered branch below copies the list
            // but shares the same Filial objects.
            if (pOnlyAvailable)
            {
                foreach (Filial varclsItem in _clsBufferList)
                {
                    // The open list is only checked for null; each row's availability comes from
                    // its own funcIsOpen(). A null open list returns no rows at all.
                    if (varFilialOpenList != null)
                    {
                        if (varclsItem.funcIsOpen())
                        {
                            varclsRecords.Add(varclsItem.GetClone());
                        }
                    }
                }
            }
            else
            {
                varclsRecords = _clsBufferList.ToList();
            }

            //TRANSFORM AND RETURN
            List<FilialView> varclsList = funcGetFilialView(varclsRecords, pLoadDummy);
            // funcGetFilialView never returns null, so this check only guards against later
            // changes.
            if (varclsList == null)
            {
                varclsList = new List<FilialView>();
            }
            return varclsList;
        }

        /// <summary>
        /// Reads every branch straight from the database, skipping the cache and its VIEW filter,
        /// and uses the stored _SqlSort, which can be older than the current sort parameters.
        /// </summary>
        public async Task<List<FilialView>> funcGetListFromDbAsync(bool pLoadDummy)
        {
            //GET CACHE USING SORT
            string varSqlSort = await funcGetSqlSortAsync();
            if (clsFunction.IsEmpty(_SqlSort))
            {
                _SqlSort = varSqlSort;
            }
            // The result does not fill or update the cache.
            List<Filial> varclsRecords = await funcGetByFilterAsync("", _SqlSort);

            //TRANSFORM AND RETURN
            List<FilialView> varclsList = funcGetFilialView(varclsRecords, pLoadDummy);
            if (varclsList == null)
            {
                varclsList = new List<FilialView>();
            }
            return varclsList;
        }

        /// <summary>
        /// Lists cached branches whose CertifType matches, dummy excluded, with no database
        /// fallback.
        /// </summary>
        public async Task<List<FilialView>> funcGetListByCertifTypeAsync(string pCertType)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }

            List<Filial> varclsList = _clsBufferList
                .Where(r => clsFunction.IsEqual(r.CertifType, pCertType)).ToList();

            return funcGetFilialView(varclsList, false);
        }

        /// <summary>
        /// Lists cached branches assigned to a work process, dummy included. The service type
        /// "Server" matches on WorkProcIdent, and any other value matches on WorkProcLocal.
        /// </summary>
        public async Task<List<FilialView>> funcGetListByWorkProcAsync(string pSrvType, string pWorkProcIdent)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }

            List<Filial> varclsList = new List<Filial>();
            if (clsFunction.IsEqual(pSrvType, "Server"))
            {
                varclsList = _clsBufferList
                    .Where(r => clsFunction.IsEqual(r.WorkProcIdent, pWorkProcIdent)).ToList();
            }
            else
            {
                varclsList = _clsBufferList
                    .Where(r => clsFunction.IsEqual(r.WorkProcLocal, pWorkProcIdent)).ToList();
            }
            return funcGetFilialView(varclsList, true);
        }

        /// <summary>
        /// Saves a new branch. It copies the view into a Filial, normalizes a few fields, inserts
        /// the row, adds an INSERT sync entry and adds the row to the cache. The caller's view is
        /// returned unchanged, so the normalized TipoDoc, truncated text and reset flags exist only
        /// in the stored row and in the cache.
        /// </summary>
        public async Task<FilialView> funcInsertAsync(FilialView pObject)
        {
            Filial varObjZalnolix = funcCopy<FilialView, Filial>(pObject);

            // Uses length here, not funcIsCNPJ: more than 11 characters gives CNPJ, and 11 or
            // fewer gives CPF. A null CNPJ throws.
            if (pObject.CNPJ.Length > 11)
            {
                varObjZalnolix.TipoDoc = "CNPJ";
            }
            else
            {
                varObjZalnolix.TipoDoc = "CPF";
            }

            varObjZalnolix.DFeScanBegin = clsFunction.funcGetValue(varObjZalnolix.DFeScanBegin, "");
            // A value that is only ":" after trimming counts as no time given and is stored empty.
            if (clsFunction.IsEqual(varObjZalnolix.DFeScanBegin.Trim(), ":"))
            {
                varObjZalnolix.DFeScanBegin = string.Empty;
            }
            varObjZalnolix.DFeScanEndOf = clsFunction.funcGetValue(varObjZalnolix.DFeScanEndOf, "");
            if (clsFunction.IsEqual(varObjZalnolix.DFeScanEndOf.Trim(), ":"))
            {
                varObjZalnolix.DFeScanEndOf = string.Empty;
            }

            // Text is cut to 250 and 150 characters, so longer input does not fail the insert.
            varObjZalnolix.OtherEmailValue = clsFunction.funcSubString(varObjZalnolix.OtherEmailValue, 250);
            varObjZalnolix.Nome = clsFunction.funcSubString(varObjZalnolix.Nome, 150);

            // All seven first-scan flags set here start as "X", whatever the view held.
            varObjZalnolix.CTeInFirstScan = varObjZalnolix.MDFeInFirstScan = varObjZalnolix.NFCeOutFirstScan = varObjZalnolix.CTeOutFirstScan = varObjZalnolix.CFeOutFirstScan = varObjZalnolix.NFeInFirstScan = varObjZalnolix.NFeOutFirstScan = "X";

            await funcInsertByObjectAsync(varObjZalnolix);

            // The sync entry is built from the caller's view, not from the normalized row.
            await funcAddSyncAsync(pObject, enSyncType.INSERT);

            // The normalized row goes into the cache; funcSetBufferAsync stores a clone of it.
            await funcSetBufferAsync(varObjZalnolix, false);
            return pObject;
        }

        /// <summary>
        /// Updates a branch against a known snapshot. With no snapshot, the cache entry is used as
        /// the snapshot instead. Equal views skip the database entirely. The snapshot is passed to
        /// funcUpdateByObjectAsync next to the new row. A sync entry is written only when
        /// pLogUserFields is true.
        /// </summary>
        public async Task<FilialView> funcUpdateAsync(FilialView pObject, FilialView pClone, bool pLogUserFields)
        {
            if (pClone == null)
            {
                return await funcUpdateAsync(pObject, pLogUserFields);
            }

            // The whole view is compared, not only the listed settings, so any field change leads
            // to a write.
            if(funcIsEqual(typeof(FilialView), pObject, pClone))
            {
                return pObject;
            }

            Filial varobjZalnolix = funcCopy<FilialView, Filial>(pObject);
            Filial varCloneZalnolix = funcCopy<FilialView, Filial>(pClone);

            // Only the row written to the database is truncated; pObject keeps its full text.
            varobjZalnolix.OtherEmailValue = clsFunction.funcSubString(varobjZalnolix.OtherEmailValue, 250);
            varobjZalnolix.Nome = clsFunction.funcSubString(varobjZalnolix.Nome, 150);

            await funcUpdateByObjectAsync(varobjZalnolix, varCloneZalnolix, pLogUserFields);
            if (pLogUserFields)
            {
                await funcAddSyncAsync(pObject, enSyncType.UPDATE);
            }
            // The cache gets the caller's view, not the truncated row.
            await funcSetBufferAsync(pObject, false);
            return pObject;
        }

        /// <summary>
        /// Updates a branch using its current cached row as the snapshot. A branch missing from the
        /// cache is compared with an empty Filial, so every filled field counts as changed.
        /// </summary>
        public async Task<FilialView> funcUpdateAsync(FilialView pObject, bool pLogUserFields)
        {
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }

            Filial varObjZalnolix = funcCopy<FilialView, Filial>(pObject);
            // The cached object itself is passed as the snapshot, not a clone of it.
            Filial varCloneZalnolix = _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.CNPJ, varObjZalnolix.CNPJ));
            if (varCloneZalnolix == null)
            {
                varCloneZalnolix = new Filial();
            }
            // Nothing is written, synced or re-cached when the new row equals the snapshot.
            if (funcIsEqual(varObjZalnolix, varCloneZalnolix))
            {
                return pObject;
            }
            // Unlike the snapshot overload, Nome and OtherEmailValue are not truncated on this
            // path.
            await funcUpdateByObjectAsync(varObjZalnolix, varCloneZalnolix, pLogUserFields);
            if (pLogUserFields)
            {
                await funcAddSyncAsync(pObject, enSyncType.UPDATE);
            }
            await funcSetBufferAsync(pObject, false);
            return pObject;
        }

        /// <summary>
        /// Deletes the branch row, adds a DELETE sync entry and removes every cached row with the
        /// same CNPJ. Returns the count reported by funcDeleteByObjectAsync; the sync entry and
        /// cache removal happen even when that count is zero.
        /// </summary>
        public async Task<int> funcDeleteAsync(FilialView pObject)
        {
            Filial varObjZalnolix = funcCopy<FilialView, Filial>(pObject);
            int varResult = await funcDeleteByObjectAsync(varObjZalnolix);
            await funcAddSyncAsync(pObject, enSyncType.DELETE);
            await funcSetBufferAsync(pObject, true);
            return varResult;
        }

        /// <summary>
        /// Patches the cache after a write: a delete removes all rows with the same CNPJ; otherwise
        /// the row is replaced at the same position, or added at the end when new. The work is done
        /// on a copy of the list, which is then swapped in under the lock.
        /// </summary>
        private async Task<bool> funcSetBufferAsync(Filial pclsObject, bool pDelete)
        {
            // The load runs before the lock is taken, because funcLoadBufferList takes the same
            // non-reentrant semaphore.
            if (_clsBufferList.Count <= 0)
            {
                await funcLoadBufferList();
            }

            // A null object changes nothing but still counts as success.
            if (pclsObject == null)
            {
                return true;
            }
            // The buffer keeps a copy, so the caller's later edits still count as changes.
            pclsObject = pclsObject.GetClone();
            try
            {
                await _semaphore.WaitAsync(); // Adquire o bloqueio assíncrono
                // Working on a copy leaves the live list untouched for readers that take no lock
                // until the swap.
                List<Filial> varBufferList = _clsBufferList.ToList();
                if (pDelete)
                {
                    // RemoveAll also removes any duplicates sharing the CNPJ.
                    varBufferList.RemoveAll(r => clsFunction.IsEqual(r.CNPJ, pclsObject.CNPJ));
                }
                else
                {
                    // Only the first cached row with this CNPJ is replaced.
                    Filial varclsExist = varBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.CNPJ, pclsObject.CNPJ));
                    if (varclsExist != null)
                    {
                        // Keeping the index keeps the cached sort order, e.g. in a 5-row list a
                        // match at index 2 is removed, and the clone goes back in at index 2.
                        int varIndex = varBufferList.IndexOf(varclsExist);
                        varBufferList.RemoveAt(varIndex);
                        try
                        {
                            // A match at the last index (4 of 5) leaves Count equal to that index
                            // after removal, so the clone is appended instead.
                            if (varIndex == varBufferList.Count)
                            {
                                varBufferList.Add(pclsObject);
                            }
                            else
                            {
                                varBufferList.Insert(varIndex, pclsObject);
                            }
                        }
                        catch
                        {
                            // If the insert throws, the row is still appended so it isn't lost
                            // from the cache; admins get the exception rethrown, and the finally
                            // still releases the lock.
                            varBufferList.Add(pclsObject);
                            if (clsFunction.IsAdmin)
                            {
                                throw;
                            }
                        }
                    }
                    else
                    {
                        varBufferList.Add(pclsObject);
                    }
                }
                // The finished list is swapped in as one new list reference.
                _clsBufferList = varBufferList.ToList();
            }
            finally
            {
                _semaphore.Release(); // Libera o bloqueio
            }
            return true;
        }

        /// <summary>
        /// Counts branches: the cache size when it holds rows, otherwise a database count. The
        /// cache size covers only rows that passed the VIEW check, dummy included, so the two paths
        /// can give different numbers.
        /// </summary>
        public async Task<long> funcGetTotalAsync()
        {
            long varTotal = 0;
            if (_clsBufferList == null)
            {
                varTotal = await funcGetAbsTotalAsync();
            }
            else if (_clsBufferList.Count <= 0)
            {
                varTotal = await funcGetAbsTotalAsync();
            }
            else
            {
                varTotal = _clsBufferList.Count;
            }
            return varTotal;
        }

        /// <summary>
        /// Counts distinct 8-character CNPJ roots over every stored branch, read from the database
        /// with no filter. E.g. three branches where two share their first 8 characters give 2.
        /// </summary>
        public async Task<long> funcGetZalnolixTotalByRootAsync()
        {
            //M823 DFe ALTERAÇÃO CNPJ POR SUBSTRING - FILIAIS COM ROOT IGUAIS
            List<string> varclsList = new List<string>();
            List<Filial> varclsracords = await funcGetByFilterAsync();
            foreach (Filial varclsItem in varclsracords)
            {
                // funcSubString gives the leading 8 characters, the root shared by branches of one
                // company.
                varclsList.Add(clsFunction.funcSubString(varclsItem.CNPJ, 8));
            }
            varclsList = varclsList.Distinct().ToList();
            return varclsList.Count;
        }

        public async Task<long> funcGetZalnolixTotalAsync()
        {
            return await funcGetAbsTotalAsync();
        }

        /// <summary>
        /// Database count of branches with the given certificate type; the cache is not used.
        /// </summary>
        public async Task<long> funcGetTotalByCertifTypeAsync(string pCertType)
        {
            string varSqlFilter = "CertifType = '" + funcEscapeSqlValue(pCertType) + "'";
            return await funcGetAbsTotalAsync(varSqlFilter);
        }

        /// <summary>
        /// Database count of branches whose Estado equals the given value.
        /// </summary>
        public async Task<long> funcGetTotalByStateAsync(string pState)
        {
            string varSqlFilter = "Estado = '" + funcEscapeSqlValue(pState) + "'";
            return await funcGetAbsTotalAsync(varSqlFilter);
        }

        /// <summary>
        /// Changes a list of Filial rows into views. A null list gives an empty result. Null rows,
        /// and rows with an empty CNPJ, are skipped. The dummy branch is removed unless pLoadDummy
        /// is true. The input list is copied first, so the caller's list is never changed.
        /// </summary>
        public List<FilialView> funcGetFilialView(List<Filial> pclsFilialList, bool pLoadDummy)
        {
            if (pclsFilialList == null)
            {
                pclsFilialList = new List<Filial>();
            }
            List<Filial> varclsFilialList = pclsFilialList.ToList();
            List<FilialView> varclsFilialViewList = new List<FilialView>();
            foreach (Filial varclsFilial in varclsFilialList)
            {
                if (varclsFilial != null)
                {
                    FilialView varclsItemView = funcGetFilialView(varclsFilial);
                    if (varclsItemView != null)
                    {
                        varclsFilialViewList.Add(varclsItemView);
                    }
                }
            }
            // The dummy is matched by CNPJ against the identifier from clsDataGeral.
            string varDummnyIdent = clsDataGeral.funcGetFilialDummnyIdnt();
            if (!pLoadDummy)
            {
                varclsFilialViewList.RemoveAll(r => clsFunction.IsEqual(r.CNPJ, varDummnyIdent));
            }
            return varclsFilialViewList;
        }

        /// <summary>
        /// Builds the view of one row and fills in defaults without saving them: empty scan
        /// windows, timer, Comex values, and the "N" to "W" change of download flags. It also sets
        /// the display name and document, which demo mode changes. Returns null for a null row or
        /// an empty CNPJ.
        /// </summary>
        public FilialView funcGetFilialView(Filial pclsFilial)
        {
            if (pclsFilial == null)
            {
                return null;
            }

            if (clsFunction.IsEmpty(pclsFilial.CNPJ))
            {
                return null;
            }

            FilialView varclsFilialView = funcCopy<Filial, FilialView>(pclsFilial);
            // TipoDoc is worked out again from the document on every read, whatever value is
            // stored.
            if (clsFunction.funcIsCNPJ(varclsFilialView.CNPJ))
                varclsFilialView.TipoDoc = "CNPJ";
            else
                varclsFilialView.TipoDoc = "CPF";

            //DEFINE SE A ATUAL CONFIG ESTÁ IN BLANK
            if (clsFunction.IsEmpty(varclsFilialView.NFeInFirstScan) && clsFunction.IsEmpty(varclsFilialView.FirstScanNFeIn))
            {
                // A stream gets a window only when both its first-scan flag and its start date are
                // empty, e.g. an older row; the window starts 90 days before today at 00:00:01.
                DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
                varclsFilialView.FirstScanNFeIn = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
                varclsFilialView.LastScanNFe = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            }

            if (clsFunction.IsEmpty(varclsFilialView.CTeInFirstScan) && clsFunction.IsEmpty(varclsFilialView.FirstScanCTeIn))
            {
                DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
                varclsFilialView.FirstScanCTeIn = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
                varclsFilialView.LastScanCTe = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            }

            if (clsFunction.IsEmpty(varclsFilialView.MDFeInFirstScan) && clsFunction.IsEmpty(varclsFilialView.FirstScanMDFeIn))
            {
                DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
                varclsFilialView.FirstScanMDFeIn = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
                varclsFilialView.LastScanMDFe = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            }

            if (clsFunction.IsEmpty(varclsFilialView.NFSeInFirstScan) && clsFunction.IsEmpty(varclsFilialView.FirstScanNFSeIn))
            {
                DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
                varclsFilialView.FirstScanNFSeIn = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
                varclsFilialView.LastScanNFSe = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            }

            if (clsFunction.IsEmpty(varclsFilialView.NFeOutFirstScan) && clsFunction.IsEmpty(varclsFilialView.FirstScanNFeOut))
            {
                DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
                varclsFilialView.FirstScanNFeOut = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
                varclsFilialView.LastScanNFeOut = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            }

            if (clsFunction.IsEmpty(varclsFilialView.NFCeOutFirstScan) && clsFunction.IsEmpty(varclsFilialView.FirstScanNFCeOut))
            {
                DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
                varclsFilialView.FirstScanNFCeOut = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
                varclsFilialView.LastScanNFCeOut = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            }

            if (clsFunction.IsEmpty(varclsFilialView.CTeOutFirstScan) && clsFunction.IsEmpty(varclsFilialView.FirstScanCTeOut))
            {
                DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
                varclsFilialView.FirstScanCTeOut = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
                varclsFilialView.LastScanCTeOut = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            }

            // For any Estado other than "35" this flag is cleared in the view, so saving such a
            // view stores it cleared.
            if (!clsFunction.IsEqual(varclsFilialView.Estado, "35"))
            {
                //SO PARA SP
                varclsFilialView.GetCFeOutAndEvent = "";
            }

            if (clsFunction.IsEmpty(varclsFilialView.CFeOutFirstScan) && clsFunction.IsEmpty(varclsFilialView.FirstScanCFeOut))
            {
                DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
                varclsFilialView.FirstScanCFeOut = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
                varclsFilialView.LastScanCFeOut = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            }

            //M790:A92063-002;OBS:BUSCA AUTOMATICA 4 4 CONSULTA NA SEFAZ COMO INTERNAL DFeOutTimerScan  = Timer.Later;
            if (clsFunction.IsEmpty(varclsFilialView.DFeOutTimerScan))
            {
                // An empty timer shows as "EACH_24HOUR".
                varclsFilialView.DFeOutTimerScan = "EACH_24HOUR"; //Timer.RealTime
            }

            //M766 - OTHER CONSULTS MIGRATION - CONFIG SYS RUN;
            if (clsFunction.IsEqual(varclsFilialView.NFeDownAuto, "N"))
            {
                // A stored "N" shows as "W"; the other download flags pass through unchanged.
                varclsFilialView.NFeDownAuto = "W";
            }
            if (clsFunction.IsEqual(varclsFilialView.NFeOutDownAuto, "N"))
            {
                varclsFilialView.NFeOutDownAuto = "W";
            }
            if (clsFunction.IsEqual(varclsFilialView.NFCeOutDownAuto, "N"))
            {
                varclsFilialView.NFCeOutDownAuto = "W";
            }
            if (clsFunction.IsEqual(varclsFilialView.CTeOutDownAuto, "N"))
            {
                varclsFilialView.CTeOutDownAuto = "W";
            }

            // Comex values get the same defaults as a new branch when empty.
            if (clsFunction.IsEmpty(varclsFilialView.ComexScanFrequency))
            {
                varclsFilialView.ComexScanFrequency = "EACH_24HOUR";
            }
            if (clsFunction.IsEmpty(varclsFilialView.ComexDFeMaxTime))
            {
                varclsFilialView.ComexDFeMaxTime = "200";
            }
            if (clsFunction.IsEmpty(varclsFilialView.ComexDuePointer))
            {
                varclsFilialView.ComexDuePointer = DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd");
            }

            //CONFIGURA TELA FILIAIS DEMO E FILIAIS REAIS                         
            if (clsFunction.isDemoMode)
            {
                string varCNPJDemoMode = clsFunction.funcGetValueMinusNine(pclsFilial.CNPJ);
                // StringBuilder.Insert(0, value, count) repeats the value CNPJ.Length times, so a
                // one-character value gives a string as long as the real CNPJ, e.g. "7" and 14
                // characters give fourteen 7s.
                varclsFilialView.CNPJView = (new System.Text.StringBuilder(pclsFilial.CNPJ.Length).Insert(0, varCNPJDemoMode, pclsFilial.CNPJ.Length)).ToString();
                varclsFilialView.NomeView = "Empresa DEMO " + varCNPJDemoMode;
            }
            else
            {
                // Outside demo mode the display fields show the real document and name.
                varclsFilialView.CNPJView = pclsFilial.CNPJ;
                varclsFilialView.NomeView = pclsFilial.Nome;
            }
            return varclsFilialView;
        }

        /// <summary>
        /// Turns on GetNFSeAndEvent for every cached branch, dummy included, saving each one with a
        /// sync entry. Branches already set are skipped by the equality check in funcUpdateAsync.
        /// </summary>
        public async Task<bool> funcFixFilial01Async()
        {
            List<FilialView> varFilialList = await funcGetListAsync(true);
            foreach (FilialView varclsFilial in varFilialList)
            {
                varclsFilial.GetNFSeAndEvent = "X";
                await funcUpdateAsync(varclsFilial, true);
            }
            return true;
        }

        /// <summary>
        /// Turns on the Estado "35" stream for branches that have it off, with a new 90-day window.
        /// Returns false only when no branch is visible.
        /// </summary>
        public async Task<bool> funcFixFilial02Async()
        {
            var varclsFilialList = await funcGetListAsync(true);
            // With no visible branch there is nothing to change, so this result differs from the
            // other two fix methods.
            if (varclsFilialList.Count == 0)
            {
                return false;
            }
            foreach (FilialView varclsFilial in varclsFilialList)
            {
                //FIX: AUTO SCAN NFSE IN SP
                if (clsFunction.IsEqual(varclsFilial.Estado, "35") && clsFunction.IsEmpty(varclsFilial.GetCFeOutAndEvent))
                {
                    // The view clears this flag only for other states, so an empty value here
                    // comes from the stored row.
                    varclsFilial.GetCFeOutAndEvent = "X";
                    DateTime varDateTime = clsFunction.funcGetDateTime(string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now));
                    varclsFilial.FirstScanCFeOut = varDateTime.AddDays(-90).ToString("yyyy-MM-ddTHH:mm:ss");
                    // As in funcNewFilialAsync, the last-scan pointer starts equal to the window
                    // start.
                    varclsFilial.LastScanCFeOut = varclsFilial.FirstScanCFeOut;
                    varclsFilial.CFeOutFirstScan = "X";
                    varclsFilial.CFeOutLastScan = string.Empty;
                    await funcUpdateAsync(varclsFilial, true);
                }
            }
            return true;
        }

        /// <summary>
        /// Sets NFeDownAuto to "X" on every visible non-dummy branch and saves each one with a sync
        /// entry; the equality check in funcUpdateAsync skips rows already matching their cached
        /// copy.
        /// </summary>
        public async Task<bool> funcFixFilial03Async()
        {
            List<FilialView> varFilialList = await funcGetListAsync(false);
            foreach (FilialView varclsFilial in varFilialList)
            {
                varclsFilial.NFeDownAuto = "X";
                await funcUpdateAsync(varclsFilial, true);
            }
            return true;
        }
    }
}
