/*
 * Describes one referral e-mail address stored as master data, keyed by the address alone;
 * GetClone and ICloneable.Clone both return a shallow memberwise copy of it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
	/// <summary>
	/// A referral e-mail address; the address is the key.
	/// </summary>
	[Description("Indicação : E-mails")]
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class ReferralEmail : ICloneable
	{
		[Key]
		[Column(Order = 0)]
		[Description("E-mail")]
		public string Email { get; set; }

		public ReferralEmail GetClone() { return (ReferralEmail)this.MemberwiseClone(); }
		object ICloneable.Clone() { return (ReferralEmail)this.MemberwiseClone(); }
	}
}
