/*
 * Holds one fiscal document row as flat string properties, extending DocItem with number, series,
 * authorization, issuer, Destin and Toma parties, carrier, event flags, tags and notes,
 * IBSCBS-prefixed fields and the fields under the NFSe comment. Every property is a string, so
 * dates, amounts and yes/no flags come in and go out as text, and any parsing falls to whoever
 * reads them. The five Averb methods pass ComexAverbStat to the matching clsDataGeral static
 * method and return its result unchanged, so the item keeps no status logic of its own.
 */
using System;

namespace data.fiscal.io
{
	/// <summary>
	/// Has no constructor or validation, so any property may be null until assigned, and the Averb
	/// methods pass ComexAverbStat along even when it is null.
	/// </summary>
	public class DocDocItem : DocItem
	{
		/// <summary>
		/// A flag kept as text, like HasEvent, HasCancelEvent and the other Has properties, so a
		/// check must compare strings rather than booleans.
		/// </summary>
		public string HasXml { get; set; }
		public string FisIoApi { get; set; } // NF-e BASE
		public string Num { get; set; } // nNF/nCT/nMDF/nsOrig
		public string Serie { get; set; } // serie
		public string cUF { get; set; }
		public string DtAut { get; set; }
		public string Model { get; set; }
		public string Version { get; set; }
		public string DVenc { get; set; } // apenas nfe
		public string Canceled { get; set; } // NF-e + CT-e + MDF-e Coluna gerada se cStat == '101'
		public string HasEvent { get; set; }
		public string HasCancelEvent { get; set; }
		// Dados do Destinatario ou Remetente, tomador,etc. e Transportador
		public string CNPJ { get; set; } //  Coluna : CNPJ-Destinatario ou Remetente, tomador,etc.
		public string Nome { get; set; } //  Coluna : Razao-Destinatario ou Remetente, tomador,etc.
		public string xMotivo { get; set; }

		/// <summary>
		/// Plain text, not a reference to the Estado class, and nothing here links the two.
		/// </summary>
		public string Estado { get; set; }

		public string Filial { get; set; }
		public string TpDoc { get; set; }
		public string NatOper { get; set; }
		public string Emitida { get; set; }

		/// <summary>
		/// The Emit, Destin and Toma blocks repeat one six-part shape: identifier, state
		/// registration, name, municipality code, municipality name and state. Keep the three in
		/// step when a field is added to one of them.
		/// </summary>
		public string EmitID { get; set; }
		public string EmitNome { get; set; }
		public string EmitIE { get; set; }
		public string EmitcMun { get; set; }
		public string EmitxMun { get; set; }
		public string EmitUf { get; set; }

		public string DestinID { get; set; }
		public string DestinIE { get; set; }
		public string DestinNome { get; set; }
		public string DestincMun { get; set; }
		public string DestinxMun { get; set; }
		public string DestinUf { get; set; }

		public string TomaID { get; set; }
		public string TomaIE { get; set; }
		public string TomaNome { get; set; }
		public string TomacMun { get; set; }
		public string TomaxMun { get; set; }
		public string TomaUf { get; set; }

		public string ValorCarga { get; set; }
		public string TranspID { get; set; }
		public string TranspNome { get; set; }

		public string ManifCode { get; set; }

		public string HasCTeEvent { get; set; }
		public string HasMDFeEvent { get; set; }
		/// <summary>
		/// Every Has...Event flag from HasMDFeEvent onward has a matching ...EvtData text field,
		/// while HasCTeEvent has none.
		/// </summary>
		public string MDFeEvtData { get; set; }
		public string HasSufVistEvent { get; set; }
		public string SufVistEvtData { get; set; }
		public string HasSufInteEvent { get; set; }
		public string SufInteEvtData { get; set; }

		public string XmlError { get; set; }
		public string BatchNum { get; set; }

		/// <summary>
		/// Tag and DocNote each come with a date-time field and a user field, stored as three
		/// separate strings that nothing here keeps consistent.
		/// </summary>
		public string Tag { get; set; }
		public string TagDtHr { get; set; }
		public string TagUser { get; set; }

		public string DocNote { get; set; }
		public string DocNoteDtHr { get; set; }
		public string DocNoteUser { get; set; }
		public string DtRegFisc { get; set; } // Data de Entrada/Registro nos Livros Fiscais
		public string UsRegFisc { get; set; } // Usuario que registrou nos Livros Fiscais
		public string DtEntFisc { get; set; } // Data da Entrada Física no Estoque
		public string DcNumFisc { get; set; } // Número de documento interno de Entrada Física
		public string IndSimplesNac { get; set; }
		public string TpAmb { get; set; }
		public string FinNFe { get; set; }
		public string indFinal { get; set; }
		public string cIndOp { get; set; }
		public string tpOperGov { get; set; }
		public string RefNFSe { get; set; }
		public string tpEnteGov { get; set; }
		public string indDest { get; set; }

