using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>LpcoHeader (Cabeçalho LPCO)</summary>
    [StorageClass(Type = enStorageType.Dados_Siscomex)]
    public class LpcoHeader
    {
        /// <summary>LpcoNum, Número LPCO</summary>
        [Key]
        [Column(Order = 0)]
        public string LpcoNum { get; set; }
        /// <summary>ModelCode, Código do Modelo LPCO</summary>
        public string ModelCode { get; set; }
        /// <summary>ModelDesc, Descrição do Modelo LPCO</summary>
        public string ModelDesc { get; set; }
        /// <summary>DtIniModel, Início de vigência do Modelo</summary>
        public string DtIniModel { get; set; }
        /// <summary>Orgao</summary>
        public string Orgao { get; set; }
        /// <summary>StCode, Status da LPCO</summary>
        public string StCode { get; set; }
        /// <summary>StDesc</summary>
        public string StDesc { get; set; }
        /// <summary>DtStAtual, Data Status Atual</summary>
        public string DtStAtual { get; set; }
        /// <summary>DtIniVig, Data Inicio de Viegência da LPCO</summary>
        public string DtIniVig { get; set; }
        /// <summary>DtFimVig</summary>
        public string DtFimVig { get; set; }
        /// <summary>ImpExpt, Tipo Importação ou Exportação</summary>
        public string ImpExpt { get; set; }
        /// <summary>Chave</summary>
        public string Chave { get; set; }
        /// <summary>PendProrg, Pendente de Prorrogação</summary>
        public string PendProrg { get; set; }
        /// <summary>PendRetif, Pendente de Retificação</summary>
        public string PendRetif { get; set; }
        /// <summary>DtRegistro, Data do Registro</summary>
        public string DtRegistro { get; set; }
        /// <summary>MultiOper, multioperação</summary>
        public string MultiOper { get; set; }
        /// <summary>BaseLegal, Indica se o modelo requer base legal</summary>
        public string BaseLegal { get; set; }

        #region Methods
        #endregion Methods
    }
}
