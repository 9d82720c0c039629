/*
 * Holds a plugin master record keyed by plGuid, and an ObjectSync row of temporary data keyed by
 * DsGuid whose object, action, key, statement, filial, XML flag and date-time fields are all
 * strings.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [LogClass]
    [System.ComponentModel.Description("Configuração : Extensões")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class Plugin : System.ICloneable
    {
        [Key]
        [Column(Order = 0)]
        public string plGuid {get; set;}
        public string plName { get; set; }
        public string plVersion { get; set; }
        public string plDescript { get; set; }
        public string plAuthor { get; set; }

        /// <summary>
        /// Typed shallow copy; the explicit ICloneable.Clone gives the same copy through the
        /// interface.
        /// </summary>
        public Plugin GetClone() { return (Plugin)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (Plugin)this.MemberwiseClone(); }
    }

    [StorageClass(Type = enStorageType.Dados_Temporarios)]
    public class ObjectSync
    {
        /// <summary>
        /// DsGuid alone is the key, so each row needs its own DsGuid even when it repeats the same
        /// DsObject and DsObjKey.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string DsGuid { get; set; }
        public string DsObject { get; set; }
        public string DsAction { get; set; }
        public string DsObjKey { get; set; }
        public string DsUptSql { get; set; }
        public string DsFilial { get; set; }
        public string DsIsXml {get; set; }
        public string DsDtTime { get; set; } 

    }
}
