/*
 * Holds one batch record as a keyed entity whose fields are all strings, including its date, time,
 * status, progress and counts. The state checks and the status description do not read BthStatus
 * themselves. Each passes BthStatus to the same-named overload inherited from AbsBatchDFe, or
 * BthId in the case of IsNew, so the meaning of each status value is decided in that base class.
 * GetClone and the ICloneable Clone both return a shallow MemberwiseClone copy.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [StorageClass(Type = enStorageType.Documentos_Fiscais)]
    public class BatchHead : AbsBatchDFe, System.ICloneable
    {	
        /// <summary>
        /// BthId alone is the primary key, and IsNew judges newness from this value through the
        /// base-class overload.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string BthId {get;set;}
        public string BthAction { get; set; }
        public string BthFilial {get;set;}
        public string BthDescrt { get; set; }
        public string BthDate {get;set;}
        public string BthTime {get;set;}
        public string BthStatus {get;set;}
        public string BthPerc {get;set;}
        public string BthItems {get;set;}
        public string BthPendt {get;set;}
        public string BthTotEr {get;set;}
        public string BthGuid {get;set;}
        public string BtdQueSrv {get;set;}
        public string BtdQueUsr { get; set; }
        public string ApiServer { get; set; }
        public string BthTasker { get; set; }
        public string BthLstNsu {get;set;}
        public string BthContact { get; set; }
        public string BthInstall { get; set; }
        public string BthSystem {get;set;}
    
        /// <summary>
        /// MemberwiseClone copies field by field, and every field is a string, so reassigning a
        /// property on the copy leaves the original unchanged.
        /// </summary>
        public BatchHead GetClone() { return (BatchHead)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (BatchHead)this.MemberwiseClone(); }

        /// <summary>
        /// Returns true only when clsFunction.IsEqual matches BthAction against the literal action
        /// code; every other action gives false.
        /// </summary>
        public bool IsOnlyEvt()
        {
            if(clsFunction.IsEqual(this.BthAction, "CONSULTA-STATUS-COMPLETA"))
            {
                return true;
            }
            return false;
        }

        public bool IsNew()
        {
            return this.IsNew(this.BthId);
        }

        public bool IsFinished()
        {
            return this.IsFinished(this.BthStatus);
        }

        public bool HasError()
        {
            return this.HasError(this.BthStatus);
        }

        public bool IsOpen()
        {
            return this.IsOpen(this.BthStatus);
        }

        public bool IsPlanned()
        {
            return this.IsPlanned(this.BthStatus);
        }

        public bool IsRunning()
        {
            return this.IsRunning(this.BthStatus);
        }

        /// <summary>
        /// Passes string.Empty as the second argument, next to the current status, to the
        /// base-class overload.
        /// </summary>
        public string funcGetStatDesc()
        {
            return this.funcGetStatDesc(this.BthStatus,string.Empty);
        }

    }
}
