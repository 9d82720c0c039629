using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>MktBannerEvent, Evento do Banner de Marketing</summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class MktBannerEvent
    {
        /// <summary>Id da Empresa</summary>
        [Key]
        [Column(Order = 0)]
        public string Profile { get; set; }
        /// <summary>mbeId</summary>
        [Key]
        [Column(Order = 1)]
        public string mbeId { get; set; }
        /// <summary>mbeBannerId, Id do Cabeçalho do Banner</summary>
        public string mbeBannerId { get; set; }
        /// <summary>mbeEventType, Ação (OPEN, CLOSE, ACTION)</summary>
        public string mbeEventType { get; set; }
        /// <summary>mbeDateTime, Data Hora do Evento</summary>
        public string mbeDateTime { get; set; }
        /// <summary>mbeSent, Se o Evento Foi Enviado</summary>
        public string mbeSent { get; set; }
        #region Methods
        #endregion Methods
    } //MktBannerEvent
}
