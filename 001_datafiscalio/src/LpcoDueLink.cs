using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>LpcoDueLink (Vinculo de LPCO e Dus)</summary>
    [StorageClass(Type = enStorageType.Dados_Siscomex)]
    public class LpcoDueLink
    {
        /// <summary>LpcoNum, Numero da Lpco</summary>
        [Key]
        [Column(Order = 0)]
        public string LpcoNum { get; set; }
        /// <summary>DueNum, Numero da Due</summary>
        [Key]
        [Column(Order = 1)]
        public string DueNum { get; set; }
        /// <summary>DueItem, Ítem da Due</summary>
        [Key]
        [Column(Order = 2)]
        public string DueItem { get; set; }
        /// <summary>DtVinculo</summary>
        public string DtVinculo { get; set; }
        /// <summary>DtAprCarDesp, Data Aprovação da Carga Destino</summary>
        public string DtAprCarDesp { get; set; }
        /// <summary>DtDesembaraco, Data Desembaraco</summary>
        public string DtDesembaraco { get; set; }
        /// <summary>DtAverbacao, Data Averbação</summary>
        public string DtAverbacao { get; set; }
        /// <summary>DtCarCompExpt, Data Carregamento Completo da Exportação</summary>
        public string DtCarCompExpt { get; set; }

    } //LpcoDueLink
}
