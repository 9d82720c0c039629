/*
 * Scheduled task record stored as master data, keyed by TaskId, whose string fields hold the
 * action, document, channel, run timing, progress and error state. funcIsTimeToRun decides whether
 * the task is due and may write NextRun as a side effect; funcGetTaskStatus turns Finished,
 * HasError, Running and the next or last run time into a Portuguese status label. Both read dates
 * through clsFunction.funcGetDateTime, so the stored strings must be in a form that function
 * parses.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using data.fiscal.io.Models;
using util.fiscal.io;
using System;

namespace data.fiscal.io
{
	#pragma warning disable 1572, 1573
	[StorageClass(Type = enStorageType.Dados_Mestre)]
	public class TaskAction : System.ICloneable
	{
		#region Construtores de Suporte.
		#pragma warning restore 1572, 1573
		public TaskAction GetClone() { return (TaskAction)this.MemberwiseClone(); }
		object System.ICloneable.Clone() { return (TaskAction)this.MemberwiseClone(); }
		#pragma warning disable 1572, 1573
		#endregion

		#region Atributos Padrões.
		[Key]
		[System.ComponentModel.DataAnnotations.Schema.Column(Order = 0)]
		#pragma warning restore 1572, 1573
		public string TaskId { get; set; }
		public string Action { get; set; }
		public string DocType { get; set; }
		public string DocKey { get; set; }
		public string Channel { get; set; }
		public string Machine { get; set; }
		public string Counter { get; set; }
		public string LastRun { get; set; }
		public string NextRun { get; set; }
		public string NextAction { get; set; }
		public string Message { get; set; }
		public string Running { get; set; }
		public string Times { get; set; }
		public string Finished { get; set; }
		public string Frequency { get; set; }
		public string FreqType { get; set; }
		public string CmdStr { get; set; }
		public string SystemAct { get; set; }
		public string Filial { get; set; }
		public string StartPosit { get; set; }
		public string EndPosit { get; set; }
		public string TaskPerc { get; set; }
		public string HasError { get; set; }
		public string WaitMint { get; set; }
		public string BatchNum { get; set; }
		public string WaitCert { get; set; }
		public string DtRecord { get; set; }
		public string ExtSystId { get; set; }
		#endregion

		#region Métodos Adicionais.
		#pragma warning restore 1572, 1573
		public bool funcIsTimeToRun()
		{
			bool lRetorno = true;
			// An empty NextRun is filled with the current local time in yyyy-MM-ddTHH:mm:sszzz
			// form, which changes the object and makes the following check find the task due.
			if (clsFunction.IsEmpty(NextRun))
			{
				NextRun = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
			}
			if (!clsFunction.IsEmpty(NextRun))
			{
				var lRecDateTime = clsFunction.funcGetDateTime(NextRun);
				// The task is due when NextRun is at or before now; only a strictly later time
				// returns false.
				if (lRecDateTime > DateTime.Now)
				{
					lRetorno = false;
				}
			}
			else
			{
				var lRecDate = clsFunction.funcGetDateTime(LastRun);
				var lTotalDias = DateTime.Now.Subtract(lRecDate).TotalDays;
				if (lTotalDias < 1)
				{
					lRetorno = false;
				}
			}
			return lRetorno;
		}

		/// <summary>
		/// Retorna descrição resumida do estado da tarefa.
		/// </summary>
		public string funcGetTaskStatus()
		{
			string lRetorno = string.Empty;
			// NextRun is used when set; otherwise LastRun supplies the date compared with now.
			DateTime lDateNext = DateTime.Now;
			if (!String.IsNullOrEmpty(NextRun))
			{
				lDateNext = clsFunction.funcGetDateTime(NextRun);
			}
			else
			{
				lDateNext = clsFunction.funcGetDateTime(LastRun);
			}
			// Checks run in priority order: Finished beats Running, which beats the date test; for
			// example, Finished and Running both set with HasError empty gives Concluída com
			// sucesso.
			if (!string.IsNullOrEmpty(Finished))
			{
				if (String.IsNullOrEmpty(HasError))
				{
					lRetorno = "Concluída com sucesso";
				}
				else
				{
					lRetorno = "Concluída com restrição";
				}
			}
			else if (!String.IsNullOrEmpty(Running))
			{
				lRetorno = "Em execução";
			}
			else if (lDateNext.CompareTo(DateTime.Now) >= 0)
			{
				lRetorno = "Planejada [Em tempo]";
			}
			else if (lDateNext.CompareTo(DateTime.Now) < 0)
			{
				lRetorno = "Planejada [Em atraso]";
			}
			return lRetorno;
		}
		#endregion
	}
}
