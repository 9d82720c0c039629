/*
 * Holds one serial per Filial, keyed by Filial then Serial. LastStat, LastConc and LastScan carry
 * the LogUser attribute, and the manufacturer, model, software and Selected fields are plain
 * strings.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [LogClass]
    [System.ComponentModel.Description("Empresa : CFe Sat")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class SatSerial : System.ICloneable
    {
        [Key]
        [Column(Order = 0)]
        public string Filial { get; set; }
        [Key]
        [Column(Order = 1)]
        public string Serial { get; set; }
        [LogUser]
        public string LastStat { get; set; }
        [LogUser]
        public string LastConc { get; set; }
        [LogUser]
        public string LastScan {get;set;}
        
        public string ManName { get; set; }
        public string ManBrand { get; set; }
        public string ManModel { get; set; }
        public string SoftVers { get; set; }
        public string Selected { get; set; }

        /// <summary>
        /// Shallow copy; every field is a string, so reassigning properties on the copy leaves the
        /// original untouched.
        /// </summary>
        public SatSerial GetClone() { return (SatSerial)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (SatSerial)this.MemberwiseClone(); }
    }

}
