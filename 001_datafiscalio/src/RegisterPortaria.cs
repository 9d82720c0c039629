/*
 * Holds Planta, Processo, Etapa, Motorista, Caminhao and a list of chaves, with no property marked
 * Key.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class RegisterPortaria : System.ICloneable
    {
        public string Planta { get; set; }
        public string Processo { get; set; }
        public string Etapa { get; set; }
        public List<string> chaves { get; set; }
        public string Motorista { get; set; }
        public string Caminhao { get; set; }

        /// <summary>
        /// MemberwiseClone copies the chaves reference, so the clone and the original share one
        /// list, and adding to it through either object shows in both.
        /// </summary>
        public RegisterPortaria GetClone() { return (RegisterPortaria)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (RegisterPortaria)this.MemberwiseClone(); }
    }

}
