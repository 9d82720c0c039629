using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>DueItemRem</summary>
    [StorageClass(Type = enStorageType.Dados_Siscomex)]
    public class DueItemRem
    {
        /// <summary>Filial</summary>
        [Key]
        [Column(Order = 0)]
        public string Filial { get; set; }
        /// <summary>Num, Número</summary>
        [Key]
        [Column(Order = 1)]
        public string Num { get; set; }
        /// <summary>Item, Ítem</summary>
        [Key]
        [Column(Order = 2)]
        public string Item { get; set; }
        /// <summary>RemNFe, Dono da Nota</summary>
        [Key]
        [Column(Order = 3)]
        public string RemNFe { get; set; }
        /// <summary>RemNFeItem, Ítem da Remessa</summary>
        [Key]
        [Column(Order = 4)]
        public string RemNFeItem { get; set; }
        /// <summary>RemNFeItemQuant</summary>
        public string RemNFeItemQuant { get; set; }
        /// <summary>RemNFeItemUnit</summary>
        public string RemNFeItemUnit { get; set; }
        /// <summary>RemNFeItemCfop</summary>
        public string RemNFeItemCfop { get; set; }
    }
}
