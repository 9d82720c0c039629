/*
 * Tag entry kept as master data and marked with LogClass, identified by Code, with Nome, Color and
 * Synced; each property carries a Portuguese Description.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;
using data.fiscal.io.Models;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	[LogClass]
	[Description("Etiqueta")]
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class Tag : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		public Tag GetClone() { return (Tag)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (Tag)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		[Key]
		[Description("Código")]
		#pragma warning restore 1572, 1573
		public string Code { get; set; }
		#pragma warning disable 1572, 1573
		[Description("Nome")]
		public string Nome { get; set; }
		[Description("Cor")]
		public string Color { get; set; }
		/// <summary>
		/// Synced is a string rather than a bool, so its accepted values are whatever callers
		/// write.
		/// </summary>
		[Description("Sincronizado")]
		public string Synced { get; set; }
		#endregion
	}
}
