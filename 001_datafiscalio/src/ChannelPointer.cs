/*
 * Stores one pointer string per channel and DFe type, where the two fields form the composite key.
 * It also gives typed and ICloneable shallow copies through MemberwiseClone.
 */
using System;
using System.Web;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>ChannelPointer, Cadastro de Ponteiro</summary>
    [Description("Integração : Pointeiros")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class ChannelPointer : ICloneable
    {
        /// <summary>ChannelId, Id (Codigo) do Canal</summary>
        [Key]
        [Column(Order = 0)]
        public string ChannelId { get; set; }
        /// <summary>DFeType, Tipo</summary>
        [Key]
        [Column(Order = 1)]
        public string DFeType { get; set; }
        /// <summary>DFePointer, Ponteiro</summary>
        public string DFePointer { get; set; }

        #region Methods

        /// <summary>GetClone</summary>
        public ChannelPointer GetClone()
        {
            // The copy is shallow, but every field is an immutable string, so reassigning a
            // property on the clone leaves the source unchanged.
            var varClone = (ChannelPointer)MemberwiseClone();
            return varClone;
        } //funcGetClone

        /// <summary>
        /// Because this is an explicit interface implementation, it is only reachable through an
        /// ICloneable reference, and it returns object.
        /// </summary>
        object ICloneable.Clone()
        {
            var varClone = (ChannelPointer)MemberwiseClone();
            return varClone;
        } //funcGetClone

        #endregion Methods
    }
}
