using data.fiscal.io.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io.Handler
{
	/// <summary>
	/// Manipular dados da Classe : ChannelSql.
	/// </summary>
	public class clsDataChannelSql : clsAbsDataAccess<ChannelSql>
	{
		#region Métodos de Manipulação de dados.
		/// <summary>
		/// Retorna uma instância de dados ChannelSql.
		/// </summary>
		/// <param name="pID">Identificador do canal.</param>
		/// <param name="pTypeQuery">Tipo da consulta.</param>
		public async System.Threading.Tasks.Task<data.fiscal.io.Models.ChannelSql> funcGetItemByKeyAndTypeAsync(string pID, string pTypeQuery)
		{
			#region Implementação.
			// Empty ID or type returns null rather than querying.
			if (util.fiscal.io.clsFunction.IsEmpty(pID))
			{
				return null;
			}
			if (util.fiscal.io.clsFunction.IsEmpty(pTypeQuery))
			{
				return null;
			}
			// Values are inlined into the filter text with single quotes doubled, e.g. O'Neil
			// becomes 'O''Neil'.
			var lWhere = $"ID = '{pID.Replace("'", "''")}' AND Tipo = '{pTypeQuery.Replace("'", "''")}'";
			// Returns the first row that matches, or null if none match.
			return (await funcGetByFilterAsync(lWhere)).FirstOrDefault();
			#endregion
		}

		/// <summary>
		/// Retorna instâncias de dados ChannelSql.
		/// </summary>
		/// <param name="pID">Identificador do canal.</param>
		public async System.Threading.Tasks.Task<System.Collections.Generic.List<data.fiscal.io.Models.ChannelSql>> funcGetItemsByIDAsync(string pID)
		{
			#region Implementação.
			// Empty ID returns null, not an empty list; callers must check for null.
			if (util.fiscal.io.clsFunction.IsEmpty(pID))
			{
				return null;
			}
			var lWhere = $"ID = '{pID.Replace("'", "''")}'";
			return await funcGetByFilterAsync(lWhere);
			#endregion
		}

		/// <summary>
		/// Cria uma nova instância de dado ChannelSql.
		/// </summary>
		/// <param name="pObject">Instância de objeto.</param>
		public async System.Threading.Tasks.Task<int> funcInsertAsync(data.fiscal.io.Models.ChannelSql pObject)
		{
			// The second argument is passed as false to the base insert.
			return await base.funcInsertByObjectAsync(pObject, false);
		}

		/// <summary>
		/// Atualiza uma instância de ChannelSql.
		/// </summary>
		/// <param name="pObject">Instância de objeto.</param>
		public async System.Threading.Tasks.Task<int> funcUpdateAsync(data.fiscal.io.Models.ChannelSql pObject)
		{
			return await base.funcUpdateByObjectAsync(pObject);
		}

		/// <summary>
		/// Deleta uma instância de objeto.
		/// </summary>
		/// <param name="pObject">Instância de objeto.</param>
		public async System.Threading.Tasks.Task<int> funcDeleteAsync(data.fiscal.io.Models.ChannelSql pObject)
		{
			return await base.funcDeleteByObjectAsync(pObject);
		}

		/// <summary>
		/// Deleta as instâncias do canal informado.
		/// </summary>
		/// <param name="pChannelSqlID">Identificador do canal.</param>
		public async System.Threading.Tasks.Task<int> funcDeleteByExtSysChannelSQLAsync(string pChannelSqlID)
		{
			// A null ID becomes id = '' and still runs the delete; the column is lower-case here
			// but ID elsewhere.
			var lWhere = $"id = '{pChannelSqlID?.Replace("'", "''")}'";
			return await base.funcDeleteByFilterAsync(lWhere);
		}
		#endregion
	}
}
