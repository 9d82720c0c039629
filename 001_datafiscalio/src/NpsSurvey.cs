using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>NpsSurvey, Cabeçalho Pesquisa de Satisfação</summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class NpsSurvey
    {
        /// <summary>NPSID, Identificador do Cabeçalho</summary>
        [Key]
        public string nsID { get; set; }
        /// <summary>NPID, Identificador da Pesquisa</summary>
        public string npID { get; set; }
        /// <summary>stitle, Titulo da Página</summary>
        public string nsTitle { get; set; }
        /// <summary>Question, Texto da Pergunta</summary>
        public string nsQuestion { get; set; }
        /// <summary>Mandatory, Se a Pesquisa é obrigatoria</summary>
        public string nsMandatory { get; set; }
        /// <summary>DtAnswer, Data que Foi Respondida</summary>
        public string nsDtAnswer { get; set; }
        /// <summary>SigID, Identificador do Cliente</summary>
        public string nsSigID { get; set; }
        /// <summary>InstallID, Identificador da Instalação</summary>
        public string nsInstallID { get; set; }
        /// <summary>StartDate, Data Incio da Vigencia</summary>
        public string nsStartDate { get; set; }
        /// <summary>EndDate, Data Final da Vigencia</summary>
        public string nsEndDate { get; set; }
        /// <summary>Note, Nota que Define se a pesquisa é positiva ou negativa</summary>
        public string nsNote { get; set; }
        /// <summary>NotAnswer, Se não foi respondida</summary>
        public string nsNotAnswer { get; set; }
        /// <summary>LtvDays, Dias da Vigencia da Pesquisa</summary>
        public string nsLtvDays { get; set; }
        /// <summary>Sync, Se Sincronizado</summary>
        public string nsSync { get; set; }
        /// <summary>Comment, Comentário</summary>
        public string nsComment { get; set; }
    } //NpsSurvey
}
