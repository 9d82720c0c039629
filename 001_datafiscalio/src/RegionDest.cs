/*
 * Master-data row keyed by REGION then WBSIDN, plus a WBSAUT value; WBSIDN and WBSAUT share names
 * with two of the three key columns of WebService, and WBSENV is absent here.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;
using data.fiscal.io.Models;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class RegionDest : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		public RegionDest GetClone() { return (RegionDest)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (RegionDest)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		/// <summary>
		/// Column Order 0 and 1 put REGION before WBSIDN in the composite key, so one REGION can
		/// map to several WBSIDN values.
		/// </summary>
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		#pragma warning restore 1572, 1573
		public string REGION { get; set; }
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 1)]
		#pragma warning disable 1572, 1573
		public string WBSIDN { get; set; }
		public string WBSAUT { get; set; }
		#endregion
	}
}
