/*
 * Holds the shared constants for marketing banners (display types, action types, icon keys,
 * preference parameter names, toast limits) and static helpers that read a MktBanner's text flags.
 * The helpers fall into three groups. Key builders join a prefix to a trimmed banner ID to form a
 * parameter name. Normalizers map user text onto the matching constant or return empty. Predicates
 * decide whether a button, a dismiss option or a filter applies. Most Y/N flags count as true only
 * when they match Y, while show-reminder and the SQL-filter direction count as true unless the
 * text is N. Plan matching splits stored lists on separators and compares each part.
 */
using System;
using System.Collections.Generic;
using util.fiscal.io;
namespace data.fiscal.io {
    /// <summary>
    /// Metadata for banners (message types).
    /// </summary>
    public static class clsMktBannerMetadata {
        // Banner types (message types)
        public const string TYPE_NOTIFY = "NOTIFY";
        /// <summary>
        /// Display types are compared against MktBanner.mbLocal, e.g. in funcShouldShowActionButton
        /// and funcGetActionButtonText.
        /// </summary>
        public const string TYPE_BANNER = "BANNER";
        public const string TYPE_POPUP = "POPUP";

        // Página Mkt ativo
        public const string MKT_IS_LOCKED_YES = "Y";
        /// <summary>
        /// funcFormatMktIsLockedFlag writes these same letters, and funcIsMktLocked tests for Y.
        /// </summary>
        public const string MKT_IS_LOCKED_NO = "N";

        public const int SQL_FILTER_TIMEOUT_SECONDS = 5;

        // Parameter names for banner preference checkboxes
        public const string PARAM_GLOBAL_LAST_SHOW = "BANNER-LAST-SHOW-DATE";
        /// <summary>
        /// Each prefix is joined to a trimmed banner ID by the key builders below; the legacy date
        /// keys also take a suffix.
        /// </summary>
        public const string PARAM_NOT_SHOW_AGAIN_PREFIX = "NOT-SHOW-AGAIN-";
        public const string PARAM_NOT_SHOW_AGAIN_VALUE = "X";
        public const string PARAM_DISP_COUNT_PREFIX = "MKTBANNER-DISPCOUNT-";
        public const string PARAM_LEAD_DEAL_PREFIX = "MKTBANNER-LEADDEAL-";
        public const string PARAM_LEGACY_SHOW_DATE_PREFIX = "BANNER-SHOW-DATE-";
        public const string PARAM_LEGACY_LAST_SHOW_SUFFIX = "-LAST-SHOW";
        public const string PARAM_LEGACY_NEXT_SHOW_SUFFIX = "-NEXT-SHOW";

        // Action types
        public const string ACTION_LINK = "LINK-ACTION";
        /// <summary>
        /// These strings are also repeated in LinkActionTypes and NotifyActionTypes, so values from
        /// any of the three sets compare equal.
        /// </summary>
        public const string ACTION_WIN = "WIN-ACTION";
        public const string ACTION_INFO = "INFO-ACTION";
        public const string ACTION_POPUP = "POPUP-ACTION";

        // Painel-monitor commands (actionType)
        public const string MONITOR_CMD_SERVER = "CONFIG_SERVER";
        public const string MONITOR_CMD_CHANNEL_IN = "CONFIG_CHANNEL_IN";
        public const string MONITOR_CMD_CHANNEL_OUT = "CONFIG_CHANNEL_OUT";
        public const string MONITOR_CMD_DATABASE = "CONFIG_DATABASE";
        public const string MONITOR_CMD_BACKUP = "CONFIG_BACKUP";
        public const string MONITOR_CMD_STORAGE = "OPEN_STORAGE";
        public const string MONITOR_CMD_EXTSYST = "CONFIG_EXTSYST";
        public const string MONITOR_CMD_TABDOCJUMP = "OPEN_TABDOCJUMP";

        /// <summary>
        /// Holds the eight panel-monitor commands that funcIsValidMonitorCommand and
        /// funcNormalizeMonitorCommand accept. A command constant left out of this array would be
        /// treated as an unknown action everywhere.
        /// </summary>
        private static readonly string[] MONITOR_COMMANDS = new string[] {
            MONITOR_CMD_SERVER,
            MONITOR_CMD_CHANNEL_IN,
            MONITOR_CMD_CHANNEL_OUT,
            MONITOR_CMD_DATABASE,
            MONITOR_CMD_BACKUP,
            MONITOR_CMD_STORAGE,
            MONITOR_CMD_EXTSYST,
            MONITOR_CMD_TABDOCJUMP
        };

