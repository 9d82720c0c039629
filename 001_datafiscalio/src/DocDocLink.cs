/*
 * Extends Document with a LinkRefKey and a second, DFe-prefixed set of fields that mirror many
 * inherited ones, so each record holds its own values alongside a parallel set. The parallel set
 * covers identification, status, totals and four party blocks; tax rate and value fields follow,
 * then three Item-prefixed values. Every property is a plain string with no attributes, so formats
 * and parsing are left to whoever fills and reads them.
 */
using System;

namespace data.fiscal.io
{
  public class DocDocLink : Document
  {
    /// <summary>
    /// LinkRefKey is separate from the inherited Chave, which with Filial still forms the key, so
    /// setting LinkRefKey does not change the record's identity.
    /// </summary>
    public String LinkRefKey { get; set; }
    #region Campos DFe
    /// <summary>
    /// Prefixed twins of inherited fields, such as DFeValor beside Valor, DFeNum beside Num and
    /// DFeDocNote beside DocNote; writing one never updates the other.
    /// </summary>
    public string DFeType { get; set; }
    public string DFeChave { get; set; }
    public string DFeNum { get; set; }
    public string DFeSerie { get; set; }
    public string DFeValor { get; set; }
    /// <summary>
    /// DFecUF and DFecUf below are two distinct properties because C# names are case-sensitive; any
    /// mapping that matches names while ignoring case sees them as one.
    /// </summary>
    public string DFecUF { get; set; }
    public string DFeDtAut { get; set; }
    public string DFeDtEntFisc { get; set; }
    public string DFeDtEmi { get; set; }
    public string DFeModel { get; set; }
    public string DFeVersion { get; set; }
    public string DFeDVenc { get; set; }
    public string DFexMotivo { get; set; }
    public string DFecUf { get; set; }
    public string DFeFilial { get; set; }
    public string DFeTpDoc { get; set; }
    public string DFeNatOper { get; set; }
    public string DFeEmitida { get; set; }
    public string DFeCFOPList { get; set; }
    public string DFeBaseICMS { get; set; }
    public string DFeValorICMS { get; set; }
    public string DFeVlrICMSDeson { get; set; }
    public string DFeVlrBCST { get; set; }
    public string DFeVlrTotST { get; set; }
    public string DFeVlrTotProd { get; set; }
    public string DFeVlrTotFrete { get; set; }
    public string DFeVlrTotSeg { get; set; }
    public string DFeVlrTotDesc { get; set; }
    public string DFeVlrTotII { get; set; }
    public string DFeVlrTotIPI { get; set; }
    public string DFeVlrTotIPIDevol { get; set; }
    public string DFeVlrTotPIS { get; set; }
    public string DFeVlrTotCOFINS { get; set; }
    public string DFeVlrTotOutro { get; set; }
    public string DFeVlrTotTrib { get; set; }

    /// <summary>
    /// Four party blocks (Emit, Toma, Destin, Transp) with six fields each; casing differs from
    /// Document's, for example DFeEmitCmun against EmitcMun, so name-based copying needs explicit
    /// pairs.
    /// </summary>
    public string DFeEmitId { get; set; }
    public string DFeEmitNome { get; set; }
    public string DFeEmitIE { get; set; }
    public string DFeEmitCmun { get; set; }
    public string DFeEmitXmun { get; set; }
    public string DFeEmitUf { get; set; }

    public string DFeTomaId { get; set; }
    public string DFeTomaNome { get; set; }
    public string DFeTomaIE { get; set; }
    public string DFeTomaCmun { get; set; }
    public string DFeTomaXmun { get; set; }
    public string DFeTomaUf { get; set; }

    public string DFeDestinId { get; set; }
    public string DFeDestinNome { get; set; }
    public string DFeDestinIE { get; set; }
    public string DFeDestinCmun { get; set; }
    public string DFeDestinXmun { get; set; }
    public string DFeDestinUf { get; set; }

    public string DFeTranspId { get; set; }
    public string DFeTranspNome { get; set; }
    public string DFeTranspIE { get; set; }
    public string DFeTranspCmun { get; set; }
    public string DFeTranspXmun { get; set; }
    public string DFeTranspUf { get; set; }
    public string DFeDocNote { get; set; }
    public string DFeModFrete { get; set; }
    #endregion

    #region IBS
    /// <summary>
    /// Rates and values for each tax are separate strings, and nothing here computes a value from a
    /// rate, so a consumer deriving one must parse both first.
    /// </summary>
    public string IBSCBSCdCst { get; set; }
    public string IBSCBSClassTrib { get; set; }
    public string IBSCBSindDoacao { get; set; }
    public string IBSUFTaxa { get; set; }
    public string IBSUFTaxaDif { get; set; }
    public string IBSUFTaxaRed { get; set; }
    public string IBSUFTaxaEfet { get; set; }
    public string IBSUFValor { get; set; }
    public string IBSMunTaxa { get; set; }
    public string IBSMunTaxaDif { get; set; }
    public string IBSMunTaxaRed { get; set; }
    public string IBSMunTaxaEfet { get; set; }
    public string CBSTaxa { get; set; }
    public string CBSTaxaDif { get; set; }
    public string CBSTaxaRed { get; set; }
    public string CBSTaxaEfet { get; set; }
    public string IBSCBSTribRegCdCst { get; set; }
    public string IBSCBSTribRegClassTrib { get; set; }
    public string IBSTribRegTaxaUF { get; set; }
    public string IBSTribRegValorUF { get; set; }
    public string IBSTribRegTaxaMun { get; set; }
    public string IBSTribRegValorMun { get; set; }
    public string CBSTribRegTaxa { get; set; }
    public string CBSTribRegValor { get; set; }
    public string IBSTaxaCompUF { get; set; }
    public string IBSValorCompUF { get; set; }
    public string IBSTaxaCompMun { get; set; }
    public string IBSMunValor { get; set; }
    public string IBSValorCompMun { get; set; }
    public string CBSTaxaCompraGov { get; set; }
    public string CBSValorCompraGov { get; set; }

    public string IBSValorCredEstornado { get; set; }
    public string CBSValorCredEstornado { get; set; }

    #endregion
    /// <summary>
    /// Item-prefixed versions of Document's IBSMunValorDif, IBSUFValorDif and IBSCBSBase; the
    /// inherited ones remain, so each record carries both sets.
    /// </summary>
    public string ItemIBSMunValorDif { get; set; }

    public string ItemIBSUFValorDif { get; set; }
    public string ItemIBSCBSBase { get; set; }
  }
}
