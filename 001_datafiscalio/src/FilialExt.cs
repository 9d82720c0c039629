/*
 * Holds an extension record for a Filial, identified by Filial, ObjType and ObjKey together, with
 * ObjDesc, ExtIdent and ExtSyst as strings.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [LogClass]
    [System.ComponentModel.Description("Empresa : Avançado")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class FilialExt : System.ICloneable
    {
        [Key]
        public string Filial { get; set; }
        [Key]
        public string ObjType { get; set; }
        [Key]
        public string ObjKey { get; set; }
        public string ObjDesc { get; set; }
        public string ExtIdent { get; set; }
        public string ExtSyst { get; set; }

        /// <summary>
        /// Typed shallow copy; every field is a string, so edits on the copy do not reach the
        /// original.
        /// </summary>
        public FilialExt GetClone() { return (FilialExt)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (FilialExt)this.MemberwiseClone(); }
    }
}
