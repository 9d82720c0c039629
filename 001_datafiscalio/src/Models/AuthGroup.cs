/*
 * Links a profile value to a user email as master data, keyed only by upfId. Both clone members
 * return a shallow MemberwiseClone; since every property is a string, reassigning a field on the
 * copy leaves the original unchanged.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;

namespace data.fiscal.io.Models
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class AuthGroup : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		public AuthGroup GetClone() { return (AuthGroup)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (AuthGroup)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		#pragma warning restore 1572, 1573
		[Key]
		public string upfId { get; set; }
		public string upfProfile { get; set; }
		public string upfUserEmail { get; set; }
		#endregion
	}
}
