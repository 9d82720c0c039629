using System;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io.Models;

namespace data.fiscal.io
{
    /// <summary>
    /// Sequential number counters, one row per key, with the value stored as text.
    /// </summary>
    public class clsDataObjNum : clsAbsDataAccess<ObjNum>
    {
        /// <summary>
        /// Obtêm o próximo ID para o Objeto passado como parametro
        /// </summary>
        /// <param name="pStrKey">Chave identificadora do controle sequencial</param>
        /// <returns>Retorna a proxima chave disponível</returns>
        public async Task<string> funcGetNextIdAsync(string pStrKey)
        {
            // The "strkey-" prefix and lowercasing keep these counters apart from the type-name
            // counters of the other overload.
            string varObjId = $"strkey-{pStrKey.ToLower()}";
            string varSqlStr = $"ObjId = '{varObjId.Replace("'", "''")}'";
         
            var varLst = await this.funcGetByFilterAsync(varSqlStr);
            ObjNum varObject = varLst.FirstOrDefault();
            // A new key starts at "1". Reading and then writing is not atomic, so two callers at
            // the same time can get the same number.
            if (varObject == null)
            {
                varObject = new ObjNum()
                {
                    ObjId = varObjId,
                    ObjVal = "1"
                };
                await this.funcInsertByObjectAsync(varObject);
            }
            else
            {
                // ObjVal must hold a number; other text makes Convert throw. For example, "41" is
                // stored back as "42" and returned.
                long varAux = Convert.ToInt64(varObject.ObjVal);
                varObject.ObjVal = (varAux + 1).ToString();
                await this.funcUpdateByObjectAsync(varObject);
            }

            return varObject.ObjVal.ToString();
        }

        /// <summary>
        /// Obtêm o próximo ID para o Objeto passado como parametro
        /// </summary>
        /// <param name="pObjType">Tipo de Classe Marcada com TableAttribute</param>
        /// <returns>Retorna a proxima chave disponível</returns>
        public async Task<string> funcGetNextIdAsync(Type pObjType)
        {
            // The counter key is the lowercased short type name, so types with the same name share
            // one sequence.
            string varSqlStr = $"ObjId = '{pObjType.Name.ToLower()}'";

            var varLst = await this.funcGetByFilterAsync(varSqlStr);
            ObjNum varObject = varLst.FirstOrDefault();
            if (varObject == null)
            {
                varObject = new ObjNum()
                {
                    ObjId = pObjType.Name.ToLower(),
                    ObjVal = "1"
                };
                await this.funcInsertByObjectAsync(varObject);
            }
            else
            {
                long varAux = Convert.ToInt64(varObject.ObjVal);
                varObject.ObjVal = (varAux + 1).ToString();
                await this.funcUpdateByObjectAsync(varObject);
            }

            return varObject.ObjVal.ToString();
        }
    }
}
