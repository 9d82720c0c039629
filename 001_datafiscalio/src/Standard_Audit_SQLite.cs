/*
 * Defines the record shapes used for document auditing. AuditRole holds the descriptive fields for
 * each AudRole code, DocFiscal holds a document, DocAudit holds each finding against a document,
 * and DocFiscLink links a document key to a fiscal document. DocAuditItem and DocAuditGroup are
 * keyless rows that combine fields from these records. AudRole, DocId and DocKey are the string
 * values that tie the records together, with no navigation properties.
 */
using System;
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    /// <summary>
    /// Keyed by AudRole alone, so each AudRole code has exactly one title, description, type, pair
    /// of actions and help identifier.
    /// </summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class AuditRole : System.ICloneable
    {
        [Key]
        public string AudRole { get; set; }
        public string AudTitle { get; set; }
        public string AudDesc { get; set; }
        public string AudType { get; set; }
        public string Action01 { get; set; }
        public string Action02 { get; set; }
        public string HelpIdnt { get; set; }

        public AuditRole GetClone() { return (AuditRole)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (AuditRole)this.MemberwiseClone(); }
    }

    /// <summary>
    /// A flat row that combines document, rule and value fields; it has no Key, and every property
    /// carries a Display name and Order.
    /// </summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class DocAuditItem : System.ICloneable
    {
        [Display(Name = "Arquivo Fiscal", Order = 1)]
        public string DocType { get; set; }
        [Display(Name = "Empresa", Order = 2)]
        public string Filial { get; set; }
        [Display(Name = "Data", Order = 3)]
        public string DocDate { get; set; }
        [Display(Name = "Finalidade", Order = 4)]
        public string Target { get; set; }
        /// <summary>
        /// Column position follows Order, not declaration order, so Regra (AudTitle, 5) comes
        /// before Descrição (AudRole, 6) even though it is declared later.
        /// </summary>
        [Display(Name = "Descrição", Order = 6)]
        public string AudRole { get; set; }
        [Display(Name = "Regra", Order = 5)]
        public string AudTitle { get; set; }
        [Display(Name = "Local", Order = 7)]
        public string DocPart { get; set; }
        [Display(Name = "Emissor", Order = 8)]
        public string Emitida { get; set; }
        [Display(Name = "Linha", Order = 9)]
        public string LinePos { get; set; }
        [Display(Name = "Numero", Order = 10)]
        public string DocNum { get; set; }
        [Display(Name = "Serie", Order = 11)]
        public string DocSerie { get; set; }
        [Display(Name = "Tipo", Order = 12)]
        public string DocModel { get; set; }
        [Display(Name = "XML", Order = 13)]
        public string DocValue { get; set; }
        [Display(Name = "SPED", Order = 14)]
        public string FisValue { get; set; }
        [Display(Name = "Chave", Order = 15)]
        public string DocKey { get; set; }

        public DocAuditItem GetClone() { return (DocAuditItem)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (DocAuditItem)this.MemberwiseClone(); }
    }

    /// <summary>
    /// A keyless row with no clone support that repeats the title, description, action and help
    /// fields of AuditRole alongside Filial, DocId, DocPart, StaType and StTotal.
    /// </summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class DocAuditGroup
    {
        public string Filial { get; set; }
        public string DocId { get; set; }
        public string DocPart { get; set; }
        public string AudRole { get; set; }
        public string AudTitle { get; set; }
        public string AudDesc { get; set; }
        public string StaType { get; set; }
        public string StTotal { get; set; }
        public string Action01 { get; set; }
        public string Action02 { get; set; }
        public string HelpIdnt { get; set; }
    }

    [StorageClass(Type = enStorageType.Auditor_Fiscal)]
    public class DocAudit : System.ICloneable
    {
        /// <summary>
        /// AudId alone is the key; DocId, AudRole and DocKey are plain strings sharing their names
        /// with the keys of DocFiscal, AuditRole and DocFiscLink.
        /// </summary>
        [Key]
        public string AudId { get; set; }
        public string DocId { get; set; }
        public string DocPart { get; set; }
        public string AudRole { get; set; }
        public string DocKey { get; set; }
        public string StaType { get; set; }
        public string LinePos { get; set; }
        public string PosExec { get; set; }
        public string FisValue { get; set; }
        public string DocValue { get; set; }
        public string Emitida { get; set; }

        public DocAudit GetClone() { return (DocAudit)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (DocAudit)this.MemberwiseClone(); }
    }

    [StorageClass(Type = enStorageType.Auditor_Fiscal)]
    public class DocFiscLink : System.ICloneable
    {
        /// <summary>
        /// All four columns form the key in the order DocKey, DocFisc, DocPart, DocStat, so the
        /// same key and fiscal document can appear once for each DocPart and DocStat combination.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string DocKey { get; set; }
        [Key]
        [Column(Order = 1)]
        public string DocFisc { get; set; }
        [Key]
        [Column(Order = 2)]
        public string DocPart { get; set; }
        [Key]
        [Column(Order = 3)]
        public string DocStat { get; set; }
        public string Filial { get; set; }
        public string DocType { get; set; }
        public string DocDate { get; set; }

        public DocFiscLink GetClone() { return (DocFiscLink)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (DocFiscLink)this.MemberwiseClone(); }
    }

    /// <summary>
    /// Has the same fields as DocFiscLink but is keyed only by DocKey and DocFisc, and it carries
    /// no StorageClass attribute or clone support.
    /// </summary>
    public class DocFiscLink_Old01
    {
        [Key]
        [Column(Order = 0)]
        public string DocKey { get; set; }
        [Key]
        [Column(Order = 1)]
        public string DocFisc { get; set; }
        public string DocPart { get; set; }
        public string Filial { get; set; }
        public string DocType { get; set; }
        public string DocDate { get; set; }
        public string DocStat { get; set; }
    }

    [StorageClass(Type = enStorageType.Auditor_Fiscal)]
    public class DocFiscal : System.ICloneable
    {
        /// <summary>
        /// DocId alone is the key; all other fields, including DocDate, TErrors and TWarnin, are
        /// stored as strings.
        /// </summary>
        [Key]
        public string DocId { get; set; }
        public string DocType { get; set; }
        public string Layout { get; set; }
        public string Filial { get; set; }
        public string DocIdnt { get; set; }
        public string Target { get; set; }
        public string DocDate { get; set; }
        public string TErrors { get; set; }
        public string TWarnin { get; set; }
        public string DocStat { get; set; }

        public DocFiscal GetClone() { return (DocFiscal)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (DocFiscal)this.MemberwiseClone(); }
    }
}
