/*
 * Partner record stored as master data, keyed by the single string ID and carrying a long list of
 * descriptive fields. Every property is a string, so nothing here parses, validates or formats a
 * value and any conversion belongs to the caller.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;
using data.fiscal.io.Models;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class Partner : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		/// <summary>
		/// Both clone members return MemberwiseClone, a shallow copy; with only string properties,
		/// changing a field on the copy never alters the original.
		/// </summary>
		public Partner GetClone() { return (Partner)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (Partner)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		/// <summary>
		/// ID alone is the key, so two records with equal content but different IDs are separate
		/// entities.
		/// </summary>
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		#pragma warning restore 1572, 1573
		public string ID { get; set; }
		public string Name { get; set; }
		public string NmFant { get; set; }
		public string Lograd { get; set; }
		public string Numero { get; set; }
		public string Complt { get; set; }
		public string Bairro { get; set; }
		public string CodMun { get; set; }
		public string DesMun { get; set; }
		public string CodCep { get; set; }
		public string CodUf { get; set; }
		public string FoneNum { get; set; }
		public string InscEst { get; set; }
		public string CodCnae { get; set; }
		public string RegApur { get; set; }
		public string CodISuf { get; set; }
		public string CodIMun { get; set; }
		public string dIniAtiv { get; set; }
		public string dUltSit { get; set; }
		public string dBaixa { get; set; }
		public string IEUnica { get; set; }
		public string IEAtual { get; set; }
		public string indCredNFe { get; set; }
		public string indCredCTe { get; set; }
		public string CodSit { get; set; }
		public string DatCons { get; set; }
		public string HorCons { get; set; }
		public string DatUpdt { get; set; }
		public string HorUpdt { get; set; }
		public string SrcCert { get; set; }
		public string SrcDFe { get; set; }
		public string SrcCons { get; set; }
		/// <summary>
		/// Email, EmailCert and EmailSetted are three independent strings; nothing in this class
		/// keeps them in step.
		/// </summary>
		public string Email { get; set; }
		public string EmailCert { get; set; }
		public string EmailSetted { get; set; }
		#endregion
	}
}
