using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    /// <summary>MktBanner, Banner de Marketing Para Quadro de Avisos</summary>
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class MktBanner
    {
        /// <summary>Id da Empresa</summary>
        [Key]
        [Column(Order = 0)]
        public string Profile { get; set; }
        /// <summary>mbBannerId</summary>
        [Key]
        [Column(Order = 1)]
        public string mbBannerId { get; set; }
        /// <summary>mbLocal, Local onde o Broadcast será apresentado</summary>
        public string mbLocal { get; set; }
        /// <summary>mbTitle, Titulo no Topo do Banner</summary>
        public string mbTitle { get; set; }
        /// <summary>mbImageDocName, Imagem do Banner</summary>
        public string mbImageDocName { get; set; }
        /// <summary>mbRedirectLink, Url de redirecionamento</summary>
        public string mbRedirectLink { get; set; }
        /// <summary>mbMessage, Texto/Mensagem do Primeiro Pop-Up do Banner</summary>
        public string mbMessage { get; set; }
        /// <summary>mbButtonText, Texto do Botão</summary>
        public string mbButtonText { get; set; }
        /// <summary>mbButtonIcon, Icone do Botão</summary>
        public string mbButtonIcon { get; set; }
        /// <summary>mbButtonColor</summary>
        public string mbButtonColor { get; set; }
        /// <summary>mbBannerColor, Cor do Banner</summary>
        public string mbBannerColor { get; set; }
        /// <summary>mbActionType, Tipo de ação ao clicar (Navegar, abrir Pop-Up, Funcionalidade)</summary>
        public string mbActionType { get; set; }
        /// <summary>mbFeatureAction, Ação Funcionalidade (Fornecido pelo CRM)</summary>
        public string mbFeatureAction { get; set; }
        /// <summary>mbPopupBannerId, Id do proximo pop-up (botão ação pop-up)</summary>
        public string mbPopupBannerId { get; set; }
        /// <summary>mbFeatExclude, Não exibir para extensões da lista</summary>
        public string mbFeatExclude { get; set; }
        /// <summary>mbFeatExcludeAll, Não exibir para extensões de todos os perfis que usem o window service</summary>
        public string mbFeatExcludeAll { get; set; }
        /// <summary>mbPlanExt, Plano de Extensões que devem visualizar ex : 01, ou ALL para todos</summary>
        public string mbPlanExt { get; set; }
        /// <summary>Ponteiro de Busca</summary>
        public string mbPointer { get; set; }
        /// <summary>mbStartDate, Início (Dtae-Hora) da Vigência do Banner</summary>
        public string mbStartDate { get; set; }
        /// <summary>mbEndDate, Fim (Data-Hora) da Vigência do Banner</summary>
        public string mbEndDate { get; set; }
        /// <summary>mbFirstAppear, Após n dias de uso da solução</summary>
        public string mbFirstAppear { get; set; }
        /// <summary>mbNextAppear, Aparecer a cada n dias após a aparição principal</summary>
        public string mbNextAppear { get; set; }
        /// <summary>mbHideAppear, Não apresentar mais após n dias da aceitação</summary>
        public string mbHideAppear { get; set; }
        /// <summary>mbMaxDisplays, Máximo de vezes que pode aparecer</summary>
        public string mbMaxDisplays { get; set; }
        /// <summary>mbAfterLeadDeal, Apresenta apenas se o Fecha Negocio for positivo</summary>
        public string mbAfterLeadDeal { get; set; }
        /// <summary>mbAfterLastBanner, Apresenta o pop-up apenas depois que o ultimo pop-up anterior for encerrado (sem ação)</summary>
        public string mbAfterLastBanner { get; set; }
        /// <summary>mbStatOpen, total de aberturas</summary>
        public string mbStatOpen { get; set; }
        /// <summary>mbStatAction, Total de Ações</summary>
        public string mbStatAction { get; set; }
        /// <summary>mbStatClose, Total de Fechamentos</summary>
        public string mbStatClose { get; set; }
        /// <summary>mbStatLeadDeal, Fecha Negocio</summary>
        public string mbStatLeadDeal { get; set; }
        /// <summary>mbStatSentOpen, Enviado de Aberturas</summary>
        public string mbStatSentOpen { get; set; }
        /// <summary>mbStatSentAction, Enviado de Ações</summary>
        public string mbStatSentAction { get; set; }
        /// <summary>mbStatSentClose, Enviado de Fechamento</summary>
        public string mbStatSentClose { get; set; }
        /// <summary>mbStatSentLeadDeal, Enviado Fecha Negocio</summary>
        public string mbStatSentLeadDeal { get; set; }
        /// <summary>mbLastShow, Ultima Vez que o Banner foi exibido</summary>
        public string mbLastShow { get; set; }
        /// <summary>mbNextShow, Próxima exibição</summary>
        public string mbNextShow { get; set; }
        /// <summary>mbSqlFilterData, Filtro com dados adicionais</summary>
        public string mbSqlFilterData { get; set; }
        /// <summary>mbSqlFilterDataGtZero, Filtro com Dados com > 0</summary>
        public string mbSqlFilterDataGtZero { get; set; }
        /// <summary>mbMeasureExtId, Extensão Medida para exibir no banner</summary>
        public string mbMeasureExtId { get; set; }
        /// <summary>mbMeasureUsagePct, Percentual de uso de uma métrica acima o banner é exibido</summary>
        public string mbMeasureUsagePct { get; set; }
        /// <summary>mktIsLocked, Se o Registro está Bloqueado e não pode ser editado</summary>
        public string mktIsLocked { get; set; }
        /// <summary>mbShowReminder, Lembrar (Pergunta se quer ler o pop-up mais tarde)</summary>
        public string mbShowReminder { get; set; }
        /// <summary>mbPermanent, Bloquear o banner para nunca mais ser fechado na sessão e toda próxima sessão</summary>
        public string mbPermanent { get; set; }
        #region Methods
        #endregion Methods
    } //MktBanner
}
