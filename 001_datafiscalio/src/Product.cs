/*
 * Product entry stored as master data under a two-part key, Profile first and ProdId second, with
 * ProdDesc, ProdExtId, ProdHtmlHeader, ProdType and a SoftId that shares its name with the key of
 * Software.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;
using data.fiscal.io.Models;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class Product : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		public Product GetClone() { return (Product)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (Product)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		/// <summary>
		/// Profile has Column Order 0 and ProdId Order 1, so the same ProdId may appear once for
		/// each Profile.
		/// </summary>
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		#pragma warning restore 1572, 1573
		public string Profile { get; set; }
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
		#pragma warning disable 1572, 1573
		public string ProdId { get; set; }
		public string ProdDesc { get; set; }
		public string ProdExtId { get; set; }
		public string ProdHtmlHeader { get; set; }
		public string ProdType { get; set; }
		public string SoftId { get; set; }
		#endregion
	}
}