        // Defaults
        public const string DEFAULT_POPUP_BUTTON_TEXT = "Falar com Vendas";
        public const string DEFAULT_INFO_POPUP_BUTTON_TEXT = "Fechar";
        public const string DEFAULT_BT_COLOR = "#A8D5E5";     // light blue
        public const string DEFAULT_BANNER_COLOR = "#E8F4FD";   // lighter blue

        /// <summary>Chaves do seletor de ícone (btIcon).</summary>
        public const string BT_ICON_WHATSAPP = "whatsapp";
        public const string BT_ICON_PHONE = "phone";
        public const string BT_ICON_EXTERNAL_LINK = "external-link";
        public const string BT_ICON_ENVELOPE = "envelope";
        public const string BT_ICON_COMMENT = "comment";
        public const string BT_ICON_CART = "cart";
        public const string BT_ICON_DOWNLOAD = "download";
        public const string BT_ICON_INFO = "info";
        public const string BT_ICON_STAR = "star";
        public const string BT_ICON_CHECK = "check";
        public const string BT_ICON_ROCKET = "rocket";
        public const string BT_ICON_PLAY = "play";
        public const string BT_ICON_BELL = "bell";
        public const string BT_ICON_GIFT = "gift";

        /// <summary>Toast nativo Windows: cabeçalho (bold).</summary>
        public const int NOTIFY_TITLE_MAX = 40;
        /// <summary>Toast nativo: corpo mensagem principal.</summary>
        public const int NOTIFY_MESSAGE_BODY_MAX = 300;
        /// <summary>Alias — máx. caracteres no toast nativo.</summary>
        public const int NOTIFY_MESSAGE_MAX = NOTIFY_MESSAGE_BODY_MAX;
        /// <summary>Toast nativo: corpo dinâmico.</summary>
        public const int NOTIFY_MAX_BODY_LINES = 4;
        /// <summary>
        /// Used as the replacement when CRLF pairs are folded into a single newline in
        /// funcNormalizeNotifyMessage.
        /// </summary>
        public const string NOTIFY_BUTTON_SEPARATOR = "\n";

        public const string PERMANENT_END_DATE = "9999-12-31";
        #region Public Functions
        /// <summary>
        /// An empty ID returns empty, so callers get no key rather than a bare prefix; otherwise
        /// e.g. ' 42 ' gives NOT-SHOW-AGAIN-42.
        /// </summary>
        public static string funcGetNotShowAgainParamKey(string pBannerId) {
            if (clsFunction.IsEmpty(pBannerId))
                return string.Empty;

            return PARAM_NOT_SHOW_AGAIN_PREFIX + pBannerId.Trim();
        }

        /// <summary>
        /// Same shape as the not-show-again key, e.g. ID 42 gives MKTBANNER-DISPCOUNT-42.
        /// </summary>
        public static string funcGetDispCountParamKey(string pBannerId) {
            if (clsFunction.IsEmpty(pBannerId))
                return string.Empty;

            return PARAM_DISP_COUNT_PREFIX + pBannerId.Trim();
        }

        /// <summary>
        /// Same shape again, e.g. ID 42 gives MKTBANNER-LEADDEAL-42.
        /// </summary>
        public static string funcGetLeadDealParamKey(string pBannerId) {
            if (clsFunction.IsEmpty(pBannerId))
                return string.Empty;

            return PARAM_LEAD_DEAL_PREFIX + pBannerId.Trim();
        }

        /// <summary>
        /// e.g. ID 42 gives BANNER-SHOW-DATE-42-LAST-SHOW; the next-show key below differs only in
        /// its suffix.
        /// </summary>
        public static string funcGetLegacyLastShowParamKey(string pBannerId) {
            if (clsFunction.IsEmpty(pBannerId))
                return string.Empty;

            return PARAM_LEGACY_SHOW_DATE_PREFIX + pBannerId.Trim()
                + PARAM_LEGACY_LAST_SHOW_SUFFIX;
        }

        public static string funcGetLegacyNextShowParamKey(string pBannerId) {
            if (clsFunction.IsEmpty(pBannerId))
                return string.Empty;

            return PARAM_LEGACY_SHOW_DATE_PREFIX + pBannerId.Trim()
                + PARAM_LEGACY_NEXT_SHOW_SUFFIX;
        }

