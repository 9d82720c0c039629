/*
 * Defines setup master data. MeaDownItem and MeasurePrice rows are each keyed by Profile plus
 * their own ID and both carry MdhId. ExtSystFilial pairs link an ExtSyst ID to a filial, and
 * ExtSyst holds the settings for one external-system connection. ExtSyst adds the only logic in
 * this file: a Name that falls back to Description when unset, and a helper that builds the
 * standard description text.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class MeaDownItem : System.ICloneable
    {
        /// <summary>
        /// Profile comes first in the key, so MdiId only has to be unique within a profile.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string Profile {get; set;}
        [Key]
        [Column(Order = 1)]
        public string MdiId { get; set; }
        public string MdhId { get; set; }
        public string MdiDcType { get; set; }
        public string MdiSource { get; set; }
        public string MdiHasVal { get; set; }
        public string MdiCertA1 { get; set; }
        public string MdiCertA3 { get; set; }
        public string MdiOnScan { get; set; }


        public MeaDownItem GetClone() { return (MeaDownItem)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (MeaDownItem)this.MemberwiseClone(); }
    }

    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class MeasurePrice : System.ICloneable
    {
        /// <summary>
        /// Uses the same Profile-first key as MeaDownItem; MepMaxPlan and MepPriceByUnit are held
        /// as strings.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string Profile {get; set;}
        [Key]
        [Column(Order = 1)]
        public string MepId {get; set;}
        public string MeaId { get; set; }
        public string MdhId { get; set; }
        public string MepMaxPlan {get; set;}
        public string MepPriceByUnit {get; set;}

        public MeasurePrice GetClone() { return (MeasurePrice)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (MeasurePrice)this.MemberwiseClone(); }
    }

    [LogClass]
    [System.ComponentModel.Description("Connect : Empresa")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class ExtSystFilial
    {
        /// <summary>
        /// Both columns form the key, so one ExtSyst can be linked to many filials while each pair
        /// is stored once.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string ExtSystId { get; set; }
        [Key]
        [Column(Order = 1)]
        public string FilialId { get; set; }
    }

    [LogClass]
    [System.ComponentModel.Description("Connect")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class ExtSyst : System.ICloneable
    {
        /// <summary>
        /// Prefix that funcGetDescription joins to a name with a single space.
        /// </summary>
        public const string BASE_DESCRIPTION = "Conexão com";

        /// <summary>
        /// For example, "ERP" gives "Conexão com ERP", and a null name gives "Conexão com " because
        /// string concatenation treats null as empty.
        /// </summary>
        public static string funcGetDescription(string pExtName)
        {
            return BASE_DESCRIPTION + " " + pExtName;
        }

        string _name;
        [Key]
        public string ID {get; set;}
        public string Description { get; set; }
        /// <summary>
        /// A read returns the stored _name, or Description when _name is null or empty. For
        /// example, with Name set to "" and Description "Conexão com ERP", Name reads back "Conexão
        /// com ERP". The setter stores the value unchanged, so assigning null or "" brings back the
        /// fallback.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._name))
                {
                    return this.Description;
                }
                else
                {
                    return this._name;
                }
            }
            set
            {
                this._name = value;
            }
        }
        public string SysType {get;set;}
        public string ZalnolixType {get;set;}
        public string Frequency { get; set; }
        public string ZalnolixConSTr {get;set;}
        public string DFeFilial { get; set; }
        public string DFeDocIn {get;set;}
        public string DFeDocOut {get;set;}
        public string DFeRecycle { get; set; }
        public string DFeExport {get;set;}
        public string FilialUnica {get;set;}
        public string DFeRunConfirmAfterHours { get; set; }
        public string DFeOperationConfirm { get; set; }
        public string NFeFieldName { get; set; }
        public string CTeFieldName { get; set; }
        public string CaseSensitiveCollation { get; set; }
        public string TableSufixName { get; set; }
        public string ForAllCompanies { get; set; }
        public string RunOnServer { get; set; }
        public string Machine { get; set; }
        public string Trace_Active { get; set; }
        public string NoAddExtId { get; set; } 
        public string StatusQuery { get; set; }

        /// <summary>
        /// Shallow copy; the clone has its own _name field, so renaming the clone leaves the Name
        /// of the original unchanged.
        /// </summary>
        public ExtSyst GetClone() { return (ExtSyst)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (ExtSyst)this.MemberwiseClone(); }
    }

}
