/*
 * Defines the record types a fiscal-document program stores and passes around: document items,
 * object measures, outbound scan headers, usage intervals, worker processes, alerts and
 * certificate content. Most classes carry a StorageClass attribute naming their storage area, and
 * the key properties use data-annotation Key and Column(Order) attributes to build composite keys.
 * Nearly every value is a string. The only computation is DocItem.funcGetValor, which converts and
 * sums the item's amounts. Every class except Alert offers GetClone, a shallow MemberwiseClone
 * copy; this matters for CertContent, whose clones share the same MemoryStream.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.XPath;

using nsLogger = System.Func<string, System.Exception, string, object[], bool>;

using util.fiscal.io;
using util.fiscal.io.enums;
using data.fiscal.io.enums;

using static NLog.LogLevel;

namespace data.fiscal.io
{
    /// <summary>
    /// One line item of a fiscal document, stored as a flat row of strings. Numeric fields stay as
    /// text until a method such as funcGetValor converts them, so nothing here checks that a field
    /// holds a number.
    /// </summary>
    [StorageClass(Type = enStorageType.Documentos_Fiscais)]
    public class DocItem : ICloneable
    {
        /// <summary>
        /// Chave (order 0) and nItem (order 1) together form the composite key, so one row exists
        /// per item number within each document key. Neither alone is unique.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
        public string Chave { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        public string nItem { get; set; }
        /// <summary>
        /// The remaining properties are plain text fields with no key role. Empty or null values
        /// are passed to clsFunction when they take part in a calculation.
        /// </summary>
        public string cProd { get; set; }
        public string cEAN { get; set; }
        public string xProd { get; set; }
        public string NCM { get; set; }
        public string NVE { get; set; }
        public string cBenef { get; set; }
        public string cCredPresumido { get; set; }
        public string pCredPresumido { get; set; }
        public string vCredPresumido { get; set; }
        public string EXTIPI { get; set; }
        public string CEST { get; set; }
        public string CFOP { get; set; }
        public string uCom { get; set; }
        public string qCom { get; set; }
        public string vUnCom { get; set; }
        public string vProd { get; set; }
        public string cEANTrib { get; set; }
        public string uTrib { get; set; }
        public string qTrib { get; set; }
        public string vUnTrib { get; set; }
        public string vFrete { get; set; }
        public string vSeg { get; set; }
        public string vDesc { get; set; }
        public string vOutro { get; set; }
        public string indTot { get; set; }
        public string nFCI { get; set; }
        public string xPed { get; set; }
        public string nItemPed { get; set; }
        public string infAdProd { get; set; }
        public string vTotTrib { get; set; }
        public string ICMSBase { get; set; }
        public string ICMSTaxa { get; set; }
        public string ICMSValor { get; set; }
        public string ICMSCdCst { get; set; }
        public string ICMSModBC { get; set; }
        public string ICMSOrig { get; set; }
        public string ICMSCSOSN { get; set; }
        public string ICMSDeson { get; set; }
        public string ICMSMotDes { get; set; }
        public string ICMSValorDif { get; set; }
        public string ICMSValorOper { get; set; }
        public string ICMSTaxaDif { get; set; }
        public string ICMSMonoRetBaseQtd { get; set; }
        public string ICMSAdRemRetTaxa { get; set; }
        public string ICMSMonoRetValor { get; set; }
        public string ICMSAliqAdRem { get; set; }
        public string ICMSFCPBase { get; set; }
        public string ICMSFCPTaxa { get; set; }
        public string ICMSFCPValor { get; set; }
        public string ICMSSTMod { get; set; }
        public string ICMSSTMVA { get; set; }
        public string ICMSSTRedBase { get; set; }
        public string ICMSRedBC { get; set; }
        public string ICMSSTBase { get; set; }
        public string ICMSSTTaxa { get; set; }
        public string ICMSSTValor { get; set; }
        public string ICMSSTRetBase { get; set; }
        public string ICMSSTRetValor { get; set; }
        public string ICMSSTRetTaxa { get; set; }
        public string ICMSSTSubValor { get; set; }
        public string ICMSSTFCPBase { get; set; }
        public string ICMSSTFCPTaxa { get; set; }
        public string ICMSSTFCPValor { get; set; }
        public string ICMSCredSnTaxa { get; set; }
        public string ICMSCredSnValor { get; set; }
        public string ICMSUfDestBase { get; set; }
        public string ICMSUfDestTaxa { get; set; }
        public string ICMSUfIntrTaxa { get; set; }
        public string ICMSUfDestValor { get; set; }
        public string ICMSUfRemeValor { get; set; }
        public string ICMSUfDestFCPBase { get; set; }
        public string ICMSUfDestFCPTaxa { get; set; }
        public string ICMSUfDestFCPValor { get; set; }
        public string IPIcEnq { get; set; }
        public string IPICdCst { get; set; }
        public string IPIBase { get; set; }
        public string IPITaxa { get; set; }
        public string IPIValor { get; set; }
        public string IPIDevol { get; set; }
        public string IIBase { get; set; }
        public string IIValor { get; set; }
        public string IIDespAdu { get; set; }
        public string IIIOF { get; set; }
        public string PISBase { get; set; }
        public string PISTaxa { get; set; }
        public string PISValor { get; set; }
        public string PISCdCst { get; set; }
        public string COFINSBase { get; set; }
        public string COFINSTaxa { get; set; }
        public string COFINSValor { get; set; }
        public string COFINSCdCst { get; set; }
        public string ISSQNBase { get; set; }
        public string ISSQNTaxa { get; set; }
        public string ISSQNValor { get; set; }
        public string ISSQNCdSrv { get; set; }
        public string ISSQNTribut { get; set; }
        public string ISSQNTPret { get; set; }
        public string PISCoftPret { get; set; }
        public string PISCofvRetCP { get; set; }
        public string PISCofvRetIRRF { get; set; }
        public string PISCofvRetCSLL { get; set; }
        public string BCMonoQuant { get; set; }
        public string BCMonoRetenQuant { get; set; }
        public string BCMonoRetQuant { get; set; }
        public string CBSCredPresCondSusValor { get; set; }
        public string CBSCredPresTaxa { get; set; }
        public string CBSCredPresValor { get; set; }
        public string CBSMonoTaxaDif { get; set; }
        public string CBSMonoValor { get; set; }
        public string CBSMonoValorDif { get; set; }
        public string CBSMonoValorSujeitoReten { get; set; }
        public string CBSMonoValorTotalItem { get; set; }
        public string CBSTaxa { get; set; }
        public string CBSTaxaAdRem { get; set; }
        public string CBSTaxaAdRemRet { get; set; }
        public string CBSTaxaAdRemReten { get; set; }
        public string CBSTaxaCompraGov { get; set; }
        public string CBSTaxaDif { get; set; }
        public string CBSTaxaEfet { get; set; }
        public string CBSTaxaRed { get; set; }
        public string CBSTribRegTaxa { get; set; }
        public string CBSTribRegValor { get; set; }
        public string CBSValor { get; set; }
        public string CBSValorCompetApur { get; set; }
        public string CBSValorCompraGov { get; set; }
        public string CBSValorCredEstornado { get; set; }
        public string CBSValorDevTrib { get; set; }
        public string CBSValorDif { get; set; }
        public string CBSValorMonoRet { get; set; }
        public string CBSValorTransf { get; set; }
        public string CredPresBase { get; set; }
        public string CredPresClassTrib { get; set; }
        public string DataCompetApur { get; set; }
        public string IBSCBSBase { get; set; }
        public string IBSCBSCdCst { get; set; }
        public string IBSCBSClassTrib { get; set; }
        public string IBSCBSDevTribValorDev { get; set; }
        public string IBSCBSindDoacao { get; set; }
        public string IBSCBSTaxaDif { get; set; }
        public string IBSCBSTribRegCdCst { get; set; }
        public string IBSCBSTribRegClassTrib { get; set; }
        public string IBSCBSValorDif { get; set; }
        public string IBSCredPresCondSusValor { get; set; }
        public string IBSCredPresTaxa { get; set; }
        public string IBSCredPresValor { get; set; }
        public string IBSMonoValor { get; set; }
        public string IBSMonoValorDif { get; set; }
        public string IBSMonoValorSujeitoReten { get; set; }
        public string IBSMonoValorTotalItem { get; set; }
        public string IBSMunTaxa { get; set; }
        public string IBSMunTaxaDif { get; set; }
        public string IBSMunTaxaEfet { get; set; }
        public string IBSMunTaxaRed { get; set; }
        public string IBSMunTotValor { get; set; }
        public string IBSMunValorDevTrib { get; set; }
        public string IBSMunValorDif { get; set; }
        public string IBSTaxaAdRem { get; set; }
        public string IBSTaxaAdRemRet { get; set; }
        public string IBSTaxaAdRemReten { get; set; }
        public string IBSTaxaCompMun { get; set; }
        public string IBSTaxaCompUf { get; set; }
        public string IBSTaxaDif { get; set; }
        public string IBSTipoCredPresZFM { get; set; }
        public string IBStpCredPresZFM { get; set; }
        public string IBSTribRegTaxaMun { get; set; }
        public string IBSTribRegTaxaUF { get; set; }
        public string IBSTribRegValorMun { get; set; }
        public string IBSTribRegValorUF { get; set; }
        public string IBSUFTaxa { get; set; }
        public string IBSUFTaxaDif { get; set; }
        public string IBSUFTaxaEfet { get; set; }
        public string IBSUFTaxaRed { get; set; }
        public string IBSUFValor { get; set; }
        public string IBSUFValorDevTrib { get; set; }
        public string IBSValor { get; set; }
        public string IBSValorCompetApur { get; set; }
        public string IBSValorCompMun { get; set; }
        public string IBSValorCompUf { get; set; }
        public string IBSValorCredEstornado { get; set; }
        public string IBSValorCredPresZFM { get; set; }
        public string IBSValorMonoRet { get; set; }
        public string IBSValorTransf { get; set; }
        public string IBSZFMDataCompApur { get; set; }
        public string indBemMovelUsado { get; set; }
        public string ISBase { get; set; }
        public string ISCdCst { get; set; }
        public string ISClassTrib { get; set; }
        public string ISQTrib { get; set; }
        public string ISTaxa { get; set; }
        public string ISTaxaEspec { get; set; }
        public string ISUTrib { get; set; }
        public string ISValor { get; set; }
        public string ValorTotItem { get; set; }
        public string RefDfeKey { get; set; }
        public string NumItemRef { get; set; }
        public string VeicProdTpOp { get; set; }
        public string VeicProdChassi { get; set; }
        public string VeicProdCCor { get; set; }
        public string VeicProdXCor { get; set; }
        public string VeicProdPot { get; set; }
        public string VeicProdCilin { get; set; }
        public string VeicProdPesoL { get; set; }
        public string VeicProdPesoB { get; set; }
        public string VeicProdNSerie { get; set; }
        public string VeicProdTpComb { get; set; }
        public string VeicProdNMotor { get; set; }
        public string VeicProdCmt { get; set; }
        public string VeicProdDist { get; set; }
        public string VeicProdAnoMod { get; set; }
        public string VeicProdAnoFab { get; set; }
        public string VeicProdTpPint { get; set; }
        public string VeicProdTpVeic { get; set; }
        public string VeicProdEspVeic { get; set; }
        public string VeicProdVin { get; set; }
        public string VeicProdCondVeic { get; set; }
        public string VeicProdcMod { get; set; }
        public string VeicProdCCorDENATRAN { get; set; }
        public string VeicProdLota { get; set; }
        public string VeicProdTpRest { get; set; }
        public string IBSCBCdCst { get; set; }
        public string IBSCBSTaxaDifUF { get; set; }
        public string IBSCBSTaxaDifMun { get; set; }
        public string IBSCBSCodLocalidadeIncid { get; set; }
        public string IBSCBSDescLocalidadeIncid { get; set; }
        public string RedutorTaxaCompraGov { get; set; }
        public string IBSCBSValorCalcReeRepRes { get; set; }
        public string IBSTaxaUF { get; set; }
        public string IBSTaxaRedAliqUF { get; set; }
        public string IBSTaxaEfetUF { get; set; }
        public string IBSTaxaMun { get; set; }
        public string IBSTaxaRedAliqMun { get; set; }
        public string IBSTaxaEfetMun { get; set; }
        public string IBSCBSISNFvTot { get; set; }
        public string IBSUFValorDif { get; set; }
        public string IBSUFValorTotal { get; set; }
        public string CBSTaxaCredPres { get; set; }
        public string CBSValorCredPres { get; set; }
        public string CBSTotalValorDif { get; set; }
        public string CBSValorTotal { get; set; }
        public string cProdANP { get; set; }
        public string ComexQtdAverb { get; set; }

        /// <summary>
        /// Computes the item's value from its stored strings. Each amount goes through
        /// clsFunction.funcConvStrToDec, then the desoneration amount and discount are subtracted
        /// and the other charges and IPI are added.
        /// </summary>
        public decimal funcGetValor()
        {
            // Worked example, assuming each string converts to the number it shows: vProd "100",
            // vDesc "10", ICMSDeson "5", vFrete "20", vSeg "2", vOutro "3" and IPIValor "7" give
            // 100 - 10 - 5 + 20 + 2 + 3 + 7 = 117.
            decimal dRet = clsFunction.funcConvStrToDec(vProd) - clsFunction.funcConvStrToDec(vDesc) -
                clsFunction.funcConvStrToDec(ICMSDeson) + clsFunction.funcConvStrToDec(vFrete)
                + clsFunction.funcConvStrToDec(vSeg) + clsFunction.funcConvStrToDec(vOutro)
                + clsFunction.funcConvStrToDec(IPIValor);
            // IPIDevol is added only when clsFunction.IsEqual reports VeicProdTpOp equal to "1".
            // With the figures above and IPIDevol "4" the result is 121; for any other
            // VeicProdTpOp it stays 117.
            return clsFunction.IsEqual(VeicProdTpOp, "1") ? dRet + clsFunction.funcConvStrToDec(IPIDevol) : dRet;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Because every property is a string and strings are
        /// immutable, changing a property on the clone does not affect the original.
        /// </summary>
        public DocItem GetClone()
        {
            return (DocItem)this.MemberwiseClone();
        }

        /// <summary>
        /// Explicit ICloneable implementation with the same shallow copy as GetClone, so callers
        /// using the interface get an identical result.
        /// </summary>
        object ICloneable.Clone()
        {
            return (DocItem)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// One measurement entry for an object within a profile, stored in the Dados_Mestre area. All
    /// values, including dates and quantities, are kept as strings.
    /// </summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class ObjectMeasure : ICloneable
    {
        /// <summary>
        /// Profile (order 0) and ObmId (order 1) form the composite key, so an ObmId only needs to
        /// be unique within its Profile.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
        public string Profile { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        public string ObmId { get; set; }
        public string ObmTyp { get; set; }
        public string ObmKey { get; set; }
        public string ObmDesc { get; set; }
        public string MeaId { get; set; }
        public string MeaDesc { get; set; }
        public string MeaExtId { get; set; }
        public string MeaRata { get; set; }
        public string MeaType { get; set; }
        public string MeaUnit { get; set; }
        public string ObmDate { get; set; }
        public string ObmPlan { get; set; }
        public string ObmReal { get; set; }
        public string ObmOpen { get; set; }
        public string ObmRQtd { get; set; }

        public ObjectMeasure GetClone()
        {
            return (ObjectMeasure)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return (ObjectMeasure)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Header of an outbound document scan for one branch, document state, model and series. The
    /// LogClass attribute and Description text go on the class, and selected properties carry
    /// LogUser.
    /// </summary>
    [LogClass]
    [Description("Empresa : Saídas")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class ScanOutHead : ICloneable
    {
        /// <summary>
        /// The key is made of four properties: Filial, DocState, Model and Serie. Rows that differ
        /// only in DocState are therefore separate records.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public string Filial { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        public string DocState { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        public string Model { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        public string Serie { get; set; }
        /// <summary>
        /// DocStart, DocFirst, DocLasts, NotCount and ScanDate are marked LogUser. Synced and the
        /// key properties are not.
        /// </summary>
        [LogUser]
        public string DocStart { get; set; }
        [LogUser]
        public string DocFirst { get; set; }
        [LogUser]
        public string DocLasts { get; set; }
        [LogUser]
        public string NotCount { get; set; }
        [LogUser]
        public string ScanDate { get; set; }
        public string Synced { get; set; }

        public ScanOutHead GetClone()
        {
            return (ScanOutHead)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return (ScanOutHead)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Carries the same properties as ScanOutHead but keys only on Filial, Model and Serie, with
    /// DocState as an ordinary field. It has no StorageClass, LogClass or LogUser attributes.
    /// </summary>
    public class ScanOutHead_Old01 : ICloneable
    {
        /// <summary>
        /// Three-part key. Unlike ScanOutHead, two rows here cannot differ only by DocState.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public string Filial { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        public string Model { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        public string Serie { get; set; }
        public string DocStart { get; set; }
        public string DocFirst { get; set; }
        public string DocLasts { get; set; }
        public string NotCount { get; set; }
        public string ScanDate { get; set; }
        public string DocState { get; set; }
        public string Synced { get; set; }

        public ScanOutHead_Old01 GetClone()
        {
            return (ScanOutHead_Old01)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return (ScanOutHead_Old01)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Extends Document with the document's items, events and linked documents. Each list is a
    /// grouped Category for property display.
    /// </summary>
    public class DFeInScopeModel : Document
    {
        /// <summary>
        /// Every list starts out as an empty instance, so a new model can be added to without a
        /// null check unless a caller assigns null.
        /// </summary>
        [Category("Itens")]
        public List<DocItem> Itens { get; set; } = new List<DocItem>();

        [Category("Eventos")]
        public List<Event> Events { get; set; } = new List<Event>();

        /// <summary>
        /// Linked documents use LinkScopeModel, which has items and events but no Links list of its
        /// own. Nesting therefore stops one level below this model.
        /// </summary>
        [Category("Links")]
        public List<LinkScopeModel> Links { get; set; } = new List<LinkScopeModel>();
    }

    /// <summary>
    /// A linked document with its own items and events. It has no further links, which keeps the
    /// tree two levels deep.
    /// </summary>
    public class LinkScopeModel : Document
    {
        [Category("Itens")]
        public List<DocItem> Itens { get; set; } = new List<DocItem>();

        [Category("Eventos")]
        public List<Event> Events { get; set; } = new List<Event>();
    }

    /// <summary>
    /// Records a usage interval for a profile, with start and end kept as strings.
    /// </summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class UserUsage : ICloneable
    {
        /// <summary>
        /// The key is Profile, uuDateDay and uuPointer in that order. Several entries per profile
        /// and day are possible when their uuPointer values differ.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
        public string Profile { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        public string uuDateDay { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 2)]
        public string uuPointer { get; set; }
        public string uuDtStart { get; set; }
        public string uuDtEndOf { get; set; }

        /// <summary>
        /// Shallow copy; all fields are strings, so the clone is independent in practice.
        /// </summary>
        object ICloneable.Clone()
        {
            return (UserUsage)MemberwiseClone();
        }

        public UserUsage GetClone()
        {
            return (UserUsage)MemberwiseClone();
        }
    }

    /// <summary>
    /// Describes a worker process by identifier, name, server details, status and socket port.
    /// Ident alone is the key.
    /// </summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class WorkProc : ICloneable
    {
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
        public string Ident { get; set; }
        public string Name { get; set; }
        public string SrvName { get; set; }
        public string SrvAddr { get; set; }
        public string SrvUser { get; set; }
        public string SrvType { get; set; }
        public string StatCode { get; set; }
        public string StatDesc { get; set; }
        public string SockPort { get; set; }
        public string DtCkPause { get; set; }
        public string DtCkStop { get; set; }

        /// <summary>
        /// Clone is public here, unlike the explicit interface implementations in the other
        /// classes, so it can be called without casting to ICloneable.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Routes through Clone and casts back. It gives the same shallow copy as calling Clone
        /// directly.
        /// </summary>
        public WorkProc GetClone()
        {
            return (WorkProc)this.Clone();
        }
    }

    /// <summary>
    /// An alert setting per profile and condition. It has no clone methods, unlike the other types
    /// here.
    /// </summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class Alert
    {
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
        public string Profile { get; set; }
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
        public string CndId { get; set; }
        public string AltPageUrl { get; set; }
        public string AltHeight { get; set; }
        public string AltTimes { get; set; }
        public string CndDisplays { get; set; }
        public string AltBeginDate { get; set; }
        public string AltEndDate { get; set; }
    }
    /// <summary>
    /// Holds a certificate's serial, password and binary content in a MemoryStream. Because the
    /// stream is a reference, clones share it, and disposing any holder closes the stream for all
    /// of them.
    /// </summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class CertContent : ICloneable, IDisposable
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string Serial { get; set; }
        public string Password { get; set; }
        public string Synced { get; set; }
        /// <summary>
        /// The stream is owned by whichever instance disposes it first. Neither the finalizer nor
        /// Dispose sets the property to null afterwards.
        /// </summary>
        public MemoryStream Content { get; set; }

        /// <summary>
        /// The clone shares Content with the original. Only the original keeps its finalizer.
        /// </summary>
        public CertContent GetClone()
        {
            CertContent varClone = (CertContent)this.MemberwiseClone();
            // Removes the clone from finalization, so garbage-collecting the clone does not
            // dispose the stream. An explicit Dispose on the clone still closes the shared stream.
            GC.SuppressFinalize(varClone);
            return varClone;
        }

        /// <summary>
        /// Delegates to GetClone so that clones made through ICloneable also skip finalization.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.GetClone();
        }

        /// <summary>
        /// The finalizer disposes Content as well. Clones are not finalized, so a collected clone
        /// leaves the shared stream open for the original.
        /// </summary>
        ~CertContent()
        {
            // Runs on the finalizer thread. Content may already be disposed by Dispose, and a
            // second Dispose call on a MemoryStream has no further effect.
            try
            {
                Content?.Dispose();
            }
            catch (Exception)
            {
                // An exception is swallowed unless clsFunction.IsAdmin is true, in which case it
                // is rethrown.
                if (clsFunction.IsAdmin)
                    throw;
            }
        }

        /// <summary>
        /// Disposes the stream but does not call GC.SuppressFinalize(this), so the finalizer still
        /// runs later and disposes Content again.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The null-conditional call leaves an instance with no Content untouched.
                Content?.Dispose();
            }
            catch (Exception)
            {
                if (clsFunction.IsAdmin)
                    throw;
            }
        }
    }

    /// <summary>
    /// Text counterpart of CertContent, with Content held as a string. Having no stream, it needs
    /// no finalizer or Dispose, and a clone shares nothing that can be closed.
    /// </summary>
    public class CertContentText : ICloneable
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string Serial { get; set; }
        public string Password { get; set; }
        public string Content { get; set; }
        public string Synced { get; set; }

        /// <summary>
        /// Shallow copy; with only string properties the clone and original are independent.
        /// </summary>
        public CertContentText GetClone()
        {
            return (CertContentText)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return (CertContentText)this.MemberwiseClone();
        }
    }
}
