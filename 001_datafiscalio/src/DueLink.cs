using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>DueLink</summary>
    [StorageClass(Type = enStorageType.Dados_Siscomex)]
    public class DueLink
    {
        /// <summary>Num, Número</summary>
        [Key]
        [Column(Order = 0)]
        public string Num { get; set; }
        /// <summary>DocType, Tipo do Documento</summary>
        [Key]
        [Column(Order = 1)]
        public string DocType { get; set; }
        /// <summary>DocKey, Chave do Documento</summary>
        [Key]
        [Column(Order = 2)]
        public string DocKey { get; set; }
        /// <summary>DocLink, Chave vinculada</summary>
        public string DocLink { get; set; }

    } //DueLink
}
