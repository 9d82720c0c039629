/*
 * Reads and writes audit findings for fiscal documents, keyed by document id, document part and
 * audit role, through the filter helpers of clsAbsDataAccess. The item and group read paths run
 * raw SQL. They then fill title, description, actions and help id from the in-memory catalog of
 * clsDataAuditRole, matched on AudRole. Inserts assign a new upper-case GUID as AudId, and inserts
 * and updates zero-pad LinePos to ten characters. Every value concatenated into SQL here first
 * passes through funcSqlValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


using Dapper;

using util.fiscal.io;
using data.fiscal.io.entity;




namespace data.fiscal.io {
    public class clsDataDocAudit : clsAbsDataAccess<DocAudit> {

        /// <summary>
        //  Obtem um item por sua chave
        /// </summary>
        public async Task<DocAudit> funcGetItemByKeyAsync(string pValId) {
            // The id is quoted after funcSqlValue doubles its single quotes. FirstOrDefault
            // returns null when no row matches.
            string varFilter = "AudId = '" + funcSqlValue(pValId) + "'";

            return (await this.funcGetByFilterAsync(varFilter, varSqlOrder)).FirstOrDefault();
        }


        /// <summary>
        //   Obtem a lista 
        /// </summary>
        public async Task<List<DocAudit>> funcGetListByDocAsync(string pDocId) {
            string varFilter = "DocId = '" + funcSqlValue(pDocId) + "'";

            // Rows come back ordered by varSqlOrder (ObjType, ObjIdnt), not by LinePos.
            return (await this.funcGetByFilterAsync(varFilter, varSqlOrder));
        }


        /// <summary>
        //   Obtem a lista agrupada da auditoria do doc
        /// </summary>
        public async Task<List<DocAuditItem>> funcGetListByAuditGroupAsync(DocAuditGroup pclsAuditGroup) {
            // A new clsDataAuditRole is cheap to create: its catalog is static, so it is built
            // once per process, not once per call.
            clsDataAuditRole varclsDataAuditRole = new clsDataAuditRole();


            string sql = "Select * from  DocAudit ";
            sql = sql + " WHERE DocId = '" + funcSqlValue(pclsAuditGroup.DocId) + "'";
            sql = sql + " AND DocPart = '" + funcSqlValue(pclsAuditGroup.DocPart) + "'";
            sql = sql + " AND AudRole = '" + funcSqlValue(pclsAuditGroup.AudRole) + "'";
            // LinePos is text, but inserts pad it to ten digits, so text order equals numeric
            // order. For example, "0000000007" sorts before "0000000012", whereas "7" would sort
            // after "12".
            sql = sql + " ORDER BY LinePos, DocKey";


            List<DocAuditItem> dbDocAuditItemList = await this.funcAbsGetByFullSqlWithTypeAsync<DocAuditItem>(sql);


            //  Atualiza o titulo do erro das auditorias
            AuditRole varclsAuditRole = new AuditRole();
            foreach (DocAuditItem docAuditItem in dbDocAuditItemList) {
                // The catalog is searched again only when clsFunction.IsEqual reports a key
                // different from the last one fetched. Since the query filters on a single
                // AudRole, usually one lookup serves every row.
                if (!clsFunction.IsEqual(varclsAuditRole.AudRole, docAuditItem.AudRole)) {
                    varclsAuditRole = varclsDataAuditRole.funcGetItemByKey(docAuditItem.AudRole);
                }

                // A stored AudRole missing from the catalog makes funcGetItemByKey return null.
                // Every role written to DocAudit must therefore exist in clsDataAuditRole.
                docAuditItem.AudTitle = varclsAuditRole.AudTitle;
                docAuditItem.AudRole = varclsAuditRole.AudRole;
            }


            return dbDocAuditItemList;
        }


        /// <summary>
        //   Obtem uma lista agrupada das auditorias do documento
        /// </summary>
        public async Task<List<DocAuditGroup>> funcGetGroupListByDocAsync(DocFiscal pclsDocFisc) {
            clsDataAuditRole varclsDataAuditRole = new clsDataAuditRole();


            // Counts rows per docid, docpart, audrole and statype into StTotal. Each returned
            // group is one of these combinations.
            string sql = "Select docid, docpart, audrole, statype, count(*) as StTotal ";
            sql = sql + "from docaudit where DocId = '" + funcSqlValue(pclsDocFisc.DocId) + "'";
            sql = sql + "group by docid, docpart, audrole, statype";


            List<DocAuditGroup> dbDocAuditGroupList = await this.funcAbsGetByFullSqlWithTypeAsync<DocAuditGroup>(sql);


            //  Atualiza o titulo do erro das auditorias
            AuditRole varclsAuditRole;
            foreach (DocAuditGroup docAuditGroup in dbDocAuditGroupList) {
                varclsAuditRole = varclsDataAuditRole.funcGetItemByKey(docAuditGroup.AudRole);
                // Filial is not part of the grouped query, so it is copied from the document
                // passed in.
                docAuditGroup.Filial = pclsDocFisc.Filial;


                docAuditGroup.AudTitle = varclsAuditRole.AudTitle;
                docAuditGroup.AudDesc = varclsAuditRole.AudDesc;
                docAuditGroup.Action01 = varclsAuditRole.Action01;
                docAuditGroup.Action02 = varclsAuditRole.Action02;
                docAuditGroup.HelpIdnt = varclsAuditRole.HelpIdnt;
            }


            return dbDocAuditGroupList;
        }


        /// <summary>
        //   Obtem uma lista agrupada das auditorias do documento
        /// </summary>
        public async Task<List<DocAuditGroup>> funcGetGroupListByDocAsync(string pDocId, string pFilial) {
            // Same grouping as the overload above, for callers that hold only the id and the
            // filial instead of a DocFiscal.
            clsDataAuditRole varclsDataAuditRole = new clsDataAuditRole();


            string sql = "Select docid, docpart, audrole, statype, count(*) as StTotal ";
            sql = sql + "from docaudit where DocId = '" + funcSqlValue(pDocId) + "'";
            sql = sql + "group by docid, docpart, audrole, statype";


            List<DocAuditGroup> dbDocAuditGroupList = await this.funcAbsGetByFullSqlWithTypeAsync<DocAuditGroup>(sql);


            //  Atualiza o titulo do erro das auditorias
            AuditRole varclsAuditRole;
            foreach (DocAuditGroup docAuditGroup in dbDocAuditGroupList) {
                varclsAuditRole = varclsDataAuditRole.funcGetItemByKey(docAuditGroup.AudRole);
                docAuditGroup.Filial = pFilial;


                docAuditGroup.AudTitle = varclsAuditRole.AudTitle;
                docAuditGroup.AudDesc = varclsAuditRole.AudDesc;
                docAuditGroup.Action01 = varclsAuditRole.Action01;
                docAuditGroup.Action02 = varclsAuditRole.Action02;
                docAuditGroup.HelpIdnt = varclsAuditRole.HelpIdnt;
            }


            return dbDocAuditGroupList;
        }


        /// <summary>
        //  Insere um Objeto
        /// </summary>
        public async Task<DocAudit> funcInsertAsync(DocAudit pObject) {
            //  Gera o ID da auditoria
            pObject.AudId = System.Guid.NewGuid().ToString().ToUpper();
            // For example, "42" becomes "0000000042". Values of ten or more characters are left
            // unchanged, and a null LinePos throws here before anything is written.
            pObject.LinePos = pObject.LinePos.PadLeft(10, '0');


            await this.funcInsertByObjectAsync(pObject);


            return pObject;
        }


        /// <summary>
        //  Altera o Objeto
        /// </summary>
        public async Task<DocAudit> funcUpdateAsync(DocAudit pObject) {
            // The same padding as on insert, so updated rows keep sorting numerically with
            // inserted ones.
            pObject.LinePos = pObject.LinePos.PadLeft(10, '0');
            

            await this.funcUpdateByObjectAsync(pObject);
            return pObject;
        }


        /// <summary>
        /// Deleta um Objeto
        /// </summary>
        public async Task<int> funcDeleteAsync(DocAudit pObject) {
            return await this.funcDeleteByObjectAsync(pObject);
        }


        /// <summary>
        /// Deleta um Objeto
        /// </summary>
        public async Task<int> funcDeleteByDocIdObjPartAsync(string pDocId, string pObjPart) {
            string varSql = @"DocId = '" + funcSqlValue(pDocId) + "'";
            // Removes only the findings of one part of the document; funcDeleteByDocIdAsync below
            // removes all of them.
            varSql = varSql + "AND DocPart = '" + funcSqlValue(pObjPart) + "'";


            return await this.funcDeleteByFilterAsync(varSql);
        }


        /// <summary>
        /// Deleta um Objeto
        /// </summary>
        public async Task<int> funcDeleteByDocIdAsync(string pDocId) {
            string varSql = @"DocId = '" + funcSqlValue(pDocId) + "'";
            return await this.funcDeleteByFilterAsync(varSql);
        }


        /// <summary>
        //   Totaliza os itens
        /// </summary>
        public async Task<long> funcGetTotalAsync(List<DocFiscal> pDocFiscalList) {
            // An empty list returns 0 without a database call. Otherwise the distinct ids go into
            // one IN filter, so duplicate documents count once.
            if (pDocFiscalList.Count <= 0) return 0;


            List<string> varCodeList = pDocFiscalList.Select(r => r.DocId).Distinct().ToList();
            string varFilter = funcGetSqlIn("docid", varCodeList);


            return await this.funcGetAbsTotalAsync(varFilter);
        }


        /// <summary>
        //   Exclui as auditorias dos documentos
        /// </summary>
        public async Task<long> funcReleaseAsync(List<DocFiscal> pDocFiscalList) {
            if (pDocFiscalList.Count <= 0) return 0;


            // Deletes every audit row of the listed documents in one filter. The returned count is
            // whatever funcDeleteByFilterAsync reports.
            List<string> varCodeList = pDocFiscalList.Select(r => r.DocId).Distinct().ToList();
            string varFilter = funcGetSqlIn("docid", varCodeList);


            return await this.funcDeleteByFilterAsync(varFilter);
        }


        /// <summary>
        //   Escapa o valor para uso entre aspas simples no SQL
        /// </summary>
        private static string funcSqlValue(object pValue) {
            // For example, O'Neil becomes O''Neil, so the value stays inside its SQL quotes. A
            // null returns null, and concatenating null into the filter yields an empty string,
            // e.g. DocId = ''.
            return (pValue == null ? null : pValue.ToString().Replace("'", "''"));
        }


        //  Variaveis de Trabalho
        private string varSqlOrder = "ObjType, ObjIdnt";
    }
}
