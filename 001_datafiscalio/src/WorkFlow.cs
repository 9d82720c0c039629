/*
 * Holds a workflow definition keyed by ID, whose WorkType code funcGetTypeDesc turns into a
 * Portuguese label.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class WorkFlow : System.ICloneable
    {
        [Key]
        public string ID { get; set; }
        public string Description { get; set; }
        public string WorkType { get; set; }
        public string GuidContent {get;set;}

        /// <summary>
        /// Compares WorkType against five fixed codes in turn through clsFunction.IsEqual, passing
        /// true as the third argument each time, and returns the label of the first match. For
        /// example, "CHANNEL-OUT" gives "Integração - Saída". Any code outside the five gives
        /// string.Empty, so callers get no label rather than an error.
        /// </summary>
        public string funcGetTypeDesc()
        {
            if (clsFunction.IsEqual(this.WorkType, "SETTING-TAG", true))
            {
                return "Atribuir Etiqueta";
            }
            if (clsFunction.IsEqual(this.WorkType, "CHANNEL-OUT", true))
            {
                return "Integração - Saída";
            }
            if (clsFunction.IsEqual(this.WorkType, "CHANNEL-INT", true))
            {
                return "Integração - Entrada";
            }
            if (clsFunction.IsEqual(this.WorkType, "XML-DOW-INT", true))
            {
                return "Baixar XML da SEFAZ";
            }
            if (clsFunction.IsEqual(this.WorkType, "USER-FILTER", true))
            {
                return "Filtro avançado de dados";
            }
            return string.Empty;
        }

        public WorkFlow GetClone() { return (WorkFlow)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (WorkFlow)this.MemberwiseClone(); }
    }

}
