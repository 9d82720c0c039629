using System;
using System.Web;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>BatchItem, Ítem do Lote</summary>
    [StorageClass(Type = enStorageType.Documentos_Fiscais)]
    public class BatchItem : AbsBatchDFe, ICloneable
    {
        /// <summary>BtiBatch, Número do Lote</summary>
        [Key]
        [Column(Order = 0)]
        public string BtiBatch { get; set; }
        /// <summary>BtiDocKey, Chave do Documento</summary>
        [Key]
        [Column(Order = 1)]
        public string BtiDocKey { get; set; }
        /// <summary>BtiHasVal, Possui Valor no Lote (legado)</summary>
        public string BtiHasVal { get; set; }
        /// <summary>BtiTaskId, Id da Task</summary>
        public string BtiTaskId { get; set; }
        /// <summary>BtiStatus, Status do Processamento</summary>
        public string BtiStatus { get; set; }
        /// <summary>BtiMessage, Mensagem de Retorno do Lote</summary>
        public string BtiMessage { get; set; }
        /// <summary>BtiReScan, Efetuar rescan do lote novamente</summary>
        public string BtiReScan { get; set; }

        #region Methods

        /// <summary>GetClone</summary>
        public BatchItem GetClone()
        {
            // Shallow copy. Every member is a string, so changing a property on the clone leaves
            // the original as it was.
            var varClone = (BatchItem)MemberwiseClone();
            return varClone;
        } //funcGetClone

        object ICloneable.Clone()
        {
            var varClone = (BatchItem)MemberwiseClone();
            return varClone;
        } //funcGetClone

        public bool IsFinished()
        {
            // These wrappers apply the base status rules to BtiStatus.
            return IsFinished(this.BtiStatus);
        } //IsFinished

        /// <summary>HasError</summary>
        public bool HasError()
        {
            return HasError(this.BtiStatus);
        } //HasError

        public bool IsOpen()
        {
            return IsOpen(this.BtiStatus);
        } //isOpen

        /// <summary>IsPlan</summary>
        public bool IsPlan()
        {
            return IsPlan(this.BtiStatus);
        } //IsPlan

        /// <summary>IsRunning</summary>
        public bool IsRunning()
        {
            return IsRunning(this.BtiStatus);
        } //IsRunning

        /// <summary>funcGetStatDesc</summary>
        public string funcGetStatDesc()
        {
            // BtiMessage, when not empty, replaces the text derived from the status.
            return funcGetStatDesc(this.BtiStatus, this.BtiMessage);
        } //funcGetStatDesc

        #endregion Methods
    }
}
