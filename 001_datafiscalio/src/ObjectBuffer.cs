using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace data.fiscal.io
{
	/// <summary>
	/// Objeto armazenar as configurações de classes carregadas de banco de dados de memória.
	/// </summary>
	public class ObjItemBuffer
	{
		public string ObjName { get; set; }
		public string ObjDesc { get; set; }
		public bool IsLogClass { get; set; }
		public bool InCaseOfBuffer { get; set; }
		public bool InsertOnlyInLogUser { get; set; }
		public int LogFieldCount { get; set; }
		public int EvtFieldCount { get; set; }
		public int LogUserCount { get; set; }
		public string StorageType { get; set; }
		public ConcurrentBag<ObjFieldBuffer> Fields { get; set; }

		public ObjItemBuffer()
		{
			Fields = new ConcurrentBag<ObjFieldBuffer>();
		}

		/// <summary>
		/// Retorna os campos em ordem original ou ordem customizada.
		/// </summary>
		/// <param name="pCustomOrder">Objeto para customização de ordem.</param>
		/// <returns>Campos ordenados conforme configuração original ou customizada.</returns>
		public System.Collections.Generic.List<ObjFieldBuffer> funcGetOrderedFields(System.Func<ObjFieldBuffer, object> pCustomOrder = null)
		{
			// Snapshot taken first so the ordering runs over a fixed copy while other threads may
			// still add fields to the bag.
			ObjFieldBuffer[] array = Fields.ToArray();
			if (pCustomOrder == null)
			{
				// Fields without a DisplayAttribute, or with no Order set, sort last via
				// int.MaxValue; OrderBy is stable, so ties keep the bag's enumeration order, which
				// is not insertion order.
				return array.OrderBy((ObjFieldBuffer f) => f.Property.GetCustomAttribute<DisplayAttribute>()?.GetOrder() ?? int.MaxValue).ToList();
			}
			// The caller's selector fully replaces the DisplayAttribute ordering.
			return array.OrderBy(pCustomOrder).ToList();
		}
	}

	/// <summary>
	/// Objeto armazenar as configurações de campos de classes carregadas de banco de dados de memória.
	/// </summary>
	public class ObjFieldBuffer
	{
		public string Name { get; set; }
		public bool IsKey { get; set; }
		public string Description { get; set; }
		public bool IsAppField { get; set; }
		public bool IsLogField { get; set; }
		public bool IsEvtField { get; set; }
		public bool IsLogUser { get; set; }
		public PropertyInfo Property { get; set; }
	}

}
