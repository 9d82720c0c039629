using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io.Models.Comex
{
	/// <summary>
	/// Export deadline rule: days to the deadline and days of warning before it, for an NCM list,
	/// a state and a report scope; "*" in a key field matches any.
	/// </summary>
	[Description("Comex : Prazos")]
	[StorageClass(Type = enStorageType.Dados_Siscomex)]
	public class ComexDeadLine : ICloneable
	{
		[Key]
		[Column(Order = 0)]
		[Description("NCM")]
		public string NCM { get; set; }
		[Key]
		[Column(Order = 1)]
		[Description("Estado")]
		public string State { get; set; }
		[Key]
		[Column(Order = 2)]
		[Description("Escopo")]
		public string Scope { get; set; }
		[Description("Prazo")]
		public string DeadLine { get; set; }
		[Description("Aviso")]
		public string Warning { get; set; }

		public ComexDeadLine GetClone() { return (ComexDeadLine)this.MemberwiseClone(); }
		object ICloneable.Clone() { return (ComexDeadLine)this.MemberwiseClone(); }
	}
}
