/*
 * Holds one OAuth scope value per channel and scope guid, which form the composite key. It offers
 * typed and ICloneable shallow copies made by MemberwiseClone.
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
    /// <summary>ChannelScope</summary>
    [LogClass]
    [Description("Integração : Escopos OAuth 2.0")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class ChannelScope : ICloneable
    {
        /// <summary>ChannelId, Id (Codigo) do Canal</summary>
        [Key]
        [Column(Order = 0)]
        public string ChannelId { get; set; }
        /// <summary>ScGuid, Guid do Escopo</summary>
        [Key]
        [Column(Order = 1)]
        public string ScGuid { get; set; }
        /// <summary>ScValue, Valor do escopo (Base64)</summary>
        public string ScValue { get; set; }

        #region Methods

        /// <summary>GetClone</summary>
        public ChannelScope GetClone()
        {
            // This is a shallow copy, but the string fields are immutable, so assigning to the
            // clone does not touch the original.
            var varClone = (ChannelScope)MemberwiseClone();
            return varClone;
        } //funcGetClone

        /// <summary>
        /// Explicit interface member: callers reach it only via ICloneable, and the result must be
        /// cast back.
        /// </summary>
        object ICloneable.Clone()
        {
            var varClone = (ChannelScope)MemberwiseClone();
            return varClone;
        } //funcGetClone

        #endregion Methods
    } //ChannelScope
}
