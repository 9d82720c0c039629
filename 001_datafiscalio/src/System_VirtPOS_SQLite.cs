/*
 * Holds two installation master records with no clone support. InstallDevice is keyed by InsId and
 * holds device, user and contact fields. InstallMeasure is keyed by Profile then InmId and carries
 * InsId and MeaId as plain strings, together with InmDate, InmReqt, InmCust and InmReal.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class InstallDevice
    {
        [Key]
        [Column(Order = 0)]
        public string InsId {get; set;}
        public string DevId { get; set; }
        public string DevDesc { get; set; }
        public string DevUserId { get; set; }
        public string CntEmail {get; set;}
        public string CntName {get; set;}
    }

    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class InstallMeasure
    {
        [Key]
        [Column(Order = 0)]
        public string Profile { get; set; }
        [Key]
        [Column(Order = 1)]
        public string InmId { get; set; }
        public string InsId { get; set; }
        public string MeaId { get; set; }
        public string InmDate { get; set; }
        public string InmReqt { get; set; }
        public string InmCust { get; set; }
        public string InmReal { get; set; }
    }
}
