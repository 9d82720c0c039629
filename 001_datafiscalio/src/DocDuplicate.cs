/*
 * Holds one row per duplicate of a document, keyed by Chave first and nDup second, with vDup and
 * dVenc kept as strings.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Documentos_Fiscais)]
    public class DocDuplicate : System.ICloneable
    {
        [Key]
        [Column(Order = 0)]
        public string Chave { get; set; }
        [Key]
        [Column(Order = 1)]
        public string nDup { get; set; }
        public string vDup { get; set; }
        public string dVenc { get; set; }

        public object Clone() { return (DocDuplicate)this.MemberwiseClone(); }
        /// <summary>
        /// Calls the public Clone and casts the result, so both methods return the same shallow
        /// copy.
        /// </summary>
        public DocDuplicate GetClone() { return (DocDuplicate)Clone(); }
    }

}
