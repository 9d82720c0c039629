/*
 * Holds one item row whose primary key combines Filial, Num and Item in that column order, so an
 * Item number only needs to be unique within its Filial and Num; the ExpNFe fields are plain
 * strings and the type has no clone support.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Dados_Siscomex)]
    public class DueItem
    {
        [Key]
        [Column(Order = 0)]
        public string Filial { get; set; }
        [Key]
        [Column(Order = 1)]
        public string Num { get; set; }
        [Key]
        [Column(Order = 2)]
        public string Item { get; set; }
        public string ExpNFe { get; set; }
        public string ExpNFeItem { get; set; }
        public string ExpNFeItemQuant { get; set; }
        public string ExpNFeItemUnit { get; set; }
        public string ExpNFeItemCfop { get; set; } 
    }

}
