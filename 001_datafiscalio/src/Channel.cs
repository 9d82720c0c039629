/*
 * Describes one integration channel as a flat record of string settings: TypeInt holds one of the
 * channel type codes and decides which group of prefixed properties (Folder_, Ftp_, SockSrv,
 * HttpSrv, Email_, CloudDrive and others) is meaningful, while Proposal marks the channel as
 * sender or receiver. The public constants are the codes these text fields are compared against,
 * and funcGetTypeDesc maps TypeInt to a display label through them. Every setting, flags and
 * numbers included, is stored as text, so any numeric or on/off meaning is left to the code that
 * reads it. GetClone and ICloneable.Clone give a field-by-field copy.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;

namespace data.fiscal.io
{
    /// <summary>
    /// Master-data entity identified by ID alone; all of its state lives in string auto-properties
    /// plus the _name backing field.
    /// </summary>
    [LogClass()]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    [Description("Integração")]
    public class Channel : ICloneable
    {

        /// <summary>
        /// Type codes kept in TypeInt; funcGetTypeDesc has a label for each of these eleven codes
        /// and returns an empty string for anything else.
        /// </summary>
        public const string FOLDER_CHANNEL_TYPE = "FOLDER";
        public const string PLUGIN_CHANNEL_TYPE = "PLUGIN";
        public const string API_SOCKET_CHANNEL_TYPE = "APISOC"; // local Api
        public const string API_WEB_CHANNEL_TYPE = "APIWEB"; // Web Api
        public const string EMAIL_CHANNEL_TYPE = "EMAIL";
        public const string FTP_CHANNEL_TYPE = "FTP";      // File Transfer Protocol
        public const string QUESTOR_CHANNEL_TYPE = "QUESTOR";
        public const string OMIE_CHANNEL_TYPE = "OMIE";
        public const string MLIVRE_CHANNEL_TYPE = "MLIVRE";
        public const string BLING_CHANNEL_TYPE = "BLING";
        public const string CDRIVE_CHANNEL_TYPE = "CDRIVE";
        /// <summary>
        /// File action codes; SYNC_ACTION further down reuses MOVE_ACTION's value, so a stored
        /// "MOVE" matches both and reading code cannot tell a sync from a move.
        /// </summary>
        public const string DELETE_ACTION = "DELE"; // excluir arquivo
        public const string KEEP_ACTION = "KEEP";   // manter o arquivo
        public const string MOVE_ACTION = "MOVE";   // mover o arquivo

        // alias
        public const string SYNC_ACTION = "MOVE";

        public const string OAUTH_PRIVATE = "OAUTH-PRIVATE";
        public const string OAUTH_PUBLIC = "OAUTH-PUBLIC";

        /// <summary>
        /// Values for Proposal, compared as written: the receiver code is the six-letter "RECEIV",
        /// so a value holding the full word will not equal RECEIVE_PROPOSAL.
        /// </summary>
        public const string SEND_PROPOSAL = "SENDER";
        public const string RECEIVE_PROPOSAL = "RECEIV";

        /// <summary>
        /// Prefixes for the two static builders below, which add one space and then the source or
        /// destination name.
        /// </summary>
        public const string BASE_RECEIVE_DESCRIPTION = "Receber XML de";
        public const string BASE_SENDER_DESCRIPTION = "Enviar XML para";

        /// <summary>
        /// Backing field for Name; a null or empty value makes Name fall back to Description.
        /// </summary>
        private string _name;

        /// <summary>
        /// Example: funcGetReceiveDescription("FTP") gives "Receber XML de FTP"; a null argument
        /// yields the prefix with a trailing space, since C# concatenation treats null as an empty
        /// string.
        /// </summary>
        public static string funcGetReceiveDescription(string pSouce)
        {
            return BASE_RECEIVE_DESCRIPTION + " " + pSouce;
        }

        /// <summary>
        /// Same shape as the receive builder: "Pasta" gives "Enviar XML para Pasta".
        /// </summary>
        public static string funcGetSenderDescription(string pDestination)
        {
            return BASE_SENDER_DESCRIPTION + " " + pDestination;
        }

        /// <summary>
        /// Primary key of the channel record, held as text.
        /// </summary>
        [Key]
        public string ID { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Name reads through to Description until a non-empty name is set: with _name unset and
        /// Description "Receber XML de FTP", Name returns that description; assigning "" restores
        /// the fallback rather than storing an empty name.
        /// </summary>
        public string Name { get { return String.IsNullOrEmpty(_name) ? Description : _name; } set { _name = value; } }
        public string Proposal { get; set; }  // Sender or Receiver
        public string Frequency { get; set; }
        /// <summary>
        /// Holds one of the *_CHANNEL_TYPE codes; the prefixed property groups below belong to
        /// those codes, and funcGetTypeDesc turns this value into a label.
        /// </summary>
        public string TypeInt { get; set; }

        // Folder
        public string Folder_FolderOut { get; set; }
        public string Folder_FolderIn { get; set; }
        public string Folder_SubDirIn { get; set; }
        public string Folder_ActionIn { get; set; }
        public string Folder_UserId { get; set; }
        public string Folder_Password { get; set; }
        public string Folder_RCopyFull { get; set; }
        public string Folder_PointInit { get; set; }

        // FTP
        // Out
        public string Ftp_Protocol { get; set; } // FTP, SFTP
        public string Ftp_Server { get; set; }
        public string Ftp_Port { get; set; }
        public string Ftp_Ssl { get; set; }
        public string Ftp_Tls { get; set; }
        public string Ftp_UserId { get; set; }
        public string Ftp_Password { get; set; }
        public string Ftp_FolderOut { get; set; }
        // In
        public string Ftp_FolderIn { get; set; }
        public string Ftp_ActionIn { get; set; }
        public string Ftp_RCopyFull { get; set; }

        // API Socket
        public string SockSrvIn_IPAddress { get; set; }
        public string SockSrvIn_Port { get; set; }
        public string SockSrvOut_IPAddress { get; set; }
        public string SockSrvOut_Port { get; set; }

        // API Web
        public string HttpSrvIn_IPAddress { get; set; }
        public string HttpSrvIn_Port { get; set; }
        public string HttpSrvOut_Address { get; set; }

        // PLUGIN (Erp)
        public string Plugin_Guid { get; set; }

        // QUESTOR
        public string Questor_Ident { get; set; }

        // OMIE
        public string OmieAppKey { get; set; }
        public string OmieAppSecret { get; set; }

        // MERCADO LIVRE
        public string MLivreEmail { get; set; }
        public string MLivreUserId { get; set; }
        public string MLivreToken { get; set; }
        public string MLivreUrlQuery { get; set; }

        // BLING
        public string BlingEmail { get; set; }
        public string BlingToken { get; set; }

        // E-mail
        // Proposito
        public string Email_Type { get; set; }
        // Autenticação
        public string Email_OAuth20 { get; set; }
        public string Email_OAuthPublic { get; set; }
        // Protocolos
        public string Email_Protocol { get; set; } // POP, IMAP, MAPI
        public string Email_ServerIn { get; set; }
        public string Email_ServerOut { get; set; }
        public string Email_PortIn { get; set; }
        public string Email_PortOut { get; set; }
        public string Email_SslIn { get; set; }
        public string Email_SslOut { get; set; }
        public string Email_TlsIn { get; set; }
        public string Email_TlsOut { get; set; }
        public string Email_UserId { get; set; }
        public string Email_Password { get; set; }
        public string Email_From { get; set; }
        public string Email_MailBox { get; set; }
        public string Email_Subject { get; set; }
        public string Email_ActionIn { get; set; }

        public string Trace_Active { get; set; }

        // Template
        public string UrlEndpoint { get; set; }
        // Auth2
        public string ClientId { get; set; }
        public string TenantId { get; set; }

        // CLOUD DRIVES
        public string CloudDriveOAuthType { get; set; }
        public string CloudDriveUserIdent { get; set; }
        public string CloudDriveFolderOut { get; set; }
        public string CloudDriveFolderIn { get; set; }
        public string CloudDriveSubDirIn { get; set; }
        public string CloudDriveActionIn { get; set; }
        /// <summary>
        /// Cloud drive channels carry their own client and tenant ids, separate from the general
        /// ClientId and TenantId above.
        /// </summary>
        public string CloudDriveClientId { get; set; }
        public string CloudDriveTenantId { get; set; }

        // Rule Manager
        public string NFeDoc { get; set; }
        public string NFeDocTom { get; set; }
        public string NFeDocTer { get; set; }
        public string NFeDist { get; set; }
        public string NFeEvt { get; set; }
        public string CTeDoc { get; set; }
        public string CTeDocTom { get; set; }
        public string CTeDocTer { get; set; }
        public string CTeEvt { get; set; }
        public string NFCeDoc { get; set; }
        public string NFCeEvt { get; set; }
        public string CFeSatDoc { get; set; }
        public string CFeSatEvt { get; set; }
        public string MDFeDoc { get; set; }
        public string MDFeEvt { get; set; }
        public string NFSeDoc { get; set; }
        public string NFSeEvt { get; set; }

        public string DocIn { get; set; }
        public string DocOut { get; set; }

        // Sender
        public string ForAllCompanies { get; set; }
        public string EventFilter { get; set; }
        public string EventIfDocHasXML { get; set; }

        public string DocOutOnlyValid { get; set; }
        public string DocOutQuarHours { get; set; }

        // Server Job
        public string RunOnServer { get; set; }
        public string Machine { get; set; }
        public string SystemChannel { get; set; }

        // Receiver
        public string DocInXmlJurVal { get; set; }
        public string DocInNoValDown { get; set; }
        public string DocInValdQuery { get; set; }
        public string DocInTagValue { get; set; }
        public string DocInTagReplc { get; set; }

        // Channel Api - ERP Adaptor
        public string ChannelAdHoc { get; set; } // Channel

        // Envido do lote
        public string BatchNum { get; set; } // Numero de documentos para enviar ao mesmo tempo


        /// <summary>
        /// The Conemb and NotFis groups each carry the same five settings (File, PFix, TDig, DExt,
        /// Seqc), kept as parallel sets of text values.
        /// </summary>
        public string DocOutFisXmlFile { get; set; }
        public string DocOutFisPdfFile { get; set; }
        public string DocOutConembFile { get; set; }
        public string DocOutConembPFix { get; set; }
        public string DocOutConembTDig { get; set; }
        public string DocOutConembDExt { get; set; }
        public string DocOutConembSeqc { get; set; }
        public string DocOutNotFisFile { get; set; }
        public string DocOutNotFisPFix { get; set; }
        public string DocOutNotFisTDig { get; set; }
        public string DocOutNotFisDExt { get; set; }
        public string DocOutNotFisSeqc { get; set; }

        // Utilizar esta opção quando o sistema de arquivo não localizar o diretório informado.
        public string NewCleanPathChar { get; set; }

        // Fluxo
        public string WorkFlowIdent { get; set; }

        // Conexão Fiscal x Contabil
        public string FiscalConnect { get; set; }

        public string IsAutoCreated { get; set; }

        public string UserProfile { get; set; }

        /// <summary>
        /// Tests TypeInt against each type code in turn with clsFunction.IsEqual and returns the
        /// label of the first match, so whatever matching rule IsEqual applies (case, null) decides
        /// the result; for example "FTP" gives "Ftp", and a value matching no code gives
        /// String.Empty rather than null.
        /// </summary>
        public String funcGetTypeDesc()
        {
            if (clsFunction.IsEqual(TypeInt, Channel.FOLDER_CHANNEL_TYPE))
                return "Diretório";

            if (clsFunction.IsEqual(TypeInt, Channel.PLUGIN_CHANNEL_TYPE))
                return "Extensão";

            if (clsFunction.IsEqual(TypeInt, Channel.API_SOCKET_CHANNEL_TYPE))
                return "Api Socket";

            if (clsFunction.IsEqual(TypeInt, Channel.API_WEB_CHANNEL_TYPE))
                return "Api Web";

            if (clsFunction.IsEqual(TypeInt, Channel.EMAIL_CHANNEL_TYPE))
                return "Email";

            if (clsFunction.IsEqual(TypeInt, Channel.FTP_CHANNEL_TYPE))
                return "Ftp";

            if (clsFunction.IsEqual(TypeInt, Channel.QUESTOR_CHANNEL_TYPE))
                return "Questor";

            if (clsFunction.IsEqual(TypeInt, Channel.OMIE_CHANNEL_TYPE))
                return "Omie";

            if (clsFunction.IsEqual(TypeInt, Channel.MLIVRE_CHANNEL_TYPE))
                return "Mercado Livre";

            if (clsFunction.IsEqual(TypeInt, Channel.BLING_CHANNEL_TYPE))
                return "Bling";

            if (clsFunction.IsEqual(TypeInt, Channel.CDRIVE_CHANNEL_TYPE))
                return "CloudDrive";

            return String.Empty;
        }

        /// <summary>
        /// MemberwiseClone copies every field, _name included; since all of them are strings, which
        /// are immutable, setting a property on the copy never changes the original.
        /// </summary>
        public Channel GetClone()
        {
            Channel row = (Channel)this.MemberwiseClone();
            return row;
        }

        /// <summary>
        /// Explicit interface member, reachable only through an ICloneable reference; it makes the
        /// same copy as GetClone, so both need changing together if copying ever needs more than
        /// MemberwiseClone.
        /// </summary>
        object ICloneable.Clone()
        {
            Channel row = (Channel)this.MemberwiseClone();
            return row;
        }

    }

}
