/*
 * Keeps three free-text fields for a fiscal document, one row per Chave, and copies itself field
 * by field through GetClone or ICloneable.Clone; every member is a string, so a copy can be edited
 * independently.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Documentos_Fiscais)]
    public class DocHeadText : ICloneable
    {
        [Key]
        [Column(Order = 0)]
        public string Chave { get; set; }
        public string infAdFisco { get; set; }
        public string infCpl { get; set; }
        public string XObsCont { get; set; }

        public DocHeadText GetClone()
        {
            DocHeadText row = (DocHeadText)this.MemberwiseClone();
            return row;
        }

        object ICloneable.Clone()
        {
            DocHeadText row = (DocHeadText)this.MemberwiseClone();
            return row;
        }
    }
}
