/*
 * Stores links between fiscal documents, looked up by the owning document id (DocFisc) or by
 * document key, filial, type, part and status. Inserts and updates first replace empty key fields
 * with "." so that no key column is written null or empty. Filters are built by concatenating
 * values escaped with funcSqlValue, and the base class runs them with an empty sort order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


using Dapper;

using util.fiscal.io;
using data.fiscal.io.entity;



namespace data.fiscal.io {
    public class clsDataDocFiscLink : clsAbsDataAccess<DocFiscLink> {
        /// <summary>
        //   Obtem a lista 
        /// </summary>
        public async Task<List<DocFiscLink>> funcGetListByDocAsync(string pDocId) {
            // The DocFisc column holds the id of the owning document, so this returns every link
            // that document owns.
            string varFilter = "DocFisc = '" + funcSqlValue(pDocId) + "'";


            return (await this.funcGetByFilterAsync(varFilter, varSqlOrder));
        }

        
        /// <summary>
        //   Obtem a lista 
        /// </summary>
        public async Task<List<DocFiscLink>> funcGetListAsync(DocFiscal pclsFisc, string pDocKey, string pDocPart, string pDocStat) {
            // All five conditions are joined with AND, so a link must match key, filial, type,
            // part and status. An empty argument matches only rows stored with "." if it came
            // through funcRefactorPrimaryAndUniqueKey.
            string varFilter = " DocKey  = '" + funcSqlValue(pDocKey) + "'          AND ";
            varFilter = varFilter + " Filial  = '" + funcSqlValue(pclsFisc.Filial) + "'  AND ";
            varFilter = varFilter + " DocType = '" + funcSqlValue(pclsFisc.DocType) + "' AND ";
            varFilter = varFilter + " DocPart = '" + funcSqlValue(pDocPart) + "'         AND ";
            varFilter = varFilter + " DocStat = '" + funcSqlValue(pDocStat) + "' ";


            return (await this.funcGetByFilterAsync(varFilter, varSqlOrder));
        }


        /// <summary>
        //   Obtem o item 
        /// </summary>
        public async Task<DocFiscLink> funcGetItemByDocTypeDocKeyDocPart(DocFiscal pclsFisc, string pDocKey, string pDocPart01, string pDocPart02, string pDocPart03) {
            string varFilter = "DocKey = '" + funcSqlValue(pDocKey) + "'";
            varFilter = varFilter + " AND DocType = '" + funcSqlValue(pclsFisc.DocType) + "'";


            // Monta o filtro da parte
            string varFilterDocParte = string.Empty;
            // Up to three parts go into an OR group and empty ones are skipped. With "A", "", "C"
            // the group becomes DocPart = 'A' OR DocPart = 'C' after the trailing OR is removed.
            if (!clsFunction.IsEmpty(pDocPart01)) {
                varFilterDocParte = varFilterDocParte + " DocPart = '" + funcSqlValue(pDocPart01) + "' OR ";
            }

            if (!clsFunction.IsEmpty(pDocPart02)) {
                varFilterDocParte = varFilterDocParte + " DocPart = '" + funcSqlValue(pDocPart02) + "' OR ";
            }

            if (!clsFunction.IsEmpty(pDocPart03)) {
                varFilterDocParte = varFilterDocParte + " DocPart = '" + funcSqlValue(pDocPart03) + "' OR ";
            }


            // Monta o Filtro Geral
            varFilterDocParte = varFilterDocParte.TrimEnd();
            // clsFunction.funcClearEnd is relied on to drop the last dangling OR. If all three
            // parts are empty, no DocPart condition is added and any part matches.
            varFilterDocParte = clsFunction.funcClearEnd(varFilterDocParte, "OR");
            if (!clsFunction.IsEmpty(varFilterDocParte.Trim())) {
                varFilter = varFilter + " AND ( " + varFilterDocParte + " ) ";
            }


            // varSqlOrder is empty, so when several links match, the one returned depends on the
            // order the database gives.
            return (await this.funcGetByFilterAsync(varFilter, varSqlOrder)).FirstOrDefault();
        }


        /// <summary>
        //  Insere um Objeto
        /// </summary>
        public async Task<DocFiscLink> funcInsertAsync(DocFiscLink pObject) {
            // Preenche chaves vazias
            pObject = this.funcRefactorPrimaryAndUniqueKey(pObject);


            //  Envia para o Insert
            await this.funcInsertByObjectAsync(pObject);


            return pObject;
        }


        /// <summary>
        //  Altera o Objeto
        /// </summary>
        public async Task<DocFiscLink> funcUpdateAsync(DocFiscLink pObject) {
            // Preenche chaves vazias
            pObject = this.funcRefactorPrimaryAndUniqueKey(pObject);
            

            //  Envia para o Update
            await this.funcUpdateByObjectAsync(pObject);
            return pObject;
        }


        /// <summary>
        //  Troca os valores vazios das chaves primárias por um ponto.
        /// </summary>
        private DocFiscLink funcRefactorPrimaryAndUniqueKey(DocFiscLink pObject) {
            // Empty keys become ".", so a later search for an empty DocKey, DocFisc, DocPart or
            // DocStat must look for "." to find these rows.
            pObject.DocKey = (string.IsNullOrEmpty(pObject.DocKey) ? "." : pObject.DocKey);
            pObject.DocFisc = (string.IsNullOrEmpty(pObject.DocFisc) ? "." : pObject.DocFisc);
            pObject.DocPart = (string.IsNullOrEmpty(pObject.DocPart) ? "." : pObject.DocPart);
            pObject.DocStat = (string.IsNullOrEmpty(pObject.DocStat) ? "." : pObject.DocStat);


            return pObject;
        }


        /// <summary>
        /// Deleta um Objeto
        /// </summary>
        public async Task<int> funcDeleteAsync(DocFiscLink pObject) {
            return await this.funcDeleteByObjectAsync(pObject);
        }


        /// <summary>
        /// Deleta um Objeto
        /// </summary>
        public async Task<int> funcDeleteAsyncByDocFisc(string pDocFisc) {
            string varSql = @"DocFisc = '" + funcSqlValue(pDocFisc) + "'";


            return await this.funcDeleteByFilterAsync(varSql);
        }


        /// <summary>
        //   Totaliza os itens
        /// </summary>
        public async Task<long> funcGetTotalAsync(List<DocFiscal> pDocFiscalList) {
            // An empty list returns 0 with no query; otherwise the distinct document ids feed one
            // IN filter on docfisc.
            if (pDocFiscalList.Count <= 0) return 0;


            List<string> varCodeList = pDocFiscalList.Select(r => r.DocId).Distinct().ToList();
            string varFilter = funcGetSqlIn("docfisc", varCodeList);


            return await this.funcGetAbsTotalAsync(varFilter);
        }


        /// <summary>
        //   Exclui os vínculos dos documentos
        /// </summary>
        public async Task<long> funcReleaseAsync(List<DocFiscal> pDocFiscalList) {
            if (pDocFiscalList.Count <= 0) return 0;


            List<string> varCodeList = pDocFiscalList.Select(r => r.DocId).Distinct().ToList();
            // Deletes every link owned by the listed documents in one statement.
            string varFilter = funcGetSqlIn("docfisc", varCodeList);


            return await this.funcDeleteByFilterAsync(varFilter);
        }


        /// <summary>
        //   Escapa o valor para uso entre aspas simples no SQL
        /// </summary>
        private static string funcSqlValue(object pValue) {
            // Doubles single quotes, turning O'Neil into O''Neil. A null stays null and appears as
            // empty text once concatenated into the filter.
            return (pValue == null ? null : pValue.ToString().Replace("'", "''"));
        }


        //  Variaveis de Trabalho
        private string varSqlOrder = "";
    }
}
