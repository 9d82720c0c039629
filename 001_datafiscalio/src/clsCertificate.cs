using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>CertAlert (Alertas de Certificado)</summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class CertAlert : ICloneable
    {
        /// <summary>Id da Empresa</summary>
        [Key]
        [Column(Order = 0)]
        public string Profile { get; set; }
        /// <summary>Número Serial do Certificado Digital</summary>
        [Key]
        [Column(Order = 1)]
        public string CrtSerial { get; set; }
        /// <summary>Tipo de Alerta</summary>
        public string AlertType { get; set; }

        #region Methods

        /// <summary>GetClone</summary>
        public CertAlert GetClone()
        {
            // Shallow copy. The string members are immutable, so the copy is independent in
            // practice.
            var varClone = (CertAlert)MemberwiseClone();
            return varClone;
        } //funcGetClone

        object ICloneable.Clone()
        {
            var varClone = (CertAlert)MemberwiseClone();
            return varClone;
        } //funcGetClone

        #endregion Methods
    } //CertAlert

    /// <summary>Certificate (Certificado Digital)</summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class Certificate : ICloneable
    {
        /// <summary>CrtSerial, Número Serial do Certificado Digital</summary>
        [Key]
        public string CrtSerial { get; set; }
        /// <summary>CrtType, Tipo do Certificado (A1, A3)</summary>
        public string CrtType { get; set; }
        /// <summary>CrtIdent, Número do CNPJ ou CPF ao qual o certificado pertence</summary>
        public string CrtIdent { get; set; }
        /// <summary>CrtTitular, Titular do Certificado</summary>
        public string CrtTitular { get; set; }
        /// <summary>Emissor do Certificado Digital</summary>
        public string CrtIssuer { get; set; }
        /// <summary>Email do Certificado Digital</summary>
        public string CrtEmail { get; set; }
        /// <summary>Data de Início</summary>
        public string CrtDtBegin { get; set; }
        /// <summary>Data de Término</summary>
        public string CrtDtEndOf { get; set; }
        /// <summary>Conteúdo Base64</summary>
        public string CrtContent { get; set; }
        /// <summary>Chave do certificado (Certificado Quente)</summary>
        public string CrtMastKey { get; set; }
        /// <summary>Sincronizado com Bucket</summary>
        public string Synced { get; set; }

        #region Methods

        /// <summary>GetClone</summary>
        public Certificate GetClone()
        {
            // Shallow copy. CrtContent and CrtMastKey are strings, so reassigning them on the
            // clone leaves the original untouched.
            var varClone = (Certificate)MemberwiseClone();
            return varClone;
        } //funcGetClone

        object ICloneable.Clone()
        {
            var varClone = (Certificate)MemberwiseClone();
            return varClone;
        } //funcGetClone

        #endregion Methods
    } //Certificate
}
