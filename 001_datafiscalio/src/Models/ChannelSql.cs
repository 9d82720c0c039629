/*
 * Row used by clsDataChannelSql, keyed jointly by ID and Tipo, the two values its lookup filters
 * on; SqlStr, Pointer and FormatData are stored as given.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace data.fiscal.io.Models
{
	#pragma warning disable 1572, 1573
	[LogClass]
	[Description("Connect : ChannelSql")]
	public class ChannelSql
	{
		#region Atributos Padrões.
		#pragma warning restore 1572, 1573
		[Key]
		public string ID {get; set;}
		[Key]
		public string Tipo {get; set;}
		public string SqlStr {get; set;}
		public string Pointer {get; set;}
		public string FormatData {get; set;}
		#endregion
	}
}
