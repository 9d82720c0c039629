/*
 * Records which branch codes are available under each profile, keyed by the profile and branch
 * pair. It provides shallow copies through MemberwiseClone.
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
    /// <summary>FilialOpen</summary>
    [Description("Empresa : Disponíveis")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class FilialOpen : ICloneable
    {
        /// <summary>Profile, Codigo do Ambiente/Perfil</summary>
        [Key]
        [Column(Order = 0)]
        public string Profile { get; set; }
        /// <summary>Codigo da Filial</summary>
        [Key]
        [Column(Order = 1)]
        public string Filial { get; set; }

        #region Methods

        /// <summary>GetClone</summary>
        public FilialOpen GetClone()
        {
            // The fields are immutable strings, so this shallow copy behaves as an independent
            // record when properties are reassigned.
            var varClone = (FilialOpen)MemberwiseClone();
            return varClone;
        } //funcGetClone

        /// <summary>
        /// As an explicit ICloneable implementation, this is visible only through that interface.
        /// </summary>
        object ICloneable.Clone()
        {
            var varClone = (FilialOpen)MemberwiseClone();
            return varClone;
        } //funcGetClone

        #endregion Methods
    }

}
