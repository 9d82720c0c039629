/*
 * Holds one scan record keyed by BtsId, with period bounds, a status code with its description,
 * date and time, and document, event, amount and percentage totals, all kept as strings.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Documentos_Fiscais)]
    public class BatchScan : System.ICloneable
    {	
        [Key]
        [Column(Order = 0)]
        public string BtsId { get; set; }
        public string BtsRootKey { get; set; }
        public string BtsComIdnt { get; set; }
        public string BtsComDesc { get; set; }
        public string BtsUfCode { get; set; }
        public string BtsBeginDate { get; set; }
        public string BtsEndDate { get; set; }
        public string BtsDocType { get; set; }
        public string BtsStCode { get; set; }
        public string BtsStDesc { get; set; }
        public string BtsStDate { get; set; }
        public string BtsStTime { get; set; }
        public string BtsTotDocsXml { get; set; }
        public string BtsTotDocsDFe { get; set; }
        public string BtsTotEvents { get; set; }
        public string BtsTotAmount { get; set; }
        public string BtsDownPerc { get; set; }

        /// <summary>
        /// Returns a shallow MemberwiseClone typed as object, so callers must cast it to BatchScan;
        /// this type has no typed GetClone.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
