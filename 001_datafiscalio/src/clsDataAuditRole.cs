/*
 * Holds a fixed catalog of audit roles, each pairing a key with a title, a description, a
 * one-letter AudType and up to two action codes. funcGetBufferList builds the catalog in code
 * without querying any table, and funcGetItemByKey stores it in a static field on its first call.
 * Every instance therefore shares one list for the life of the process. Callers such as
 * clsDataDocAudit look roles up by key and copy their texts and actions onto audit rows read from
 * the database. The catalog also defines the set of AudRole keys that stored audit rows are
 * expected to carry.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Dapper;

using util.fiscal.io;
using data.fiscal.io.entity;





namespace data.fiscal.io {
    /// <summary>
    /// It derives from clsAbsDataAccess&lt;AuditRole&gt;, but nothing in this class reaches the
    /// database; every lookup runs against the in-memory list.
    /// </summary>
    public class clsDataAuditRole : clsAbsDataAccess<AuditRole> {
        /// <summary>
        ///   Lista de buffer das regras de auditoria
        /// </summary>
        private static List<AuditRole> _BufferList;


        /// <summary>
        //  Obtem um item por sua chave
        /// </summary>
        public AuditRole funcGetItemByKey(string pAudRole) {
            // The list is filled lazily, only on the first lookup from any instance. Later calls
            // reuse the static list, so an edit to funcGetBufferList takes effect only after the
            // process restarts.
            if (_BufferList == null) {
                // funcGetBufferList returns a new list on every call, so this assignment is what
                // makes the catalog shared instead of rebuilt per lookup.
                _BufferList = this.funcGetBufferList();
            }

            // string.Equals is ordinal and case-sensitive, so "fisc-error-serie" finds nothing. An
            // unknown or null key returns null. All 60 keys below are distinct, so the first match
            // is the only one.
            return _BufferList.FirstOrDefault(r => r.AudRole.Equals(pAudRole));
        }


        /// <summary>
        //   Obtem uma lista de trabalho dos tipos de erros
        /// </summary>
        private List<AuditRole> funcGetBufferList() {
            // Entries are added in the order written and funcGetItemByKey scans them in that
            // order. Because no key repeats, the order never changes which entry a lookup returns.
            List<AuditRole> varList = new List<AuditRole>();
            AuditRole varRoleItem = new AuditRole();


            // Cria Instancia das auditorias e diferenças
            #region "Auditorias de Diferenças"
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-DOCNUM",
                AudTitle = "Número incorreto",
                AudDesc = "Número do DFe escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Each entry has the same shape: a unique AudRole key, a short AudTitle, a longer
            // AudDesc, AudType, and Action01/Action02. Action01 and Action02 are left empty when
            // the role offers no follow-up action.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-SERIE",
                AudTitle = "Série incorreta",
                AudDesc = "Série do DFe escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Like every FISC-ERROR- key in this region, this role marks one field whose booked
            // value differs from the value read from the XML file.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-DTEMIT",
                AudTitle = "Data de emissão incorreta",
                AudDesc = "Data de emissão escriturada no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // The field code after FISC-ERROR- is the exact text stored in AudRole on audit rows.
            // Renaming it here leaves existing rows with no catalog entry, and clsDataDocAudit
            // then gets null back from funcGetItemByKey.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-DOCVAL",
                AudTitle = "Valor total incorreto",
                AudDesc = "Valor total escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Product value and document total are separate keys. The grouped query in
            // clsDataDocAudit groups by audrole, so it counts them as separate lines.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-VLRPROD",
                AudTitle = "Valor dos produtos incorreto",
                AudDesc = "Valor dos produtos escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Freight modality is a code rather than an amount, yet it uses the same FISC-ERROR
            // shape with AudType E and no actions.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-MODFRETE",
                AudTitle = "Modalidade de frete incorreta",
                AudDesc = "A Modalidade de frete escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Freight, insurance and other expenses each get their own key, so a mismatch in one
            // does not merge with the others in grouped results.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-VLRFRET",
                AudTitle = "Valor do frete incorreto",
                AudDesc = "O Valor de frete escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Insurance role; both action fields are empty, so nothing beyond title and
            // description is offered for it.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-VLRSEGR",
                AudTitle = "Valor do seguro incorreto",
                AudDesc = "O Valor de seguro escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Other-expenses role, last of the freight, insurance and other-expenses amounts
            // compared against the XML.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-VLROTRS",
                AudTitle = "Valor de outras despesas incorreto",
                AudDesc = "O Valor das outras despesas escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // The ICMS base and ICMS value are separate roles, so a document can carry either
            // finding without the other. The ST pair and the Simples Nacional pair at the end of
            // the list follow the same split.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-BASEICMS",
                AudTitle = "Base do ICMS incorreta",
                AudDesc = "O Valor Base do ICMS escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // ICMS value role, the second of the BASEICMS/VLRICMS pair.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-VLRICMS",
                AudTitle = "Valor do ICMS incorreto",
                AudDesc = "O Valor do ICMS escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // ICMS ST base role; its key keeps the short ICST code that also appears in VLRICST.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-BASEICST",
                AudTitle = "Base do ICMS ST incorreta",
                AudDesc = "O Valor Base do ICMS ST escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // ICMS ST value role, the second of the BASEICST/VLRICST pair.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-VLRICST",
                AudTitle = "Valor do ICMS ST incorreto",
                AudDesc = "O Valor do ICMS ST escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // IPI value role; no separate IPI base role is defined in this catalog.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-VLRIPI",
                AudTitle = "Valor do IPI incorreto",
                AudDesc = "O Valor do IPI escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion


            // Cria instancias das auditorias de tipo de documento
            #region "Auditorias de Tipos Documentos"
            varRoleItem = new AuditRole {
                AudRole = "DOC-ENTRA-FISC-SAIDA",
                AudTitle = "Tipo de operação [Saída] incorreta",
                AudDesc = "DFe de Entrada porém escriturado como DFe de Saída",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Document-type keys read as DOC-<type in the document>-FISC-<type as booked>. In this
            // key the document is Saída and the booking is Entrada, the mirror of the key before
            // it.
            varRoleItem = new AuditRole {
                AudRole = "DOC-SAIDA-FISC-ENTRA",
                AudTitle = "Tipo de operação [Entrada] incorreta",
                AudDesc = "DFe de Saída, porém escriturado como DFe de Entrada",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Service-taker versus service-provider pair. The description only says the booked
            // type differs; the title names the wrong type.
            varRoleItem = new AuditRole {
                AudRole = "DOC-TOMAD-FISC-PREST",
                AudTitle = "Tipo de operação [Prestação] incorreta",
                AudDesc = "Empresa tomadora do serviço, porém DFe escriturado com tipo diferente",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Mirror of the key above: the company is the provider, yet the booking uses another
            // type.
            varRoleItem = new AuditRole {
                AudRole = "DOC-PREST-FISC-TOMAD",
                AudTitle = "Tipo de operação [Aquisição] incorreta",
                AudDesc = "Empresa prestadora do serviço, porém DFe escriturado com tipo diferente",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Issuer pair: TERCR is a document issued by a third party and PROPR one issued by the
            // company itself. The key again reads document side first, booked side second.
            varRoleItem = new AuditRole {
                AudRole = "DOC-TERCR-FISC-PROPR",
                AudTitle = "Tipo de emissão [Própria] incorreta",
                AudDesc = "DFe emitido por terceiros, porém DFe escriturado como emissão própria",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Mirror of the key above: own issue in the document, third-party issue in the
            // booking.
            varRoleItem = new AuditRole {
                AudRole = "DOC-PROPR-FISC-TERCR",
                AudTitle = "Tipo de emissão [Terceiros] incorreta",
                AudDesc = "DFe de emissão própria, porém DFe escriturado como emissão de terceiros",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion


            // Cria instancias das auditorias de status de documento
            #region "Auditorias de Status de Documentos"
            varRoleItem = new AuditRole {
                AudRole = "DOC-CANC-FISC-APRV",
                AudTitle = "Situação [Aprovado] incorreta",
                AudDesc = "DFe cancelado na SEFAZ, porém escriturado incorretamente como aprovado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Status keys read DOC-<status at SEFAZ>-FISC-<status as booked>, using the codes
            // APRV, CANC, INUT, DENE and REJE. Every one of the 16 status entries sets Action01 to
            // STATUSQUERY.
            varRoleItem = new AuditRole {
                AudRole = "DOC-INUT-FISC-APRV",
                AudTitle = "Situação [Aprovado] incorreta",
                AudDesc = "DFe inutilizado na SEFAZ, porém escriturado incorretamente como aprovado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Several status roles share one AudTitle; the four in this APRV group are all titled
            // Situação [Aprovado] incorreta. Only AudRole tells them apart.
            varRoleItem = new AuditRole {
                AudRole = "DOC-DENE-FISC-APRV",
                AudTitle = "Situação [Aprovado] incorreta",
                AudDesc = "DFe denegado na SEFAZ, porém escriturado incorretamente como aprovado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // The four REJE roles are the only entries in the whole catalog with AudType W; every
            // other entry uses E.
            varRoleItem = new AuditRole {
                AudRole = "DOC-REJE-FISC-APRV",
                AudTitle = "Situação [Aprovado] incorreta",
                AudDesc = "DFe rejeitado pela SEFAZ, porém escriturado como aprovado",
                AudType = "W",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Next come the roles where the booking says cancelled. Each booked status (APRV,
            // CANC, DENE, INUT) gets one role per other SEFAZ status, giving 4 × 4 = 16 status
            // roles.
            varRoleItem = new AuditRole {
                AudRole = "DOC-APRV-FISC-CANC",
                AudTitle = "Situação [Cancelado] incorreta",
                AudDesc = "DFe aprovado na SEFAZ, porém escriturado incorretamente como cancelado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // INUT at SEFAZ against a cancelled booking; AudType stays E.
            varRoleItem = new AuditRole {
                AudRole = "DOC-INUT-FISC-CANC",
                AudTitle = "Situação [Cancelado] incorreta",
                AudDesc = "DFe inutilizado na SEFAZ, porém escriturado incorretamente como cancelado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // DENE at SEFAZ against a cancelled booking.
            varRoleItem = new AuditRole {
                AudRole = "DOC-DENE-FISC-CANC",
                AudTitle = "Situação [Cancelado] incorreta",
                AudDesc = "DFe denegado na SEFAZ, porém escriturado incorretamente como cancelado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // REJE variant of the cancelled group, marked W like the other REJE keys.
            varRoleItem = new AuditRole {
                AudRole = "DOC-REJE-FISC-CANC",
                AudTitle = "Situação [Cancelado] incorreta",
                AudDesc = "DFe rejeitado pela SEFAZ, porém escriturado incorretamente como cancelado",
                AudType = "W",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Next come the roles where the booking says denied (DENE). The SEFAZ side again
            // covers APRV, INUT, CANC and REJE.
            varRoleItem = new AuditRole {
                AudRole = "DOC-APRV-FISC-DENE",
                AudTitle = "Situação [Denegado] incorreta",
                AudDesc = "DFe aprovado na SEFAZ, porém escriturado incorretamente como denegado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // INUT at SEFAZ against a denied booking.
            varRoleItem = new AuditRole {
                AudRole = "DOC-INUT-FISC-DENE",
                AudTitle = "Situação [Denegado] incorreta",
                AudDesc = "DFe inutilizado na SEFAZ, porém escriturado incorretamente como denegado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // CANC at SEFAZ against a denied booking.
            varRoleItem = new AuditRole {
                AudRole = "DOC-CANC-FISC-DENE",
                AudTitle = "Situação [Denegado] incorreta",
                AudDesc = "DFe cancelado na SEFAZ, porém escriturado incorretamente como denegado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // REJE variant of the denied group, marked W.
            varRoleItem = new AuditRole {
                AudRole = "DOC-REJE-FISC-DENE",
                AudTitle = "Situação [Denegado] incorreta",
                AudDesc = "DFe rejeitado pela SEFAZ, porém escriturado incorretamente como denegado",
                AudType = "W",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Last group: the booking says INUT, and the SEFAZ side covers APRV, DENE, CANC and
            // REJE.
            varRoleItem = new AuditRole {
                AudRole = "DOC-APRV-FISC-INUT",
                AudTitle = "Situação [Inutilizado] incorreta",
                AudDesc = "DFe aprovado na SEFAZ, porém escriturado incorretamente como inutilizado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // DENE at SEFAZ against an INUT booking.
            varRoleItem = new AuditRole {
                AudRole = "DOC-DENE-FISC-INUT",
                AudTitle = "Situação [Inutilizado] incorreta",
                AudDesc = "DFe denegado na SEFAZ, porém escriturado incorretamente como inutilizado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // CANC at SEFAZ against an INUT booking.
            varRoleItem = new AuditRole {
                AudRole = "DOC-CANC-FISC-INUT",
                AudTitle = "Situação [Inutilizado] incorreta",
                AudDesc = "DFe cancelado na SEFAZ, porém escriturado incorretamente como inutilizado",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // REJE variant of the INUT group and the last of the 16 status roles.
            varRoleItem = new AuditRole {
                AudRole = "DOC-REJE-FISC-INUT",
                AudTitle = "Situação [Inutilizado] incorreta",
                AudDesc = "DFe rejeitado pela SEFAZ, porém escriturado incorretamente como inutilizado",
                AudType = "W",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion


            // Categorias de Finalidades
            #region "Auditorias de Finalidades"
            varRoleItem = new AuditRole {
                AudRole = "DOC-NORM-FISC-COMP",
                AudTitle = "Finalidade [Complementar] incorreta",
                AudDesc = "DFe com finalidade Normal, porém escriturado incorretamente como Complementar",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion


            // Auditorias diversas
            #region "Auditorias Diversas"
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-DOCKEY",
                AudTitle = "Chave de acesso inválida",
                AudDesc = "O Digito verificador não corresponde as respecticas informações da chave de acesso.",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // DOC-NOT-FOUND, XML-NOT-FOUND and DOC-ERROR-XMLJUR are the only entries with a second
            // action. Each has DOWNLOAD in Action01 and IMPORT in Action02.
            varRoleItem = new AuditRole {
                AudRole = "DOC-NOT-FOUND",
                AudTitle = "DFe não encontrado",
                AudDesc = "O documento fiscal não foi encontrado na base de dados do Fiscal.io Monitor",
                AudType = "E",
                Action01 = "DOWNLOAD",
                Action02 = "IMPORT"
            }; varList.Add(varRoleItem);


            // Same actions as DOC-NOT-FOUND, but the finding here is that the XML file is missing
            // rather than the document record.
            varRoleItem = new AuditRole {
                AudRole = "XML-NOT-FOUND",
                AudTitle = "XML não encontrado",
                AudDesc = "O arquivo XML do DFe não foi encontrado na base de dados do Fiscal.io Monitor",
                AudType = "E",
                Action01 = "DOWNLOAD",
                Action02 = "IMPORT"
            }; varList.Add(varRoleItem);


            // The XML exists but carries errors; it offers the same DOWNLOAD then IMPORT actions
            // as the two missing-data roles above.
            varRoleItem = new AuditRole {
                AudRole = "DOC-ERROR-XMLJUR",
                AudTitle = "XML sem validade jurídica",
                AudDesc = "O arquivo XML contêm erros que não garante sua validade jurídica perante uma fiscalização.",
                AudType = "E",
                Action01 = "DOWNLOAD",
                Action02 = "IMPORT"
            }; varList.Add(varRoleItem);
            #endregion


            // Duplicações de Documentos
            #region "Auditorias de Duplicidade de Documentos"
            varRoleItem = new AuditRole {
                AudRole = "DOC-DUPLIC-CURRENT",
                AudTitle = "Documento escriturado em duplicidade : Arquivo atual",
                AudDesc = "DFe escriturado em duplicidade neste mesmo bloco da escrituração fiscal",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Duplicates are split by where the other booking lives: CURRENT covers the same block
            // of the same file, and OTHERS covers the same block in other files.
            varRoleItem = new AuditRole {
                AudRole = "DOC-DUPLIC-OTHERS",
                AudTitle = "Documento escriturado em duplicidade : Outro(s) arquivo(s)",
                AudDesc = "DFe escriturado em duplicidade neste mesmo bloco em outros arquivos de escrituração fiscal",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion


            // Manfiestação de NFe
            #region "Auditorias de Manifestação de NFe"
            varRoleItem = new AuditRole {
                AudRole = "DOC-TERC-NFE-DISAGR",
                AudTitle = "DFe de Entrada com [Operação não realizada]",
                AudDesc = "DFe escriturado, porém rejeitado via manifestação de operação não realizada",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // TERC keys cover incoming documents that were booked although a manifestation
            // rejected them. This one covers the unknown-operation manifestation.
            varRoleItem = new AuditRole {
                AudRole = "DOC-TERC-NFE-UNKNOW",
                AudTitle = "DFe de Entrada com [Operação Desconhecida]",
                AudDesc = "DFe escriturado, porém rejeitado via manifestação de desconhecimento",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // CT-e counterpart of the TERC roles, triggered by a service-disagreement event
            // instead of an NF-e manifestation.
            varRoleItem = new AuditRole {
                AudRole = "DOC-TERC-CTE-DISAGR",
                AudTitle = "DFe de Entrada com [Desacordo de serviço]",
                AudDesc = "DFe escriturado, porém rejeitado via evento [Desacordo de Serviço]",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // PROPR keys cover outgoing documents that received a rejecting manifestation. Per the
            // description, the finding is that no return document references them.
            varRoleItem = new AuditRole {
                AudRole = "DOC-PROPR-NFE-DISAGR",
                AudTitle = "DFe de Saída com [Operação não realizada]",
                AudDesc = "DFe de Saída com manifestação de operação não realizada mas SEM referência em DFe de devolução",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Outgoing document with an unknown-operation manifestation and no referencing return
            // document.
            varRoleItem = new AuditRole {
                AudRole = "DOC-PROPR-NFE-UNKNOW",
                AudTitle = "DFe de Saída com [Operação desconhecida]",
                AudDesc = "DFe de Saída com manifestação de desconhecimento mas SEM referência em DFe de devolução",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // CT-e outgoing counterpart; here the missing reference is a substitute document, not
            // a return document.
            varRoleItem = new AuditRole {
                AudRole = "DOC-PROPR-CTE-DISAGR",
                AudTitle = "DFe de Saída com [Desacordo de Serviço]",
                AudDesc = "DFe de Saída com desacordo de serviço mas SEM referência em DFe de Substituição",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // The document is referenced by another one, but no main booking of its own exists.
            varRoleItem = new AuditRole {
                AudRole = "DOC-REFR-WHT-MAIN",
                AudTitle = "DFe referenciado sem escrituração principal",
                AudDesc = "DFe referenciado, porém sem nenhum registro da sua escrituração principal",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion


            // Auditoria com erros do arquivos
            #region "Registros de Erros do Arquivo"
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-DESTINID",
                AudTitle = "Destinatário incorreto",
                AudDesc = "O Destinatário(CNPJ/CPF) escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // File-error roles compare identifying fields rather than amounts; this one compares
            // the document type.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-TPDOC",
                AudTitle = "Tipo de documento incorreto",
                AudDesc = "O Tipo de Documento escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Compares the document model booked against the model in the XML.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-MODEL",
                AudTitle = "Modelo do documento incorreto",
                AudDesc = "O Modelo do Documento escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Compares the partner CNPJ/CPF booked against the XML, separately from the recipient
            // check above.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-PARTNER",
                AudTitle = "Código de Parceiro incorreto",
                AudDesc = "O CNPJ/CPF do parceiro escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion


            // Auditorias de status, duplicatas  etc
            #region "Auditorias de Opera de Consulta"
            varRoleItem = new AuditRole {
                AudRole = "DOC-STATUS-QUERY",
                AudTitle = "Consultar Status do DFe na SEFAZ",
                AudDesc = "Realize uma consulta de status dos documentos na SEFAZ antes de enviar os dados",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Flags a document unrelated to the company of the bookkeeping file. No action codes
            // are set.
            varRoleItem = new AuditRole {
                AudRole = "DFE-NOTE-RELATED",
                AudTitle = "Documento não relacionado a empresa",
                AudDesc = "O DFe escriturado não está relacionado a empresa da escrituração fiscal",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Flags a supplier XML whose operation type is Entrada instead of Saída.
            varRoleItem = new AuditRole {
                AudRole = "DFE-FORN-ENTRADA",
                AudTitle = "Documento de Retorno Próprio do Fornecedor",
                AudDesc = "O XML do fornecedor está como tipo de operação [Entrada] e não [Saída]",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion

            
            // Auditorias de sucesso 
            #region "Avisos de Sucesso"
            varRoleItem = new AuditRole {
                AudRole = "DOC-AUDIT-SUCESS",
                AudTitle = "Parabéns. Auditoria sem erros",
                AudDesc = "Não foram encontrados erros nos arquivos de DFe na auditoria do Fiscal.io",
                AudType = "E",
                Action01 = "STATUSQUERY",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion


            #region "Auditorias de Diferenças"
            // A second region with the same name as the first sits after the success entry. Its
            // position does not affect lookups because keys are distinct.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-BASEICSN",
                AudTitle = "Base do ICMS Simples Nacional incorreta",
                AudDesc = "O Valor Base do ICMS Simples Nacional escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);


            // Simples Nacional value, pairing with the base role above as VLRICMS pairs with
            // BASEICMS.
            varRoleItem = new AuditRole {
                AudRole = "FISC-ERROR-VLRICSN",
                AudTitle = "Valor do ICMS Simples Nacional incorreto",
                AudDesc = "O Valor do ICMS Simples Nacional escriturado no DFe é diferente da informação no arquivo XML",
                AudType = "E",
                Action01 = "",
                Action02 = ""
            }; varList.Add(varRoleItem);
            #endregion


            
            // The catalog entries never set HelpIdnt. Whatever AuditRole holds by default is what
            // clsDataDocAudit copies into DocAuditGroup.HelpIdnt.
            return varList;
        }
    }
}
