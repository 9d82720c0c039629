/*
 * Holds one state record keyed by Code, with Sigla and Nome. GetClone and ICloneable.Clone both
 * return a shallow MemberwiseClone, which fully separates the copies because every property is a
 * string.
 */
using Dapper;
using iAnywhere.Data.SQLAnywhere;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;

namespace data.fiscal.io
{
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class Estado : ICloneable
	{
		[Key, ColumnAttribute(Order = 0)]
		public string Code { get; set; }
		public string Sigla { get; set; }
		public string Nome { get; set; }

		public Estado GetClone()
		{
			return (Estado)MemberwiseClone();
		}

		object ICloneable.Clone()
		{
			return (Estado)MemberwiseClone();
		}
	}
}
