/*
 * Change record held in temporary storage: it names an object, three key slots, the action and
 * field, the old and new values, and the email, machine, profile, time and service tied to the
 * change, all as strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Concurrent;

namespace data.fiscal.io.Models
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Temporarios)]
	public class ObjectChange : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		public ObjectChange GetClone() { return (ObjectChange)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (ObjectChange)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		#pragma warning restore 1572, 1573
		/// <summary>
		/// ucGuid and ucObject both carry [Key] with Column Order 0, so together they form the
		/// entity key.
		/// </summary>
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		public string ucGuid { get; set; }
		#pragma warning disable 1572, 1573
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		public string ucObject { get; set; }
		public string ucObjKey01 { get; set; }
		public string ucObjKey02 { get; set; }
		public string ucObjKey03 { get; set; }
		public string ucObjAction { get; set; }
		public string ucObjField { get; set; }
		public string ucOldValue { get; set; }
		public string ucNewValue { get; set; }
		public string ucEmail { get; set; }
		public string ucMachine { get; set; }
		public string ucProfile { get; set; }
		/// <summary>
		/// ucDtTime is a string, so its format is whatever the writer stores; nothing here parses
		/// it.
		/// </summary>
		public string ucDtTime { get; set; }
		public string ucService { get; set; }
		#endregion
	}
}
