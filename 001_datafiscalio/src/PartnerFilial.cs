using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
	/// <summary>
	/// A branch that a partner serves; partner plus branch is the key.
	/// </summary>
	[Description("Parceiro : Filiais")]
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class PartnerFilial : ICloneable
	{
		[Key]
		[Column(Order = 0)]
		[Description("Parceiro")]
		public string Partner { get; set; }
		[Key]
		[Column(Order = 1)]
		[Description("Filial")]
		public string Filial { get; set; }

		public PartnerFilial GetClone() { return (PartnerFilial)this.MemberwiseClone(); }
		object ICloneable.Clone() { return (PartnerFilial)this.MemberwiseClone(); }
	}
}
