/*
 * Web service entry kept as master data under a three-part key, WBSIDN, WBSENV and WBSAUT in
 * Column orders 0 to 2, with the remaining WBS-prefixed fields, PROTOC and BYWAPI stored as plain
 * strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;
using data.fiscal.io.Models;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class WebService : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		public WebService GetClone() { return (WebService)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (WebService)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		#pragma warning restore 1572, 1573
		/// <summary>
		/// All three keys together identify a row, so one WBSIDN can appear under several WBSENV
		/// and WBSAUT combinations; RegionDest carries WBSIDN and WBSAUT but not WBSENV.
		/// </summary>
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		public string WBSIDN {get; set;}
		#pragma warning disable 1572, 1573
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
		public string WBSENV {get; set;}
		#pragma warning disable 1572, 1573
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 2)]
		public string WBSAUT {get; set;}
		public string WBSADR {get; set;}
		public string WBSVRS {get; set;}
		public string WBSACT {get; set;}
		public string WBSOAP {get; set;}
		public string WBSTAG {get; set;}
		public string PROTOC {get; set;}
		public string BYWAPI {get; set;}
		#endregion
	}
}
