/*
 * Holds one company branch's settings and search state as string properties keyed by CNPJ. The
 * Description texts group the properties by document kind and direction. Each group has an NSU
 * value, an on/off switch, optional first-scan and last-scan limits, the last scan date, and the
 * last failed attempt, and some groups also have the highest NSU and the last status. Further
 * fields cover email, the certificate store, process identity, sync and the Comex settings.
 * funcIsOpen first tests clsDataGeral.funcIsFilialDummny and otherwise asks one clsDataFilialOpen
 * shared by every Filial. FilialView adds two display fields on top.
 */
using System;
using System.ComponentModel;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations;

namespace data.fiscal.io
{
	/// <summary>
	/// Description gives the class and most properties a Portuguese caption, such as "Empresa"
	/// here. Properties without one, such as DFeOutTimerScan or TreeOpen, get no caption.
	/// </summary>
	[LogClass]
	[Description("Empresa")]
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class Filial : ICloneable
	{
		/// <summary>
		/// The only key, and the only value funcIsOpen passes to its two checks, so the answer
		/// depends on no other property of the branch.
		/// </summary>
		[Key]
		[Description("CNPJ/CPF")]
		public string CNPJ { get; set; }
		[Description("Descrição")]
		public string Nome { get; set; }
		[Description("Estado")]
		public string Estado { get; set; }
		[Description("Ambiente do Governo")]
		public string Environment { get; set; }
		[Description("Certificado : Tipo")]
		public string CertifType { get; set; }
		[Description("Certificado : Serial")]
		public string Certificado { get; set; }
		/// <summary>
		/// Stored as text like every switch in this class, such as GetNFeAndEvent. The type does
		/// not fix which values mean on and off.
		/// </summary>
		[Description("Desativar busca automática")]
		public string DisableAutoScan { get; set; }
		/// <summary>
		/// NsuMax fields exist only for inbound NFe, CTe and MDFe. Inbound NFSe and the outbound
		/// groups keep an NSU without a maximum, and outbound CFe has no NSU at all.
		/// </summary>
		[LogUser]
		[Description("NFe Entradas : NSU")]
		public string NSUNFe { get; set; }
		[Description("NFe Entradas : Busca ativada")]
		public string GetNFeAndEvent { get; set; }
		[Description("NFe Entradas : Define o tipo de download")]
		public string NFeDownAuto { get; set; }
		/// <summary>
		/// Only inbound NFe has this fallback setting, whose Description ties it to three failed
		/// normal downloads. The class itself counts nothing.
		/// </summary>
		[Description("NFe Entradas : Define a alternativa de download após 3 falhas no download normal")]
		public string NFeDownCont { get; set; }
		/// <summary>
		/// Pairs with FirstScanNFeIn: the Descriptions say this one chooses whether the first
		/// search is limited and the other holds the limit date. NFeInLastScan and LastScanNFe pair
		/// the same way, and the pattern repeats in every group below.
		/// </summary>
		[Description("NFe Entradas : Define se é a busca inicial está limitada a uma data limite")]
		public string NFeInFirstScan { get; set; }
		[Description("NFe Entradas : Define a data limite inicial para busca")]
		public string FirstScanNFeIn { get; set; }
		[Description("NFe Entradas : Define se é a busca final está limitada a uma data específica")]
		public string NFeInLastScan { get; set; }
		[LogUser]
		[Description("NFe Entradas : Data da última busca a ser realizada ou já realizada")]
		public string LastScanNFe { get; set; }
		/// <summary>
		/// Kept apart from LastScanNFe: one dates the last search and this one the last attempt at
		/// SEFAZ, so the two dates can differ.
		/// </summary>
		[LogUser]
		[Description("NFe Entradas : Data da última tentativa de busca na SEFAZ")]
		public string ScanNFeFault { get; set; }
		[LogUser]
		[Description("NFe Entradas : NSU máximo existente na SEFAZ")]
		public string NFeInNsuMax { get; set; }
		/// <summary>
		/// Only inbound NFe has the three Bot fields. NFeInBotPoint, unlike the other two, carries
		/// no LogUser.
		/// </summary>
		[LogUser]
		[Description("NFe Entradas : Busca via Portal Nacional : Manifestação")]
		public string GetNFeInBot { get; set; }
		[Description("NFe Entradas : Busca via Portal Nacional : Última data de autorização")]
		public string NFeInBotPoint { get; set; }
		[LogUser]
		[Description("NFe Entradas : Busca via Portal Nacional : Define o tipo de download")]
		public string NFeInBotDownAuto { get; set; }
		[LogUser]
		[Description("NFe Saídas : NSU")]
		public string NFeOutNSU { get; set; }
		[Description("NFe Saídas : Busca ativada")]
		public string GetNFeOutAndEvent { get; set; }
		[Description("NFe Saídas : Define o tipo de download")]
		public string NFeOutDownAuto { get; set; }
		[Description("NFe Saídas : Define se é a busca inicial está limitada a uma data limite")]
		public string NFeOutFirstScan { get; set; }
		[Description("NFe Saídas : Define a data limite inicial para busca")]
		public string FirstScanNFeOut { get; set; }
		[Description("NFe Saídas : Define se é a busca final está limitada a uma data específica")]
		public string NFeOutLastScan { get; set; }
		[LogUser]
		[Description("NFe Saídas : Data da última busca a ser realizada ou já realizada")]
		public string LastScanNFeOut { get; set; }
		/// <summary>
		/// The Inut dates for outbound NFe, CTe and NFCe are kept apart from the regular last-scan
		/// dates. Per their Description, they date the last search for voided numbers.
		/// </summary>
		[LogUser]
		[Description("NFe Saídas : Data da última busca de notas inutilizadas")]
		public string LastScanNFeInut { get; set; }
		[LogUser]
		[Description("CTe Entradas : NSU")]
		public string NSUCTe { get; set; }
		[Description("CTe Entradas : Busca ativada")]
		public string GetCTeAndEvent { get; set; }
		[Description("CTe Entradas : Define se é a busca inicial está limitada a uma data limite")]
		public string CTeInFirstScan { get; set; }
		[Description("CTe Entradas : Define a data limite inicial para busca")]
		public string FirstScanCTeIn { get; set; }
		[Description("CTe Entradas : Define se é a busca final está limitada a uma data específica")]
		public string CTeInLastScan { get; set; }
		[LogUser]
		[Description("CTe Entradas : Data da última busca a ser realizada ou já realizada")]
		public string LastScanCTe { get; set; }
		[LogUser]
		[Description("CTe Entradas : Data da última tentativa de busca na SEFAZ")]
		public string ScanCTeFault { get; set; }
		[LogUser]
		[Description("CTe Entradas : NSU máximo existente na SEFAZ")]		
		public string CTeInNsuMax { get; set; }
		[LogUser]
		[Description("CTe Saídas : NSU")]
		public string CTeOutNSU { get; set; }
		[Description("CTe Saídas : Busca ativada")]
		public string GetCTeOutAndEvent { get; set; }
		[Description("CTe Saídas : Define o tipo de download")]
		public string CTeOutDownAuto { get; set; }
		[Description("CTe Saídas : Define se é a busca inicial está limitada a uma data limite")]
		public string CTeOutFirstScan { get; set; }
		[Description("CTe Saídas : Define a data limite inicial para busca de NFe")]
		public string FirstScanCTeOut { get; set; }
		[Description("CTe Saídas : Define se é a busca final está limitada a uma data específica")]
		public string CTeOutLastScan { get; set; }
		[LogUser]
		[Description("CTe Saídas : Data da última busca a ser realizada ou já realizada")]
		public string LastScanCTeOut { get; set; }
		[LogUser]
		[Description("CTe Saídas : Data da última busca de notas inutilizadas")]
		public string LastScanCTeInut { get; set; }
		[LogUser]
		[Description("NFSe Entradas : NSU")]
		public string NSUNFSe { get; set; }
		[Description("NFSe Entradas : Busca ativada")]
		public string GetNFSeAndEvent { get; set; }
		[Description("NFSe Entradas : Define se é a busca inicial está limitada a uma data limite")]
		public string NFSeInFirstScan { get; set; }
		[Description("NFSe Entradas : Define a data limite inicial para busca")]
		public string FirstScanNFSeIn { get; set; }
		[Description("NFSe Entradas : Define se é a busca final está limitada a uma data específica")]
		public string NFSeInLastScan { get; set; }
		[LogUser]
		[Description("NFSe Entradas : Data da última busca a ser realizada ou já realizada")]
		public string LastScanNFSe { get; set; }
		[LogUser]
		[Description("NFSe Entradas : Data da última tentativa de busca na SEFAZ")]
		public string ScanNFSeFault { get; set; }
		[LogUser]
		[Description("NFCe Saídas : NSU")]
		public string NFCeOutNSU { get; set; }
		[Description("NFCe Saídas : Busca ativada")]
		public string GetNFCeOutAndEvent { get; set; }
		[Description("NFCe Saídas : Define o tipo de download")]
		public string NFCeOutDownAuto { get; set; }
		[Description("NFCe Saídas : Define se é a busca inicial está limitada a uma data limite")]
		public string NFCeOutFirstScan { get; set; }
		[Description("NFCe Saídas : Define a data limite inicial para busca")]
		public string FirstScanNFCeOut { get; set; }
		[Description("NFCe Saídas : Define se é a busca final está limitada a uma data específica")]
		public string NFCeOutLastScan { get; set; }
		[LogUser]
		[Description("NFCe Saídas : Data da última busca a ser realizada ou já realizada")]
		public string LastScanNFCeOut { get; set; }
		[LogUser]
		[Description("NFCe Saídas : Data da última busca de notas inutilizadas")]
		public string LastScanNFCeInut { get; set; }
		[Description("CFe SAT Saídas : Busca ativada")]
		public string GetCFeOutAndEvent { get; set; }
		[Description("CFe SAT Saídas : Define se é a busca inicial está limitada a uma data limite")]
		public string CFeOutFirstScan { get; set; }
		[Description("CFe SAT Saídas : Define a data limite inicial para busca")]
		public string FirstScanCFeOut { get; set; }
		[Description("CFe SAT Saídas : Define se é a busca final está limitada a uma data específica")]
		public string CFeOutLastScan { get; set; }
		[LogUser]
		[Description("CFe SAT Saídas : Data da última busca a ser realizada ou já realizada")]
		public string LastScanCFeOut { get; set; }
		[LogUser]
		[Description("MDFe Entradas : NSU")]
		public string NSUMDFe { get; set; }
		[Description("MDFe Entradas : Busca ativada")]
		public string GetMDFeAndEvent { get; set; }
		[Description("MDFe Entradas : Define se é a busca inicial está limitada a uma data limite")]
		public string MDFeInFirstScan { get; set; }
		[Description("MDFe Entradas : Define a data limite inicial para busca")]
		public string FirstScanMDFeIn { get; set; }
		[Description("MDFe Entradas : Define se é a busca final está limitada a uma data específica")]
		public string MDFeInLastScan { get; set; }
		[LogUser]
		[Description("MDFe Entradas : Data da última busca a ser realizada ou já realizada")]
		public string LastScanMDFe { get; set; }
		[LogUser]
		[Description("MDFe Entradas : Data da última tentativa de busca na SEFAZ")]
		public string ScanMDFeFault { get; set; }
		[LogUser]
		[Description("MDFe Entradas : NSU máximo existente na SEFAZ")]
		public string MDFeInNsuMax { get; set; }
		/// <summary>
		/// No Description or LogUser. TreeOpen through StoreLocation and the three DFeScan fields
		/// below are likewise unlabelled text settings.
		/// </summary>
		public string DFeOutTimerScan { get; set; }
		/// <summary>
		/// Status code and description of the last SEFAZ search exist only for inbound NFe, CTe and
		/// MDFe. They are separate strings, so nothing here keeps each pair in step.
		/// </summary>
		[LogUser]
		[Description("NFe : Código de status da última busca realizada na SEFAZ")]
		public string NFeInStCode { get; set; }
		[LogUser]
		[Description("NFe : Descrição de status da última busca realizada na SEFAZ")]
		public string NFeInStDesc { get; set; }
		[LogUser]
		[Description("CTe : Código de status da última busca realizada na SEFAZ")]
		public string CTeInStCode { get; set; }
		[LogUser]
		[Description("CTe : Descrição de status da última busca realizada na SEFAZ")]
		public string CTeInStDesc { get; set; }
		[LogUser]
		[Description("MDFe : Código de status da última busca realizada na SEFAZ")]
		public string MDFeInStCode { get; set; }
		[LogUser]
		[Description("MDFe : Descrição de status da última busca realizada na SEFAZ")]
		public string MDFeInStDesc { get; set; }
		public string TreeOpen { get; set; }
		public string OtherEmailSetted { get; set; }
		public string OtherEmailValue { get; set; }
		public string TipoDoc { get; set; }
		public string StoreName { get; set; }
		public string StoreLocation { get; set; }
		[LogUser]
		[Description("Server")]
		public string WorkProcIdent { get; set; } // Identificador do processo/computador para nao deixar executar mais de uma vez
		[LogUser]
		[Description("Local")]
		public string WorkProcLocal { get; set; } // Localizacao da aplicacao
		[Description("Identificar Externo")]
		public string ExtIdent { get; set; } // Identificador de Sincronizacao
		public string Synced { get; set; } // Sinaliza se a filial esta sincronizada no cloud
		public string EnableGoaisScan { get; set; } // Sinaliza se deseja Monitorar Débitos de Importação digital no Portal Único Comex
		public string ComexScanDue { get; set; } // Somente Monitorar Débitos de Importação digital no Portal Único Comex
		public string ComexScanNFe { get; set; } // Somente Monitorar Averbação de Exportação no Portal Único Comex
		public string ComexScanFrequency { get; set; } // Frequencia para Monitorar Débitos de Importação digital no Portal Único Comex
		public string ComexDFeMaxTime { get; set; } // Limite de tempo para comparar EXPORTAÇÃO no PortalUnico Comex
		public string ComexEmailAlert { get; set; } // E-mail para enviar aviso de estouro de tempo da Averbação no Portal Único Comex
		/// <summary>
		/// The only Comex field that carries LogUser.
		/// </summary>
		[LogUser]
		public string ComexDuePointer { get; set; } // Por onde pausar os parametros
		/// <summary>
		/// These are separate from CertifType and Certificado above, so a branch can hold two
		/// different certificate choices.
		/// </summary>
		public string ComexCertType { get; set; } // Tipo de certificado do Portal Único Comex
		public string ComexCertSerial { get; set; } // Identificador do certificado do Portal Único Comex
		public string DFeScanType { get; set; }
		public string DFeScanBegin { get; set; }
		public string DFeScanEndOf { get; set; }
		/// <summary>
		/// MemberwiseClone copies every instance property, and since they are strings, the clone
		/// and the original do not affect each other. The static _clsDataFilialOpen is not copied
		/// because it belongs to the type.
		/// </summary>
		public Filial GetClone()
		{
			return (Filial)MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return (Filial)MemberwiseClone();
		}

		// Validacoes de acesso de Filiais
		private static clsDataFilialOpen _clsDataFilialOpen = new clsDataFilialOpen(null);

		/// <summary>
		/// Returns true at once for a CNPJ that clsDataGeral.funcIsFilialDummny accepts, skipping
		/// the shared checker. Otherwise the answer comes from the single static clsDataFilialOpen,
		/// created once for the type with a null argument and reused by every Filial and
		/// FilialView.
		/// </summary>
		public bool funcIsOpen()
		{
			if (clsDataGeral.funcIsFilialDummny(CNPJ)) return true;
			return _clsDataFilialOpen.funcIsOpen(CNPJ);
		}
	}

	/// <summary>
	/// Inherits every Filial property and funcIsOpen, adding CNPJView and NomeView beside CNPJ and
	/// Nome. These are independent strings and are not derived from those properties here.
	/// </summary>
	public class FilialView : Filial, ICloneable
	{
		public string CNPJView { get; set; }
		public string NomeView { get; set; }

		/// <summary>
		/// new hides Filial.GetClone, so the static type at the call site picks the method. Either
		/// way MemberwiseClone copies the runtime type, so calling GetClone through a Filial
		/// reference on a FilialView still yields a FilialView, only typed as Filial.
		/// </summary>
		public new FilialView GetClone()
		{
			return (FilialView)MemberwiseClone();
		}

		/// <summary>
		/// Lists ICloneable again and maps Clone explicitly, so a FilialView cast to ICloneable
		/// runs this method. The result is the same shallow copy that GetClone returns.
		/// </summary>
		object ICloneable.Clone()
		{
			return (FilialView)MemberwiseClone();
		}
	}
}
