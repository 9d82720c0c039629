/*
 * Holds one master-data record keyed by dmId, with its state, type, identifier, certificate, two
 * key fields and an XML field, all as strings.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class DFeMaster : System.ICloneable
    {
        [Key]
        [Column(Order = 0)]
        public string dmId {get;set;}
        public string dmState { get; set; }
        public string dmType {get;set;}
        public string dmIdent {get;set;}
        public string dmCert {get;set;}
        public string dmKeyScan { get; set; }
        public string dmKeyInut { get; set; }
        public string dmXmlJurd { get; set; }

        /// <summary>
        /// GetClone returns the typed shallow copy, and the explicit ICloneable.Clone returns the
        /// same kind of copy when the object is used through that interface.
        /// </summary>
        public DFeMaster GetClone() { return (DFeMaster)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (DFeMaster)this.MemberwiseClone(); }
    }
}
