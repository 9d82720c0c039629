/*
 * Records statuses of a document per filial; Filial, Chave and Status form the key, so a document
 * may hold several statuses, each once, with Reason as plain text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Documentos_Fiscais)]
    public class DocStatus
    {
        [Key]
        [Column(Order = 0)]
        public string Filial { get; set; }
        [Key]
        [Column(Order = 1)]
        public string Chave { get; set; }
        [Key]
        [Column(Order = 2)]
        public string Status { get; set; }
        public string Reason { get; set; }
    }
}
