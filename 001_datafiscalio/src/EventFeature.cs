/*
 * Declares storage shapes for fiscal events and feature records. Event is keyed by Chave, tpEvento
 * and nSeqEvento together, with its AppField-marked properties set apart from the event's own
 * data. Event790700 widens that key with nDue, nItem and nItemDue, so many item rows can share one
 * event. Event790700_Old01 keeps nItemDue outside the key and carries no StorageClass. Feature
 * ties a Profile to a FeatId, and FeatureProduct ties a FeatId to a ProdId, and both carry a
 * SoftId.
 */
using Dapper;
using iAnywhere.Data.SQLAnywhere;
using MySql.Data.MySqlClient;
using System;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Npgsql;
using System.Data.SQLite;
using FirebirdSql.Data.FirebirdClient;
using Sap.Data.Hana;
using Oracle.ManagedDataAccess.Client;
using static util.fiscal.io.clsExecSQL;

namespace data.fiscal.io
{
	[StorageClass(Type = enStorageType.Documentos_Fiscais)]
	public class Event : ICloneable
	{
		/// <summary>
		/// Order 0 to 2 fixes each part's position in the composite key. Two rows clash only when
		/// Chave, tpEvento and nSeqEvento all match, so the same Chave and tpEvento with nSeqEvento
		/// "1" and "2" make two rows.
		/// </summary>
		[Key, ColumnAttribute(Order = 0)]
		public string Chave { get; set; }
		[Key, ColumnAttribute(Order = 1)]
		public string tpEvento { get; set; }
		[Key, ColumnAttribute(Order = 2)]
		public string nSeqEvento { get; set; }
		public string DtEmi { get; set; }
		public string HrEmi { get; set; }
		public string xEvento { get; set; }
		public string tpAmb { get; set; }
		public string DtAut { get; set; }
		public string HrAut { get; set; }
		public string Protc { get; set; }
		public string cStat { get; set; }
		public string xMotivo { get; set; }
		public string Cnpj { get; set; }
		public string cOrgao { get; set; }
		public string xJust { get; set; }
		public string xObs { get; set; }
		public string Version { get; set; }
		public string NSUGov { get; set; }
		/// <summary>
		/// AppField sits on ProtRef and on the source, load-time, stat-time, Email, Machine, Agent
		/// and Synced fields, not on the event data beside them.
		/// </summary>
		[AppField]
		public string ProtRef { get; set; }
		public string PINe { get; set; }
		public string dtVistoria { get; set; }
		public string hrVistoria { get; set; }
		public string locVistoria { get; set; }
		public string postoVistoria { get; set; }
		[AppField]
		public string DFeSource { get; set; }
		[AppField]
		public string DFeDtLoad { get; set; }
		[AppField]
		public string DFeHrLoad { get; set; }
		[AppField]
		public string XmlSource { get; set; }
		[AppField]
		public string XmlDtLoad { get; set; }
		[AppField]
		public string XmlHrLoad { get; set; }
		[AppField]
		public string DFeDtStat { get; set; }
		[AppField]
		public string DFeHrStat { get; set; }
		[AppField]
		public string Email { get; set; }
		[AppField]
		public string Machine { get; set; }
		[AppField]
		public string Agent { get; set; }
		[AppField]
		public string Synced { get; set; }

		/// <summary>
		/// Shallow copy via MemberwiseClone. Every property is a string, so editing the clone
		/// leaves the original untouched. Feature and FeatureProduct repeat this pattern.
		/// </summary>
		public Event GetClone()
		{
			return (Event)MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return (Event)MemberwiseClone();
		}
	}

	[StorageClass(Type = enStorageType.Documentos_Fiscais)]
	public class Event790700
	{
		[Key, ColumnAttribute(Order = 0)]
		public string Chave { get; set; }
		[Key, ColumnAttribute(Order = 1)]
		public string tpEvento { get; set; }
		[Key, ColumnAttribute(Order = 2)]
		public string nSeqEvento { get; set; }
		/// <summary>
		/// nDue, nItem and nItemDue extend the event key with Order 3 to 5, so a row is unique only
		/// for the full six-part combination.
		/// </summary>
		[Key, ColumnAttribute(Order = 3)]
		public string nDue { get; set; }
		[Key, ColumnAttribute(Order = 4)]
		public string nItem { get; set; }
		[Key, ColumnAttribute(Order = 5)]
		public string nItemDue { get; set; }
		public string qItem { get; set; }
		public string dtEmbarque { get; set; }
		public string hrEmbarque { get; set; }
		public string dtAverbacao { get; set; }
		public string hrAverbacao { get; set; }
		public string motAlteracao { get; set; }
	}

	/// <summary>
	/// Same fields as Event790700 but with a five-part key ending at nItem, so two rows differing
	/// only in nItemDue would share a key. It carries no StorageClass attribute.
	/// </summary>
	public class Event790700_Old01
	{
		[Key, ColumnAttribute(Order = 0)]
		public string Chave { get; set; }
		[Key, ColumnAttribute(Order = 1)]
		public string tpEvento { get; set; }
		[Key, ColumnAttribute(Order = 2)]
		public string nSeqEvento { get; set; }
		[Key, ColumnAttribute(Order = 3)]
		public string nDue { get; set; }
		[Key, ColumnAttribute(Order = 4)]
		public string nItem { get; set; }
		public string nItemDue { get; set; }
		public string qItem { get; set; }
		public string dtEmbarque { get; set; }
		public string hrEmbarque { get; set; }
		public string dtAverbacao { get; set; }
		public string hrAverbacao { get; set; }
		public string motAlteracao { get; set; }
	}

	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class Feature : ICloneable
	{
		/// <summary>
		/// Profile and FeatId form the key, so one FeatId can appear once for each Profile.
		/// </summary>
		[Key, Column(Order = 0)]
		public string Profile { get; set; }

		[Key, Column(Order = 1)]
		public string FeatId { get; set; }

		public string FeatDescFunc { get; set; }

		public string FeatDescTecn { get; set; }

		public string FeatLongText { get; set; }

		public string FeatExtId { get; set; }

		public string FeatType { get; set; }

		public string SoftId { get; set; }

		public Feature GetClone()
		{
			return (Feature)MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return (Feature)MemberwiseClone();
		}
	}

	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class FeatureProduct : ICloneable
	{
		[Key, ColumnAttribute(Order = 0)]
		public string FeatId { get; set; }

		[Key, ColumnAttribute(Order = 1)]
		public string ProdId { get; set; }

		/// <summary>
		/// Not part of the key, so each FeatId and ProdId pair holds a single SoftId.
		/// </summary>
		public string SoftId { get; set; }

		public FeatureProduct GetClone()
		{
			return (FeatureProduct)MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return (FeatureProduct)MemberwiseClone();
		}
	}
}
