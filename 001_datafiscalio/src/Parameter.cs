/*
 * Configuration parameter stored as master data with a Code key and a Value, marked for logging
 * with InsertOnlyInLogUser set and with Value tagged [LogUser]; both properties carry Portuguese
 * descriptions.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;
using data.fiscal.io.Models;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	[LogClass(InsertOnlyInLogUser = true)]
	[Description("Configuração : Parâmetros")]
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class Parameter
	{
		#region Atributos de Suporte.
		#pragma warning restore 1572, 1573
		/// <summary>
		/// Declared explicitly because adding the two-argument constructor removes the implicit
		/// parameterless one that C# would otherwise supply.
		/// </summary>
		public Parameter() { }
		public Parameter(string pCode, string pValue)
		{
			#region Implementação
			Code = pCode;
			Value = pValue;
			#endregion
		}
		#endregion
		
		#region Atributos Padrões.
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		#pragma warning restore 1572, 1573
		[Description("Parâmetro")]
		public string Code { get; set; }
		#pragma warning disable 1572, 1573
		[LogUser]
		[Description("Valor")]
		public string Value { get; set; }
		#endregion
	}
}
