/*
 * Same Code and Value shape as Parameter but without logging, description or storage attributes;
 * Code is the only key and the explicit constructor takes no arguments.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	public class Parameter_Old01
	{
		#pragma warning restore 1572, 1573
		public Parameter_Old01() { }

		#region Atributos Padrões.
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		#pragma warning restore 1572, 1573
		public string Code { get; set; }
		#pragma warning disable 1572, 1573
		public string Value { get; set; }
		#endregion
	}
}
