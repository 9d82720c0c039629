/*
 * Software entry kept as master data, keyed by SoftId, a property name Product also carries, with
 * SoftDesc, SoftExtId, SoftTrial and DataSync stored as strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;
using data.fiscal.io.Models;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class Software : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		/// <summary>
		/// Shallow MemberwiseClone copy; all five properties are strings, so the copy is
		/// independent for reassignment.
		/// </summary>
		public Software GetClone() { return (Software)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (Software)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		#pragma warning restore 1572, 1573
		public string SoftId { get; set; }
		public string SoftDesc { get; set; }
		public string SoftExtId { get; set; }
		public string SoftTrial { get; set; }
		public string DataSync { get; set; }
		#endregion
	}
}