		public string IBSCBSDestCNPJ { get; set; }
		public string IBSCBSDestNIF { get; set; }
		public string IBSCBSDestCodNaoNIF { get; set; }
		public string IBSCBSDestNome { get; set; }
		public string IBSCBSinscImobFisc { get; set; }
		public string IBSCBSCodCIB { get; set; }

		public string TpRefNFe { get; set; }
		public string TpDescRefNFe { get; set; }
		public string refNFe { get; set; }

		public string IBSCBSDocFiscalCodMun { get; set; }
		public string IBSCBSDocFiscalNumFiscal { get; set; }
		public string IBSCBSDocFiscalDescDoc { get; set; }
		public string IBSCBSDocOutroNumero { get; set; }
		public string IBSCBSDocOutroDescricao { get; set; }

		public string IBSCBSFornecCNPJ { get; set; }
		public string IBSCBSFornecNIF { get; set; }
		public string IBSCBSFornecCodNaoNIF { get; set; }
		public string IBSCBSFornecNome { get; set; }
		public string IBSCBSFornecDtEmit { get; set; }
		public string IBSCBSFornecDtCompet { get; set; }

		public string TpReeRepRes { get; set; }
		public string DescTpReeRepRes { get; set; }
		public string ValorReeRepRes { get; set; }

		/// <summary>
		/// The Item-prefixed values sit on the document row as single strings, not as a list, so
		/// one DocDocItem carries only one value per field.
		/// </summary>
		public string ItemIBSCBSISNFvTot { get; set; }
		public string ItemIBSValor { get; set; }
		public string ItemCBSValorTotal { get; set; }
		public string ItemCBSValorCredPres { get; set; }
		public string ItemIBSMunValorDif { get; set; }
		public string ItemIBSUFValorDif { get; set; }
		public string ItemIBSCBSBase { get; set; }

		public string ItemCredPresClassTrib { get; set; }
		public string ItemIBSCBSClassTrib { get; set; }
		public string ItemIBSCBSTribRegCdCst { get; set; }
		public string ItemIBSCBSTribRegClassTrib { get; set; }
		public string ItemRedutorTaxaCompraGov { get; set; }
		public string ItemIBSValorCompUf { get; set; }
		public string ItemIBSValorCompMun { get; set; }
		public string ItemCBSValorCompraGov { get; set; }
		public string ItemIBSTribRegValorUF { get; set; }
		public string ItemIBSTribRegValorMun { get; set; }
		public string ItemCBSTribRegValor { get; set; }


		// NFSe
		public string nDpsServ { get; set; }
		public string DtCompet { get; set; }
		public string TpEmit { get; set; }
		public string CMotSub { get; set; }
		public string xMotSub { get; set; }
		public string PrestIM { get; set; }
		public string RegApTribSN { get; set; }
		public string RegEspTrib { get; set; }
		public string TomaIM { get; set; }
		public string InterIM { get; set; }
		public string cMunNFSeMun { get; set; }
		public string nNFSeMun { get; set; }
		public string cVerifNFSeMun { get; set; }
		public string tpSusp { get; set; }
		public string nProcesso { get; set; }
		public string tpImunidade { get; set; }
		public string TotalRet { get; set; }
		public string EmitIM { get; set; }
		public string cLocEmi { get; set; }
		public string xLocEmi { get; set; }
		public string cLocPrest { get; set; }
		public string xLocPrest { get; set; }
		public string cTribMun { get; set; }
		public string xTribMun { get; set; }
		public string ProcEmi { get; set; }
		public string cStat { get; set; }
		public string Valor { get; set; }
		/// <summary>
		/// Issue date and time are split into two strings, whereas DtAut above is a single field.
		/// </summary>
		public string DtEmi { get; set; }
		public string HrEmi { get; set; }
		public string PrestID { get; set; }
		public string PrestNome { get; set; }
		public string InterID { get; set; }
		public string InterNome { get; set; }

		/// <summary>
		/// Returns whatever clsDataGeral.IsAverbNotRegister gives for ComexAverbStat. All five
		/// Averb methods read that same property, so assigning it is the only way to change their
		/// answers.
		/// </summary>
		public bool IsAverbNotRegister()
		{
			return clsDataGeral.IsAverbNotRegister(ComexAverbStat);
		}

		public bool IsAverbParcial()
		{
			return clsDataGeral.IsAverbParcial(ComexAverbStat);
		}

		public bool IsAverbCompleted()
		{
			return clsDataGeral.IsAverbCompleted(ComexAverbStat);
		}

		public bool IsAverbExceeded()
		{
			return clsDataGeral.IsAverbExceeded(ComexAverbStat);
		}

		/// <summary>
		/// Text form of the same status, taken from clsDataGeral.GetAverbStatus. It reads
		/// ComexAverbStat at call time, so it reflects the latest assignment.
		/// </summary>
		public string GetAverbStatus()
		{
			return clsDataGeral.GetAverbStatus(ComexAverbStat);
		}
		/// <summary>
		/// Declared after the methods that read it, which has no effect for an auto-property. It is
		/// the sole input of all five Averb methods.
		/// </summary>
		public string ComexAverbStat { get; set; }
	}
}
