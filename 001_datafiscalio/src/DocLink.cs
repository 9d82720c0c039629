/*
 * Pairs a document key with a referenced key; the two-column key allows many references per
 * document but each pair only once.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Documentos_Fiscais)]
    public class DocLink
    {
        [Key]
        [Column(Order = 0)]
        public string DocKey { get; set; }
        [Key]
        [Column(Order = 1)]
        public string RefKey { get; set; }
    }
}
