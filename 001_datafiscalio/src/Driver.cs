/*
 * Holds a driver master record keyed by CPF, with Nome, DtCnhExpire, Anexo, IsAuthorized and
 * UserEmail as strings; its Description attribute gives the label Motoristas, and it has no clone
 * support.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [LogClass]
    [System.ComponentModel.Description("Motoristas")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class Driver
    {
        [Key]
        [Column(Order = 0)]
        public string CPF { get; set; }
        public string Nome { get; set; }
        public string DtCnhExpire { get; set; } 
        public string Anexo { get; set; }
        public string IsAuthorized { get; set; }
        public string UserEmail { get; set; }
    }

}
