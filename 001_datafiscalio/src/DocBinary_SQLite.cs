/*
 * Declares a binary-storage entity whose only property, DocName, is its primary key.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Dados_Binarios)]
    public class DocBinary
    {
        [Key]
        [Column(Order = 0)]
        public string DocName { get; set; } 
    }
}
