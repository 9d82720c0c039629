/*
 * Master-data pair with ObjId as its only key and ObjVal as the stored value, both strings; unlike
 * most entities here it has no clone methods.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;
using System.Data.SqlClient;
using data.fiscal.io.Models;
using Dapper;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class ObjNum
	{
		#region Atributos Padrões.
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		#pragma warning restore 1572, 1573
		public string ObjId { get; set; }
		public string ObjVal { get; set; }
		#endregion
	}
}
