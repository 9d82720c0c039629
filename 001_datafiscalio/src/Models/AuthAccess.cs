/*
 * Holds one access row as master data: the string key ahaId plus ahaObject, ahaProfile, ahaActList
 * and ahaObjList, each a single string that this class never splits. GetClone and ICloneable.Clone
 * both return a shallow MemberwiseClone copy.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;
using System;

namespace data.fiscal.io.Models
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class AuthAccess : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		public AuthAccess GetClone() { return (AuthAccess)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (AuthAccess)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		#pragma warning restore 1572, 1573
		/// <summary>
		/// Only ahaId carries [Key], so the key alone does not make object and profile pairs
		/// unique.
		/// </summary>
		[Key]
		public string ahaId { get; set; }
		public string ahaObject { get; set; }
		public string ahaProfile { get; set; }
		public string ahaActList { get; set; }
		public string ahaObjList { get; set; }
		#endregion
	}
}
