/*
 * Master-data row keyed by the string atoCode, with atoDesc, atoActList and atoParType stored as
 * plain strings and no parsing of their contents.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;

namespace data.fiscal.io.Models
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class AuthObject : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		/// <summary>
		/// GetClone returns a shallow copy typed as AuthObject, and the explicit ICloneable.Clone
		/// returns the same kind of copy as object.
		/// </summary>
		public AuthObject GetClone() { return (AuthObject)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (AuthObject)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		#pragma warning restore 1572, 1573
		[Key]
		public string atoCode { get; set; }
		public string atoDesc { get; set; }
		public string atoActList { get; set; }
		public string atoParType { get; set; }
		#endregion
	}
}