        public static bool funcIsValidMonitorCommand(string pCommand) {
            if (clsFunction.IsEmpty(pCommand))
                return false;

            // The input is trimmed before the comparison, and the loop stops at the first command
            // that clsFunction.IsEqual(..., true) accepts.
            string varCommand = pCommand.Trim();
            foreach (string varKnown in MONITOR_COMMANDS) {
                if (clsFunction.IsEqual(varKnown, varCommand, true))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the array's own spelling of the matched command rather than the caller's text,
        /// so stored values stay in constant form. Unknown or empty input gives an empty string.
        /// </summary>
        public static string funcNormalizeMonitorCommand(string pCommand) {
            if (clsFunction.IsEmpty(pCommand))
                return string.Empty;

            string varCommand = pCommand.Trim();
            foreach (string varKnown in MONITOR_COMMANDS) {
                if (clsFunction.IsEqual(varKnown, varCommand, true))
                    return varKnown;
            }

            return string.Empty;
        }

        /// <summary>
        /// Monitor commands come back in constant form. Anything else, LINK-ACTION and unknown text
        /// included, is only trimmed, so its case is left as given.
        /// </summary>
        public static string funcNormalizeActionType(string pActionType) {
            if (clsFunction.IsEmpty(pActionType))
                return string.Empty;

            string varMonitorCmd = funcNormalizeMonitorCommand(pActionType);
            if (!clsFunction.IsEmpty(varMonitorCmd))
                return varMonitorCmd;

            return pActionType.Trim();
        }

        /// <summary>
        /// Gives the same answer as funcIsValidMonitorCommand, under an action-type name.
        /// </summary>
        public static bool funcIsMonitorActionType(string pActionType) {
            return funcIsValidMonitorCommand(pActionType);
        }

        /// <summary>
        /// Lists all 14 BT_ICON_ keys; funcNormalizeActionIcon accepts only these.
        /// </summary>
        private static readonly string[] ACTION_ICON_KEYS = new string[] {
            BT_ICON_EXTERNAL_LINK,
            BT_ICON_INFO,
            BT_ICON_PHONE,
            BT_ICON_ENVELOPE,
            BT_ICON_COMMENT,
            BT_ICON_DOWNLOAD,
            BT_ICON_CART,
            BT_ICON_STAR,
            BT_ICON_CHECK,
            BT_ICON_ROCKET,
            BT_ICON_PLAY,
            BT_ICON_BELL,
            BT_ICON_GIFT,
            BT_ICON_WHATSAPP
        };

        public static string funcNormalizeActionIcon(string pIconKey) {
            if (clsFunction.IsEmpty(pIconKey))
                return string.Empty;

            // The input is lower-cased first and then compared with the keys, which are all
            // lower-case. The constant itself is returned, not the input.
            string varIcon = pIconKey.Trim().ToLowerInvariant();
            foreach (string varKeyLoop in ACTION_ICON_KEYS) {
                if (clsFunction.IsEqual(varKeyLoop, varIcon, true))
                    return varKeyLoop;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps a normalized icon key to a symbol plus a trailing space for toast text. comment and
        /// whatsapp share the same speech-bubble prefix, and an unknown or empty key gives empty.
        /// </summary>
        public static string funcGetActionIconNotifyPrefix(string pIconKey) {
            string varKey = funcNormalizeActionIcon(pIconKey);
            if (clsFunction.IsEmpty(varKey))
                return string.Empty;

            if (BT_ICON_EXTERNAL_LINK.Equals(varKey))
                return "🔗 ";
            if (BT_ICON_INFO.Equals(varKey))
                return "ℹ ";
            if (BT_ICON_PHONE.Equals(varKey))
                return "☎ ";
            if (BT_ICON_ENVELOPE.Equals(varKey))
                return "✉ ";
            if (BT_ICON_COMMENT.Equals(varKey))
                return "💬 ";
            if (BT_ICON_DOWNLOAD.Equals(varKey))
                return "⬇ ";
            if (BT_ICON_CART.Equals(varKey))
                return "🛒 ";
            if (BT_ICON_STAR.Equals(varKey))
                return "★ ";
            if (BT_ICON_CHECK.Equals(varKey))
                return "✓ ";
            if (BT_ICON_ROCKET.Equals(varKey))
                return "🚀 ";
            if (BT_ICON_PLAY.Equals(varKey))
                return "▶ ";
            if (BT_ICON_BELL.Equals(varKey))
                return "🔔 ";
            if (BT_ICON_GIFT.Equals(varKey))
                return "🎁 ";
            if (BT_ICON_WHATSAPP.Equals(varKey))
                return "💬 ";

            return string.Empty;
        }

        /// <summary>
        /// CRLF pairs are replaced first, so each becomes one newline and is not doubled. Remaining
        /// lone CRs then become LF, and trailing whitespace is removed. E.g. Hi CR LF there CR
        /// becomes Hi LF there.
        /// </summary>
        public static string funcNormalizeNotifyMessage(string pMessage) {
            if (clsFunction.IsEmpty(pMessage))
                return string.Empty;

            return pMessage
                .Replace("\r\n", NOTIFY_BUTTON_SEPARATOR)
                .Replace('\r', '\n')
                .TrimEnd();
        }

        /// <summary>
        /// Passes the message to funcNormalizeNotifyMessage and returns its result unchanged.
        /// </summary>
        public static string funcLimitNotifyMessageBody(string pMessage) {
            return funcNormalizeNotifyMessage(pMessage);
        }

        /// <summary>
        /// LINK, WIN and POPUP are compared with ordinal String.Equals, so they must match the
        /// constant exactly, while monitor commands go through the IsEqual comparison. INFO-ACTION
        /// is not clickable.
        /// </summary>
        public static bool funcIsClickableAction(string pActionType) {
            if (ACTION_LINK.Equals(pActionType))
                return true;
            if (ACTION_WIN.Equals(pActionType))
                return true;
            if (ACTION_POPUP.Equals(pActionType))
                return true;
            if (funcIsMonitorActionType(pActionType))
                return true;

            return false;
        }

        /// <summary>
        /// Only LINK-ACTION and INFO-ACTION, matched exactly, may carry a URL. WIN, POPUP and
        /// monitor commands may not.
        /// </summary>
        public static bool funcActionTypeAllowsUrlLink(string pActionType) {
            if (ACTION_LINK.Equals(pActionType))
                return true;
            if (ACTION_INFO.Equals(pActionType))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the same answer as funcShouldShowNotifyButton.
        /// </summary>
        public static bool funcHasActionButton(string pActionType) {
            return funcShouldShowNotifyButton(pActionType);
        }

        /// <summary>
        /// A POPUP banner with INFO-ACTION gets a button even though INFO-ACTION on its own has
        /// none. Its text comes from funcGetActionButtonText.
        /// </summary>
        public static bool funcShouldShowActionButton(MktBanner pBanner) {
            if (pBanner == null)
                return false;

            if (TYPE_POPUP.Equals(pBanner.mbLocal)
                && ACTION_INFO.Equals(pBanner.mbActionType))
                return true;

            return funcHasActionButton(pBanner.mbActionType);
        }

        /// <summary>Texto do botão de ação no popup (campo unificado btButtonText).</summary>
        public static string funcGetActionButtonText(MktBanner pBanner) {
            // A null banner still gets the default sales button text.
            if (pBanner == null)
                return DEFAULT_POPUP_BUTTON_TEXT;

            // POPUP banners with INFO-ACTION always use the close text and ignore mbButtonText.
            if (TYPE_POPUP.Equals(pBanner.mbLocal)
                && ACTION_INFO.Equals(pBanner.mbActionType))
                return DEFAULT_INFO_POPUP_BUTTON_TEXT;

            return funcGetButtonText(pBanner.mbButtonText);
        }

        /// <summary>
        /// With the reminder off, no dismiss option is shown. Otherwise only LINK, WIN and monitor
        /// actions get one, so POPUP and INFO do not.
        /// </summary>
        public static bool funcShouldShowPopupDismiss(string pActionType,
            bool pShowReminder = true) {
            if (!pShowReminder)
                return false;

            if (ACTION_LINK.Equals(pActionType))
                return true;
            if (ACTION_WIN.Equals(pActionType))
                return true;
            if (funcIsMonitorActionType(pActionType))
                return true;

            return false;
        }

        /// <summary>Lembrete (NOT-SHOW-AGAIN). Default true quando não definido.</summary>
        public static bool funcIsShowReminder(MktBanner pBanner) {
            if (pBanner == null)
                return true;
            if (clsFunction.IsEmpty(pBanner.mbShowReminder))
                return true;

            // Any non-empty value other than N keeps the reminder on.
            return !clsFunction.IsEqual(pBanner.mbShowReminder, "N", true);
        }

        /// <summary>
        /// Reads the banner's action type and reminder flag and passes them to the string overload;
        /// a null banner gives false.
        /// </summary>
        public static bool funcShouldShowPopupDismiss(MktBanner pBanner) {
            if (pBanner == null)
                return false;

            return funcShouldShowPopupDismiss(
                pBanner.mbActionType, funcIsShowReminder(pBanner));
        }

        /// <summary>
        /// Unlike funcIsClickableAction, LINK, WIN and POPUP are matched here with
        /// clsFunction.IsEqual(..., true). Empty input returns false before any comparison.
        /// </summary>
        public static bool funcShouldShowNotifyButton(string pActionType) {
            if (clsFunction.IsEmpty(pActionType))
                return false;

            if (clsFunction.IsEqual(pActionType, ACTION_LINK, true))
                return true;
            if (clsFunction.IsEqual(pActionType, ACTION_WIN, true))
                return true;
            if (clsFunction.IsEqual(pActionType, ACTION_POPUP, true))
                return true;
            if (funcIsMonitorActionType(pActionType))
                return true;

            return false;
        }

        public static bool funcIsPermanent(MktBanner pBanner) {
            if (pBanner == null)
                return false;

            // True only when mbPermanent matches Y; empty, N or any other text gives false.
            return clsFunction.IsEqual(pBanner.mbPermanent, "Y", true);
        }

        public static bool funcIsPermanentFlag(bool? pPermanent) {
            // A null flag counts as not permanent.
            return pPermanent == true;
        }

        /// <summary>pGtZero=true: exibe se COUNT &gt; 0. false: exibe se COUNT &lt;= 0.</summary>
        public static bool funcMatchesSqlFilterCount(long pCount, bool pGtZero) {
            // e.g. a count of 0 with pGtZero false matches, while a count of 3 does not.
            if (pGtZero)
                return pCount > 0;
            return pCount <= 0;
        }

        public static bool funcParseSqlFilterDataGtZero(string pFlag) {
            // An empty flag means greater than zero; only N switches to the zero-or-less
            // direction. funcFormatSqlFilterDataGtZero writes the same Y or N back.
            if (clsFunction.IsEmpty(pFlag))
                return true;

            return !clsFunction.IsEqual(pFlag, "N", true);
        }

        public static string funcFormatSqlFilterDataGtZero(bool pGtZero) {
            if (!pGtZero)
                return "N";
            return "Y";
        }

        /// <summary>
        /// The parsed number is clamped to 0 to 100, e.g. 150 gives 100 and -5 gives 0.
        /// </summary>
        public static int funcGetMeasureUsagePct(string pValue) {
            int varPct = clsFunction.funcConvStrToInt(pValue);
            if (varPct < 0)
                return 0;
            if (varPct > 100)
                return 100;
            return varPct;
        }

        /// <summary>
        /// The same clamp applied when formatting the value for storage.
        /// </summary>
        public static string funcFormatMeasureUsagePct(int pValue) {
            if (pValue < 0)
                return "0";
            if (pValue > 100)
                return "100";
            return pValue.ToString();
        }

        /// <summary>
        /// A measure filter applies only when an external measure ID is set and the clamped
        /// percentage is above zero.
        /// </summary>
        public static bool funcIsMeasureUsageFilterConfigured(MktBanner pBanner) {
            if (pBanner == null)
                return false;
            if (clsFunction.IsEmpty(pBanner.mbMeasureExtId))
                return false;
            return funcGetMeasureUsagePct(pBanner.mbMeasureUsagePct) > 0;
        }

        /// <summary>
        /// A minimum of zero or less turns the check off. Otherwise, e.g. 72.5 against 70 passes
        /// and 69.9 fails.
        /// </summary>
        public static bool funcMatchesMeasureUsage(decimal pTotalPerc, int pMinPct) {
            if (pMinPct <= 0)
                return true;
            return pTotalPerc >= pMinPct;
        }

        public static bool funcParseFeatExcludeAll(string pFlag) {
            return clsFunction.IsEqual(pFlag, "Y", true);
        }

        public static string funcFormatFeatExcludeAll(bool pAll) {
            if (!pAll)
                return "N";
            return "Y";
        }

        /// <summary>
        /// Public name for the private splitter: it splits on ';' and ',', trims each part and
        /// drops repeated values.
        /// </summary>
        public static List<string> funcSplitSemicolonParts(string pValue) {
            return funcSplitPlanExtParts(pValue);
        }

        /// <summary>
        /// Eligibility depends only on clsFunction.Contains finding LOCK in the feature type.
        /// </summary>
        public static bool funcIsFeatExcludeEligible(string pFeatType) {
            if (clsFunction.IsEmpty(pFeatType))
                return false;
            return clsFunction.Contains(pFeatType, "LOCK");
        }

        public static string funcFormatPermanentFlag(bool pPermanent) {
            if (!pPermanent)
                return "N";
            return "Y";
        }

        /// <summary>
        /// Trimmed custom text is used when present; empty text falls back to
        /// DEFAULT_POPUP_BUTTON_TEXT.
        /// </summary>
        public static string funcGetButtonText(string pButtonText) {
            if (!clsFunction.IsEmpty(pButtonText))
                return pButtonText.Trim();

            return DEFAULT_POPUP_BUTTON_TEXT;
        }

        /// <summary>mktIsLocked=Y: só exibe páginas com esse Uso Mkt.</summary>
        public static bool funcIsMktLocked(MktBanner pBanner) {
            // A null banner is treated as locked, so the page restriction applies.
            if (pBanner == null)
                return true;

            return clsFunction.IsEqual(pBanner.mktIsLocked, "Y", true);
        }

        public static string funcFormatMktIsLockedFlag(bool pLocked) {
            if (!pLocked)
                return "N";
            return "Y";
        }

        /// <summary>Plano ativo: match exato em mktPlanExt (vários → AND).</summary>
        public static bool funcMatchesBannerPlanExt(string pMktPlanExt,
            string pEffectivePlanExtId) {
            // An empty stored list matches every plan, but an empty effective plan matches none.
            // Parts are split on ';' only, and the first part equal to the effective ID returns
            // true, so 'A;B' matches B.
            if (clsFunction.IsEmpty(pMktPlanExt))
                return true;
            if (clsFunction.IsEmpty(pEffectivePlanExtId))
                return false;

            string[] varParts = pMktPlanExt.Split(new char[] { ';' });
            foreach (string varPart in varParts) {
                if (clsFunction.IsEmpty(varPart))
                    continue;
                if (clsFunction.IsEqual(varPart.Trim(), pEffectivePlanExtId))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Catálogo (InstallPayedPlans): mktPlanExt vazio = todos;
        /// senão algum plano do catálogo deve satisfazer mktPlanExt (AND).
        /// </summary>
        public static bool funcMatchesBannerPlanExtForInstall(string pMktPlanExt,
            string pInstallPayedPlans) {
            // An empty stored list allows every install. Otherwise the catalog, split on ';' and
            // ',', passes when any one of its plans matches, e.g. catalog 'X,B' against 'A;B'
            // matches through B.
            if (clsFunction.IsEmpty(pMktPlanExt))
                return true;
            if (clsFunction.IsEmpty(pInstallPayedPlans))
                return false;

            List<string> varCatalog = funcSplitPlanExtParts(pInstallPayedPlans);
            foreach (string varCatPlan in varCatalog) {
                if (clsFunction.IsEmpty(varCatPlan))
                    continue;
                if (funcMatchesBannerPlanExt(pMktPlanExt, varCatPlan))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Splits on ';' and ',', trims each part, and keeps the first copy of each value as judged
        /// by IsEqual, in input order; e.g. 'A;B,A' gives A then B.
        /// </summary>
        private static List<string> funcSplitPlanExtParts(string pValue) {
            List<string> varList = new List<string>();
            if (clsFunction.IsEmpty(pValue))
                return varList;

            string[] varParts = pValue.Split(new char[] { ';', ',' },
                StringSplitOptions.RemoveEmptyEntries);
            foreach (string varRaw in varParts) {
                if (clsFunction.IsEmpty(varRaw))
                    continue;
                string varNorm = varRaw.Trim();
                bool varExists = false;
                foreach (string varStored in varList) {
                    if (clsFunction.IsEqual(varStored, varNorm)) {
                        varExists = true;
                        break;
                    }
                }
                if (!varExists)
                    varList.Add(varNorm);
            }

            return varList;
        }
        #endregion
        #region Public Class
        /// <summary>
        /// Banner link action types.
        /// </summary>
        public static class LinkActionTypes {
            public const string LINK = "LINK-ACTION";
            public const string WIN = "WIN-ACTION";
            public const string INFO = "INFO-ACTION";
        }

        /// <summary>
        /// Notification toast action types.
        /// </summary>
        public static class NotifyActionTypes {
            public const string LINK = "LINK-ACTION";
            public const string WIN = "WIN-ACTION";
            public const string INFO = "INFO-ACTION";
            public const string POPUP = "POPUP-ACTION";
            public const string CONFIG_SERVER = MONITOR_CMD_SERVER;
        }
        #endregion
    }
}
