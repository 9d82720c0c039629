/*
 * Links a channel to a filial; the composite key of ChannelId then FilialId lets one channel serve
 * many filiais, each pair stored once.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [LogClass()]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    [Description("Integração : Empresa")]
    public class ChannelFilial
    {
        [Key]
        [Column(Order = 0)]
        public string ChannelId { get; set; }
        [Key]
        [Column(Order = 1)]
        public string FilialId { get; set; }

    }
}
