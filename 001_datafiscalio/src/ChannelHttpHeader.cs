using System;
using System.Web;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>ChannelHttpHeader</summary>
    [LogClass]
    [Description("Integração : Cabeçalhos Http")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class ChannelHttpHeader
    {
        /// <summary>ChannelId, Id (Codigo) do Canal</summary>
        [Key]
        [Column(Order = 0)]
        public string ChannelId { get; set; }
        /// <summary>KeyCode, Nome da chave</summary>
        [Key]
        [Column(Order = 1)]
        public string KeyCode { get; set; }
        /// <summary>KeyValue, Valor da chave</summary>
        public string KeyValue { get; set; }

        #region Methods

        #endregion Methods
    } //ChannelHttpHeader
}
