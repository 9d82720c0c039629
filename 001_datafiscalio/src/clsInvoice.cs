using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>Invoice</summary>
    public class Invoice : ICloneable
    {
        /// <summary>Id do Perfil/Ambiente</summary>
        [Key]
        [Column(Order = 0)]
        public string Profile { get; set; }
        /// <summary>Id da Invoice</summary>
        [Key]
        [Column(Order = 1)]
        public string InvId { get; set; }
        /// <summary>Tipo da Invoice</summary>
        public string InvTyp { get; set; }
        /// <summary>Chave da invoice</summary>
        public string InvKey { get; set; }
        /// <summary>Descrição</summary>
        public string InvDesc { get; set; }
        /// <summary>Data da Fatura</summary>
        public string InvDate { get; set; }
        /// <summary>Valor da Fatura</summary>
        public string InvAmount { get; set; }
        /// <summary>Data Vencimento</summary>
        public string InvDueDate { get; set; }
        /// <summary>Status</summary>
        public string InvStatus { get; set; }
        /// <summary>URL do Boleto</summary>
        public string InvUrlSlip { get; set; }
        /// <summary>Data do Pagamento</summary>
        public string InvPayDate { get; set; }
        /// <summary>Hora do Pagamento</summary>
        public string InvPayTime { get; set; }
        /// <summary>URL do DFe (NF Serviço)</summary>
        public string InvDFeUrl { get; set; }
        /// <summary>Arquivo XML do DFe</summary>
        public string InvDFeXml { get; set; }
        /// <summary>Número do DFe (NF serviço)</summary>
        public string InvDFeNum { get; set; }
        /// <summary>Data do DFe (NFServiço)</summary>
        public string InvDFeDate { get; set; }
        /// <summary>Observações do DFe</summary>
        public string InvDFeNotes { get; set; }
        /// <summary>Pós Pago</summary>
        public string InvPostPaid { get; set; }

        #region Methods

        /// <summary>GetClone</summary>
        public Invoice GetClone()
        {
            // Shallow copy. All fields are strings, including amounts and dates, so the clone
            // changes independently.
            var varClone = (Invoice)MemberwiseClone();
            return varClone;
        } //funcGetClone

        object ICloneable.Clone()
        {
            var varClone = (Invoice)MemberwiseClone();
            return varClone;
        } //funcGetClone

        #endregion Methods
    } //Invoice

    /// <summary>InvoiceAlert (Alertas da Invoice)</summary>
    public class InvoiceAlert : ICloneable
    {
        /// <summary>Id da Empresa</summary>
        [Key]
        [Column(Order = 0)]
        public string Profile { get; set; }
        /// <summary>Id da Invoice</summary>
        [Key]
        [Column(Order = 1)]
        public string InvId { get; set; }
        /// <summary>Tipo de Alerta</summary>
        public string AlertType { get; set; }

        #region Methods

        /// <summary>GetClone</summary>
        public InvoiceAlert GetClone()
        {
            // Shallow copy of the alert key and its type.
            var varClone = (InvoiceAlert)MemberwiseClone();
            return varClone;
        } //funcGetClone

        object ICloneable.Clone()
        {
            var varClone = (InvoiceAlert)MemberwiseClone();
            return varClone;
        } //funcGetClone

        #endregion Methods
    }
}
