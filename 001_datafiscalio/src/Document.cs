/*
 * Holds one fiscal document record whose values, including dates, amounts and codes, are all
 * string properties, keyed by Filial then Chave. Most properties carry no attributes; the AppField
 * block is also tagged with EvtField or LogField and Portuguese Description labels for whatever
 * inspects these markers. Subclasses in the namespace add event, link and item data on top. The
 * status helpers pass the raw ComexAverbStat text to clsDataGeral, both clone methods make a
 * shallow member copy, and GetDocOutJump projects Filial, Model and Serie into a DocJumpOut with a
 * caller-supplied first and last number.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using util.fiscal.io;

namespace data.fiscal.io
{
  /// <summary>
  /// Class-level markers: LogClass is set with InCaseOfBuffer true, the Description label is
  /// "Documento", and StorageClass selects the Documentos_Fiscais storage type; they apply to the
  /// class as a whole, not to single properties.
  /// </summary>
  [LogClass(InCaseOfBuffer = true)]
  [Description("Documento")]
  [StorageClass(Type = enStorageType.Documentos_Fiscais)]
  public class Document : ICloneable
  {
    /// <summary>
    /// Filial and Chave together form the key, Filial first by Column Order 0 and 1. The same Chave
    /// under Filial "01" and "02" makes two records, while a second record with both values equal
    /// clashes with the first. Changing either value on a stored record changes its identity.
    /// </summary>
    [Key]
    [Column(Order = 0)]
    public String Filial { get; set; }

    [Key]
    [Column(Order = 1)]
    public String Chave { get; set; }

    /// <summary>
    /// Dates, hours, amounts and counts are all text. Ordinal string comparison puts "10" before
    /// "9", so parse to numbers or dates before sorting, comparing or summing; null and an empty
    /// string are also distinct states here.
    /// </summary>
    public String DtEmi { get; set; }

    public String HrEmi { get; set; }

    public String TpDoc { get; set; }

    public String Num { get; set; }

    public String Serie { get; set; }

    public String cUF { get; set; }

    public String Ano { get; set; }

    public String Mes { get; set; }

    public String Model { get; set; }

    public String Version { get; set; }

    public String DVenc { get; set; }

    public String Valor { get; set; }

    public String DtAut { get; set; }

    public String HrAut { get; set; }

    public String Protc { get; set; }

    public String DigVal { get; set; }

    public String cStat { get; set; }

    public String xMotivo { get; set; }

    /// <summary>
    /// Canceled, HasXml and later HasDocA1, HasEvent and the Has*Event flags are strings, not bool,
    /// so tests must match the exact text the writer stored rather than relying on true or false.
    /// </summary>
    public String Canceled { get; set; }
    public String HasXml { get; set; }
    public String NatOper { get; set; }
    public String Emitida { get; set; }
    public String IdToken { get; set; }
    public String HashQRCode { get; set; }
    public String FinNFe { get; set; }
    public String tpServ { get; set; }
    public String Modal { get; set; }
    public String cMunIni { get; set; }

    public String xMunIni { get; set; }

    public String UFIni { get; set; }
    public String cMunFim { get; set; }
    public String xMunFim { get; set; }
    public String UFFim { get; set; }
    public String HasDocA1 { get; set; }
    public String ModFrete { get; set; }

    public String ProcEmi { get; set; }

    public String XmlError { get; set; }

    public string DtPrevEntrega { get; set; }

    public string cMunFatoGerICMS { get; set; }
    public string cMunFatoGerIBSCBS { get; set; }
    public string tpNFDebito { get; set; }
    public string tpNFCredito { get; set; }
    public string IndFinal { get; set; }

    public string tpEnteGov { get; set; }
    public string RedutorTaxaCompraGov { get; set; }
    public string tpOperGov { get; set; }

    public string RefNFe { get; set; }

    public string ISValorTotal { get; set; }

    /// <summary>
    /// Document-level tax totals; DocDocLink repeats IBSCBSBase, IBSUFValorDif and IBSMunValorDif
    /// under an Item prefix while keeping these inherited ones.
    /// </summary>
    public string IBSCBSBase { get; set; }
    public string IBSUFValorDif { get; set; }
    public string IBSUFValorDevTrib { get; set; }
    public string IBSUFValorTotal { get; set; }
    public string IBSMunValorDif { get; set; }
    public string IBSMunValorDevTrib { get; set; }
    public string IBSMunTotValor { get; set; }
    public string IBSValorTotal { get; set; }
    public string IBSValorCredPres { get; set; }
    public string IBSValorCredPresCondSus { get; set; }
    public string CBSValorDif { get; set; }
    public string CBSValorDevTrib { get; set; }
    public string CBSValorTotal { get; set; }
    public string CBSValorCredPres { get; set; }
    public string CBSValorCredPresCondSus { get; set; }
    public string IBSMonoValor { get; set; }
    public string CBSMonoValor { get; set; }
    public string IBSMonoValorSujeitoReten { get; set; }
    public string CBSMonoValorSujeitoReten { get; set; }
    public string IBSMonoValorRet { get; set; }
    public string CBSMonoValorRet { get; set; }
    public string IBSValorEstCred { get; set; }
    public string CBSValorEstCred { get; set; }
    public string IBSCBSISNFvTot { get; set; }
    public string cIndOp { get; set; }
    public string RefNFSe { get; set; }
    public string indDest { get; set; }
    public string IBSCBSDestCNPJ { get; set; }
    public string IBSCBSDestNIF { get; set; }
    public string IBSCBSDestCodNaoNIF { get; set; }
    public string IBSCBSDestNome { get; set; }
    public string IBSCBSinscImobFisc { get; set; }
    public string IBSCBSCodCIB { get; set; }
    public string TpRefNFe { get; set; }
    public string TpDescRefNFe { get; set; }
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


    public string CodISuf { get; set; }

    public string TrnPlaca { get; set;}

    public string TrnUf { get; set; }

    public string TrnRNTC { get; set; }

    public string VolQuant { get; set; }

    public string VolEspec { get; set; }

    public string VolMarca { get; set; }

    public string VolNumer { get; set; }

    public string VolPesoL { get; set; }

    public string VolPesoB { get; set; }

    public string CompranEmp { get; set; }

    public string CompraxPed { get; set; }

    public string CompraxCont { get; set; }

    public string FretePesoTransp { get; set; }

    public string FreteUnidadePeso { get; set; }

    public string FreteValor { get; set; }

    public string FreteVlrPesoVol { get; set; }

    public string FreteVlrPedagio { get; set; }

    public string FreteVlrDespacho { get; set; }

    public string FreteVlrSecCat { get; set; }

    public string FreteVlrItr { get; set; }

    public string FreteVlrAdeme { get; set; }

    public string FreteVlrOutras { get; set; }

    public string FreteVolTransp { get; set; }

    public string FretePesoBruto { get; set; }

    public string FretePesoLiquido { get; set; }

    public string FretePesoBrtUn { get; set; }

    public string FretePesoLiqUn { get; set; }

    public string FreteQuantidade { get; set; }

    public string FreteQuantidadeUn { get; set; }

    public string IndSimplesNac { get; set; }

    public String BaseICMS { get; set; }

    public String TaxaICMS { get; set; }

    public String ValorICMS { get; set; }

    public String CdCstICMS { get; set; }

    public String BaseICMSOutraUF { get; set; }

    public String TaxaICMSOutraUF { get; set; }

    public String ValorICMSOutraUF { get; set; }

    public String VlrICMSDeson { get; set; }

    public String VlrBCST { get; set; }

    public String VlrTotST { get; set; }

    public String VlrTotProd { get; set; }

    public String VlrTotFrete { get; set; }

    public String VlrTotSeg { get; set; }

    public String VlrTotDesc { get; set; }

    public String VlrTotOutro { get; set; }

    public String VlrTotII { get; set; }

    public String VlrTotIPI { get; set; }

    public String VlrTotIPIDevol { get; set; }

    public String VlrTotPIS { get; set; }

    public String VlrTotCOFINS { get; set; }

    public String VlrTotTrib { get; set; }

    public String VlrTotFCP { get; set; }

    public String VlrTotFCPUFDest { get; set; }

    public String VlrTotFCPST { get; set; }

    public String VlrTotFCPSTRet { get; set; }

    public String VlrTotICMSUFDest { get; set; }

    public String VlrTotICMSUFRemet { get; set; }

    public String CFOPList { get; set; }

    public String NCMList { get; set; }

    public String NSUGov { get; set; }

    public String ProPred { get; set; }

    public String cMunEnv { get; set; }
    public String xMunEnv { get; set; }

    public String UFEnv { get; set; }
    /// <summary>
    /// Party blocks (Emit, Transp, Entreg, Retira, Expedi, Remete, Destin, Recebe, Toma, Prest,
    /// Inter) share the ID, Nome, IE, cMun, xMun and Uf suffixes. Casing varies, with EntregUF and
    /// RetiraUF against EmitUf, and extras differ per block, such as EmitxBairro and DestinCEP, so
    /// name-based mapping must list each property exactly.
    /// </summary>
    public String EmitID { get; set; }

    public String EmitNome { get; set; }

    public String EmitIE { get; set; }

    public String EmitcMun { get; set; }

    public String EmitxMun { get; set; }

    public String EmitxBairro { get; set; }

    public String EmitUf { get; set; }

    public String EmitIM { get; set; }

    public String TranspID { get; set; }

    public String TranspNome { get; set; }

    public String TranspIE { get; set; }

    public String TranspcMun { get; set; }

    public String TranspxMun { get; set; }

    public String TranspUf { get; set; }

    public String EntregID { get; set; }

    public String EntregNome { get; set; }

    public String EntregIE { get; set; }

    public String EntregcMun { get; set; }

    public String EntregxMun { get; set; }

    public String EntregUF { get; set; }

    public String RetiraID { get; set; }

    public String RetiraNome { get; set; }

    public String RetiraIE { get; set; }

    public String RetiracMun { get; set; }

    public String RetiraxMun { get; set; }

    public String RetiraUF { get; set; }

    public String ExpediID { get; set; }

    public String ExpediNome { get; set; }

    public String ExpediIE { get; set; }

    public String ExpedicMun { get; set; }

    public String ExpedixMun { get; set; }

    public String ExpediUf { get; set; }

    public String RemeteID { get; set; }

    public String RemeteNome { get; set; }

    public String RemeteIE { get; set; }

    public String RemetecMun { get; set; }

    public String RemetexMun { get; set; }

    public String RemeteUf { get; set; }

    public String DestinID { get; set; }

    public String DestinNome { get; set; }

    public String DestinIE { get; set; }

    public String DestincMun { get; set; }

    public String DestinxMun { get; set; }

    public String DestinUf { get; set; }

    public String DestinCEP { get; set; }

    public String DestinBairro { get; set; }

    public String DestinIndIE { get; set; }


    public String RecebeID { get; set; }

    public String RecebeNome { get; set; }

    public String RecebeIE { get; set; }

    public String RecebecMun { get; set; }

    public String RecebexMun { get; set; }

    public String RecebeUf { get; set; }

    public String TomaID { get; set; }

    public String TomaNome { get; set; }

    public String TomaIE { get; set; }

    public String TomacMun { get; set; }

    public String TomaxMun { get; set; }

    public String TomaUf { get; set; }

    public String TomaIM { get; set; }

    /// <summary>
    /// PrestIM and InterIM are declared far below, near cMotSub and RegEspTrib, not inside their
    /// party blocks.
    /// </summary>
    public String PrestID { get; set; }

    public String PrestNome { get; set; }

    public String PrestIE { get; set; }

    public String PrestcMun { get; set; }

    public String PrestxMun { get; set; }

    public String PrestUf { get; set; }

    public String InterID { get; set; }

    public String InterNome { get; set; }

    public String InterIE { get; set; }

    public String IntercMun { get; set; }

    public String InterxMun { get; set; }

    public String InterUf { get; set; }


    public string indPag { get; set; }
    public string indPres { get; set; }
    public string tPag { get; set; }
    public string indIntermed { get; set; }

    public string ValorCarga { get; set; }

    public string vPag { get; set; }

    /// <summary>
    /// Source, load date and load hour for DFe and for Xml, then a DFe status date and hour; each
    /// date is kept apart from its hour.
    /// </summary>
    public String DFeSource { get; set; }

    public String DFeDtLoad { get; set; }

    public String DFeHrLoad { get; set; }

    public String XmlSource { get; set; }

    public String XmlDtLoad { get; set; }

    public String XmlHrLoad { get; set; }

    public String DFeDtStat { get; set; }

    public String DFeHrStat { get; set; }


    /// <summary>
    /// From HasEvent to Synced each property carries AppField, and event-state ones also carry
    /// EvtField. Markers attach per property, not by position, so a new field here needs its own
    /// attributes to join the group.
    /// </summary>
    [AppField]
    public String HasEvent { get; set; }

    [AppField]
    [EvtField]
    public String HasCancelEvent { get; set; }

    /// <summary>
    /// Tag, DocNote and step each come as a value plus DtHr and User companions, all tagged
    /// LogField with a Portuguese Description; updating the value alone leaves the companions
    /// holding whatever was last written.
    /// </summary>
    [AppField]
    [LogField]
    [Description("Etiqueta")]
    public String Tag { get; set; }

    [AppField]
    [LogField]
    [Description("Data e Hora da etiqueta")]
    public String TagDtHr { get; set; }

    [AppField]
    [LogField]
    [Description("Usuário que atribuiu a etiqueta")]
    public String TagUser { get; set; }

    [AppField]
    [LogField]
    [Description("Comentário")]
    public String DocNote { get; set; }

    [AppField]
    [LogField]
    [Description("Data e Hora do comentário")]
    public String DocNoteDtHr { get; set; }

    [AppField]
    [LogField]
    [Description("Usuário que atribuiu o comentário")]
    public String DocNoteUser { get; set; }

    [AppField]
    [LogField]
    [Description("Exibe o ID da Etapa")]
    public String stepID { get; set; }

    [AppField]
    [LogField]
    [Description("Exibe a data e hora que a etapa foi realizada")]
    public String stepDtHr { get; set; }

    [AppField]
    [LogField]
    [Description("Exibe o ID do usuário responsável pela alteração na etapa")]
    public String stepUser { get; set; }

    [AppField]
    public String DtRegFisc { get; set; }

    [AppField]
    public String UsRegFisc { get; set; }

    [AppField]
    public String DtEntFisc { get; set; }

    [AppField]
    public String DcNumFisc { get; set; }

    [AppField]
    public String FisIoApi { get; set; }

    [AppField]
    public String BatchNum { get; set; }


    /// <summary>
    /// Event markers come in Has flag, date and hour triples for CTe, MDFe, SufVist and SufInte,
    /// then ManifCode with ManifData and ManifHora. Date and hour are separate strings, so joining
    /// them into one timestamp is left to the reader.
    /// </summary>
    [AppField]
    [EvtField]
    public String HasCTeEvent { get; set; }

    [AppField]
    [EvtField]
    public String CTeEvtData { get; set; }

    [AppField]
    [EvtField]
    public String CTeEvtHora { get; set; }

    [AppField]
    [EvtField]
    public String HasMDFeEvent { get; set; }

    [AppField]
    [EvtField]
    public String MDFeEvtData { get; set; }

    [AppField]
    [EvtField]
    public String MDFeEvtHora { get; set; }

    [AppField]
    [EvtField]
    public String HasSufVistEvent { get; set; }

    [AppField]
    [EvtField]
    public String SufVistEvtData { get; set; }

    [AppField]
    [EvtField]
    public String SufVistEvtHora { get; set; }

    [AppField]
    [EvtField]
    public String HasSufInteEvent { get; set; }

    [AppField]
    [EvtField]
    public String SufInteEvtData { get; set; }

    [AppField]
    [EvtField]
    public String SufInteEvtHora { get; set; }

    [AppField]
    [EvtField]
    public String ManifCode { get; set; }
    [AppField]
    [EvtField]
    public String ManifData { get; set; }
    [AppField]
    [EvtField]
    public String ManifHora { get; set; }

    /// <summary>
    /// ComexAverbStat is the only input of the five helpers below; they read it on every call and
    /// cache nothing, so a new value takes effect at once.
    /// </summary>
    [AppField]
    [EvtField]
    public String ComexAverbStat { get; set; }

    /// <summary>
    /// Forwards the raw status text to clsDataGeral.IsAverbNotRegister with no trimming or null
    /// check here, so null or padded values reach clsDataGeral as stored.
    /// </summary>
    public bool IsAverbNotRegister()
    {
      return clsDataGeral.IsAverbNotRegister(ComexAverbStat);
    }

    /// <summary>
    /// Same delegation pattern, forwarding ComexAverbStat to clsDataGeral.IsAverbParcial.
    /// </summary>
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
    /// Returns the text clsDataGeral builds from ComexAverbStat; the document itself is not
    /// changed.
    /// </summary>
    public String GetAverbStatus()
    {
      return clsDataGeral.GetAverbStatus(ComexAverbStat);
    }

    [AppField]
    public string DtExptDFe { get; set; }

    [AppField]
    public string DtExptXml { get; set; }

    [AppField]
    public string DtExptPdf { get; set; }

    [AppField]
    public string DtExptConemb { get; set; }

    [AppField]
    public string DtExptNotFis { get; set; }

    [AppField]
    public string Synced { get; set; }

    /// <summary>
    /// ValorRec through tpImunidade follow the AppField block with no markers; PrestIM and InterIM
    /// here complete the Prest and Inter party blocks declared earlier.
    /// </summary>
    public string ValorRec { get; set; }

    public string cLocEmi { get; set; }

    public string xLocEmi { get; set; }

    public string cLocPrest { get; set; }

    public string xLocPrest { get; set; }

    public string cTribMun { get; set; }

    public string xTribMun { get; set; }

    public string TpAmb { get; set; }

    public string nDpsServ { get; set; }

    public string DtCompet { get; set; }

    public string xMotSub { get; set; }

    public string TpEmit { get; set; }

    public string cMotSub { get; set; }
    public string PrestIM { get; set; }

    public string RegApTribSN { get; set; }

    public string RegEspTrib { get; set; }
    public string InterIM { get; set; }

    public string TotalRet { get; set; }

    public string cMunNFSeMun { get; set; }

    public string nNFSeMun { get; set; }

    public string cVerifNFSeMun { get; set; }

    public string tpSusp { get; set; }

    public string nProcesso { get; set; }

    public string tpImunidade { get; set; }

    /// <summary>
    /// MemberwiseClone creates an object of the runtime type, so cloning a DocDocLink yields a
    /// DocDocLink typed as Document. Every Document property is a string, so reassigning one on the
    /// clone leaves the original untouched, but a reference member added by a subclass, such as
    /// DocToPlugin.ItemList, is shared by both. Filial and Chave are copied too, so storing the
    /// clone as a separate record needs a new key first.
    /// </summary>
    public Document GetClone()
    {
      return (Document)this.MemberwiseClone();
    }

    /// <summary>
    /// Builds a DocJumpOut from this document's Filial, Model and Serie plus the two numbers given;
    /// with "10" and "15" the result spans those values for the same Filial, Model and Serie. The
    /// numbers pass through as given, unparsed, and the document is not changed.
    /// </summary>
    public DocJumpOut GetDocOutJump( string firstNum, string lastNum )
    {
      return new DocJumpOut()
      {
        Filial = this.Filial,
        Model = Model,
        FirstNum = firstNum,
        LastNum = lastNum,
        Serie = Serie
      };
    }

    /// <summary>
    /// Explicit ICloneable implementation, reached only through an ICloneable reference; it returns
    /// the same shallow copy as GetClone, typed as object.
    /// </summary>
    object ICloneable.Clone()
    {       
      return (Document)this.MemberwiseClone();    
    }
      
      
  }

  /// <summary>
  /// A first and last number tied to a Filial, Model and Serie, filled by GetDocOutJump; it does
  /// not derive from Document, so it has no key or markers of its own.
  /// </summary>
  public class DocJumpOut
  {
    public String Filial { get; set; }
    public String Model { get; set; }
    public String FirstNum { get; set; }

    public String LastNum { get; set; }

    public String Serie { get; set; }

  }


}
