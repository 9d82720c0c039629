using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>DueHeader</summary>
    [StorageClass(Type = enStorageType.Dados_Siscomex)]
    public class DueHeader : ICloneable
    {
        /// <summary>Filial, Perfil</summary>
        [Key]
        [Column(Order = 0)]
        public string Filial { get; set; }
        /// <summary>Num, Número</summary>
        [Key]
        [Column(Order = 1)]
        public string Num { get; set; }
        /// <summary>Canal</summary>
        public string Canal { get; set; }
        /// <summary>Chave</summary>
        public string Chave { get; set; }
        /// <summary>RUC</summary>
        public string RucNum { get; set; }
        /// <summary>Forma (Manual, Averbação)</summary>
        public string Forma { get; set; }
        /// <summary>Valor</summary>
        public string Valor { get; set; }
        /// <summary>Bloqueio</summary>
        public string Bloqueio { get; set; }
        /// <summary>Status</summary>
        public string Status { get; set; }
        /// <summary>CdStat, Código do Status</summary>
        public string CdStat { get; set; }
        /// <summary>LpcoStat, Código do Status LPCO</summary>
        public string LpcoStat { get; set; }
        /// <summary>TipoDoc</summary>
        public string TipoDoc { get; set; }
        /// <summary>DataDue, Data Numero DUE</summary>
        public string DataDue { get; set; }
        /// <summary>DataAverb, Data Averbação</summary>
        public string DataAverb { get; set; }
        /// <summary>NatOper, Natureza da Operação</summary>
        public string NatOper { get; set; }
        /// <summary>ConEmbNum, Numero do Conhecimento</summary>
        public string ConEmbNum { get; set; }
        /// <summary>ConEmbTipo, Tipo do Conhecimento</summary>
        public string ConEmbTipo { get; set; }
        /// <summary>ConEmbData, Data de Embarque</summary>
        public string ConEmbData { get; set; }
        /// <summary>DossieNum, Número do Dossiê</summary>
        public string DossieNum { get; set; }
        /// <summary>HasDossie, Possui Dossie</summary>
        public string HasDossie { get; set; }
        /// <summary>GuidJsonBin, Guid do json de conteúdo da due</summary>
        public string GuidJsonBin { get; set; }
        /// <summary>DocNotes, Observações para o Documento</summary>
        public string DocNotes { get; set; }
        /// <summary>TipoDocTrans</summary>
        public string TipoDocTrans { get; set; }
        /// <summary>ViaTransCode</summary>
        public string ViaTransCode { get; set; }
        /// <summary>StatusAdm</summary>
        public string StatusAdm { get; set; }
        /// <summary>StatusCarga</summary>
        public string StatusCarga { get; set; }
        /// <summary>DtLastSync, Data da última sincronização</summary>
        public string DtLastSync { get; set; }
        /// <summary>DeclaraId, Documento do Declarante</summary>
        public string DeclaraId { get; set; }
        /// <summary>DeclaraName, Nome do Declarante</summary>
        public string DeclaraName { get; set; }
        /// <summary>ExportaId, Documento do Exportador</summary>
        public string ExportaId { get; set; }
        /// <summary>ExportaName, Nome do Exportador</summary>
        public string ExportaName { get; set; }
        /// <summary>ImportaName, Nome do Importador</summary>
        public string ImportaName { get; set; }
        /// <summary>TipoFrete, Tipo do Frete</summary>
        public string TipoFrete { get; set; }
        /// <summary>PaisDest, País de Destino</summary>
        public string PaisDest { get; set; }
        /// <summary>PaisDestName, Nome do País de Destino</summary>
        public string PaisDestName { get; set; }
        /// <summary>LocDespCode, Código Local de Despacho</summary>
        public string LocDespCode { get; set; }
        /// <summary>LocDespDesc, Descrição Local de Despacho</summary>
        public string LocDespDesc { get; set; }
        /// <summary>LocEmbarCode, Código Local de Embarque</summary>
        public string LocEmbarCode { get; set; }
        /// <summary>LocEmbarDesc, Descrição Local de Embarque</summary>
        public string LocEmbarDesc { get; set; }
        /// <summary>RecAduanDespCode, Código do Recinto Aduaneiro de Despacho</summary>
        public string RecAduanDespCode { get; set; }
        /// <summary>RecAduanDespDesc, Descrição do Recinto Aduaneiro de Despacho</summary>
        public string RecAduanDespDesc { get; set; }
        /// <summary>RecAduanDespZona, Zona do Recinto Aduaneiro de Despacho</summary>
        public string RecAduanDespZona { get; set; }
        /// <summary>RecAduanDespDepId, Ide Depositário do Recinto Aduaneiro de Despacho</summary>
        public string RecAduanDespDepId { get; set; }
        /// <summary>RecAduanDespDepName, Nome do Depositário do Recinto Aduaneiro de Despacho</summary>
        public string RecAduanDespDepName { get; set; }
        /// <summary>RecAduanEmbarCode, Código do Recinto Aduaneiro de Embarque</summary>
        public string RecAduanEmbarCode { get; set; }
        /// <summary>RecAduanEmbarDesc, Descrição do Recinto Aduaneiro de Embarque</summary>
        public string RecAduanEmbarDesc { get; set; }
        /// <summary>RecAduanEmbarZona, Zona do Recinto Aduaneiro de Embarque</summary>
        public string RecAduanEmbarZona { get; set; }
        /// <summary>RecAduanEmbarDepId, Id do Depositário do Recinto Aduaneiro de Embarque</summary>
        public string RecAduanEmbarDepId { get; set; }
        /// <summary>RecAduanEmbarDepName, Nome do Depositário do Recinto Aduaneiro de Embarque</summary>
        public string RecAduanEmbarDepName { get; set; }

        #region Methods

        /// <summary>GetClone</summary>
        public DueHeader GetClone()
        {
            // Shallow copy. Every field is a string, so reassigning one on the clone leaves the
            // original as it was.
            var varClone = (DueHeader)MemberwiseClone();
            return varClone;
        } //funcGetClone

        object ICloneable.Clone()
        {
            var varClone = (DueHeader)MemberwiseClone();
            return varClone;
        } //funcGetClone

        #endregion Methods
    }

}
