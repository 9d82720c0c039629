/*
 * Master-data profile entry made of the key pflId and the text pflDesc, with typed and ICloneable
 * shallow clones.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;

namespace data.fiscal.io.Models
{
	#pragma warning restore 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class AuthProfile : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		/// <summary>
		/// MemberwiseClone copies both string references; strings are immutable, so the copy can be
		/// edited without touching the source.
		/// </summary>
		public AuthProfile GetClone() { return (AuthProfile)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (AuthProfile)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		#pragma warning restore 1572, 1573
		[Key]
		public string pflId { get; set; }
		public string pflDesc { get; set; }
		#endregion
	}
}
