/*
 * Holds the application-wide settings as one record of string properties keyed by ID: proxy
 * access, display and message options, user and partner contact data, scanner and e-mail choices,
 * install and trial identifiers, parallel processing, the Zalnolix database settings, and backup
 * and storage account details. IsParallel turns ParallelProcess into a bool, and
 * funcSetZalnolixData copies a ZalnolixConStrModel into the Zalnolix properties and stamps
 * DateModified. GetClone and ICloneable.Clone return field-by-field copies.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using data.fiscal.io;
using util.fiscal.io;

namespace data.fiscal.io
{
    [LogClass()]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    [Description("Configuração")]
    public class Configuration : ICloneable
    {
        /// <summary>
        /// Primary key of the configuration record, held as text like every other property.
        /// </summary>
        [Key]
        public string ID { get; set; }
        public string ProxyAddress { get; set; }
        public string ProxyPort { get; set; }
        public string UserID { get; set; }
        public string Senha { get; set; }
        public string Dominio { get; set; }
        public string NotforLocal { get; set; }

        public string NotProxyWin { get; set; } // Proxy automático
        public string NotMsgInbound { get; set; }

        public string NotMsgOutbound { get; set; }

        public string NotMsgPartner { get; set; }
        public string InfoAddXmlNFe { get; set; }
        public string NotAutAddFilial { get; set; }

        public string ActFilial { get; set; }
        public string ActDocType { get; set; }
        public string FolderPath { get; set; }
        /// <summary>
        /// DataIni and DataFim are text, so any date parsing or range check happens wherever they
        /// are read.
        /// </summary>
        public string DataIni { get; set; }
        public string DataFim { get; set; }
        public string Destinat { get; set; }
        public string GroupBy { get; set; } // Quebra por filial, tipo de documento, pasta de trabalho

        // <NSU> Numero Sequencial Único
        public string NsuTracer { get; set; }

        // Controle de distribuição
        public string UserEmail { get; set; }
        public string UserName { get; set; }
        public string UserPosition { get; set; }
        public string UserCompany { get; set; }
        public string UserBusiness { get; set; }
        public string UserPhone { get; set; }
        public string UserTrain { get; set; }

        public string IncorrectEmail { get; set; }
        public string IncorrectName { get; set; }
        public string IncorrectPosition { get; set; }
        public string IncorrectCompany { get; set; }
        public string IncorrectIndustry { get; set; }

        public string NotAutoStartup { get; set; }
        public string NotShowFirstAct { get; set; }

        public string PartnerCode { get; set; } // <key>
        public string PartnerName { get; set; }
        public string PartnerEmail { get; set; }
        public string PartnerSite { get; set; }
        public string PartnerPhone { get; set; }
        public string PartnerSecKey { get; set; }

        public string MauticId { get; set; }
        public string MauticBlocked { get; set; }
        /// <summary>
        /// DateModified is written by funcSetZalnolixData in MM/dd/yyyy HH:mm:ss form; as text it
        /// sorts by month before year, so ordering by time needs parsing first.
        /// </summary>
        [LogUser()]
        public string DateModified { get; set; }

        // Scanner
        public string TagFilter { get; set; }
        public string NotShowDocScan { get; set; }
        public string NotShowExitConfirm { get; set; }
        public string DocScanType { get; set; }
        [LogUser()]
        public string LastDocScan { get; set; }
        public string EmailMySelfSetted { get; set; }
        public string IsFirstScan { get; set; }
        public string SendZipped { get; set; }
        public string EmailForDocs { get; set; }
        public string EmailForEvents { get; set; }
        public string EmailTitle { get; set; }
        public string EmailAddress { get; set; }

        public string InstallId { get; set; }
        public string ContactId { get; set; }
        public string DeviceId { get; set; }

        public string TrialBeginDate { get; set; }
        public string TrialEndDate { get; set; }
        public string FirstAccessDate { get; set; }

        // Processamento Paralelo
        public string ParallelProcess { get; set; }
        /// <summary>
        /// Thread count is kept as text and is not consulted by IsParallel.
        /// </summary>
        public string ParallelThreads { get; set; }

        /// <summary>
        /// Both "1" and "2" count as parallel, as decided by clsFunction.IsEqual; any value equal
        /// to neither, such as "0", gives false.
        /// </summary>
        public bool IsParallel()
        {
            if (clsFunction.IsEqual(ParallelProcess, "1"))
                return true;
            if (clsFunction.IsEqual(ParallelProcess, "2"))
                return true;
            return false;
        }

        // Documentos Fiscais
        public string ScanInPast { get; set; }
        public string NotShowRepTot { get; set; }
        public string ActPDFViewer { get; set; }


        /// <summary>
        /// The Zalnolix properties from here through ZalnolixFileFolder are filled together by
        /// funcSetZalnolixData.
        /// </summary>
        public string ZalnolixDesc { get; set; }
        public string ZalnolixType { get; set; }
        public string ZalnolixServer { get; set; }
        public string ZalnolixPort { get; set; }
        public string ZalnolixUserId { get; set; }
        public string ZalnolixPassword { get; set; }
        public string ZalnolixName { get; set; }
        public string ZalnolixService { get; set; } // propriedade específica do Oracle
        public string ZalnolixConStr { get; set; }
        public string ZalnolixFileStore { get; set; }
        public string ZalnolixFileFolder { get; set; }

        [LogUser()]
        public string DatabaseSize { get; set; }

        public string NotShowPastScan { get; set; }
        public string BackupActive { get; set; }
        public string BackupDestin { get; set; }
        public string BackupFolder { get; set; }
        public string BackupType { get; set; }
        public string BackupFrequency { get; set; }

        [LogUser()]
        public string BackupDataSize { get; set; }

        public string BackupTracActive { get; set; }
        public string BackupTracLogger { get; set; }

        public string StorageAccKey { get; set; }
        public string StorageAccPwd { get; set; }
        public string StorageBucket { get; set; }

        /// <summary>
        /// Copies the database settings from the model; ZalnolixConStr takes ZalnolixAddStr, not a field with
        /// a matching name. DateModified is always refreshed.
        /// </summary>
        public void funcSetZalnolixData(ZalnolixConStrModel pclsObject)
        {

            // A null model throws NullReferenceException on this first read, before any property
            // has changed.
            ZalnolixDesc = pclsObject.ZalnolixDesc;
            ZalnolixType = pclsObject.ZalnolixType;
            ZalnolixServer = pclsObject.ZalnolixServer;
            ZalnolixService = pclsObject.ZalnolixService;
            ZalnolixPort = pclsObject.ZalnolixPort;
            ZalnolixUserId = pclsObject.ZalnolixUserId;
            ZalnolixPassword = pclsObject.ZalnolixPassword;
            ZalnolixName = pclsObject.ZalnolixName;
            ZalnolixConStr = pclsObject.ZalnolixAddStr;
            ZalnolixFileStore = pclsObject.ZalnolixFileStore;
            ZalnolixFileFolder = pclsObject.ZalnolixFileFolder;
            // Uses local time with a 24-hour clock; in a .NET custom format the "/" is replaced by
            // the current culture's date separator, so the stored text can differ from machine to
            // machine.
            DateModified = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
        }

        /// <summary>
        /// MemberwiseClone copies each property; all are strings, so editing the copy leaves the
        /// original untouched.
        /// </summary>
        public Configuration GetClone()
        {
            Configuration item = (Configuration)this.MemberwiseClone();
            return item;
        }

        /// <summary>
        /// Explicit ICloneable member, only reachable through that interface; it copies the same
        /// way as GetClone.
        /// </summary>
        object ICloneable.Clone()
        {
            Configuration item = (Configuration)this.MemberwiseClone();
            return item;
        }
    }
}
