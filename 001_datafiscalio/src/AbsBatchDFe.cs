/*
 * Defines the status codes of a batch-processing lifecycle and protected checks that derived
 * records call with their own status string. The checks classify a status by prefix, by substring
 * or by exact match, and a lookup turns a code into a Portuguese description unless a stored
 * message already exists. Empty input is not handled the same way everywhere: IsNew, HasError,
 * IsPlan and IsOpen return true for it, while IsFinished, IsPlanned and IsRunning return false.
 * clsStatus carries one counter per status code plus grouped totals.
 */
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using data.fiscal.io;
using util.fiscal.io;

using Dapper;

namespace data.fiscal.io
{
    public abstract class AbsBatchDFe
    {
        #region Constants

        /// <summary>
        /// The checks below rely on these spellings: the prefixes PLAN, RUNN and FIN and the
        /// substring ERR. For example, PLANERR counts as both planned and in error.
        /// </summary>
        public const string consStPlanned = "PLANNED";
        public const string consStPlanErr = "PLANERR";
        public const string consStRunning = "RUNNING";
        public const string consStRunnErr = "RUNNERR";
        public const string consStFinished = "FINISHED";
        public const string consStFinRestr = "FINRESTR";
        public const string consStFinError = "FINERROR";
        #endregion Constants

        #region Protected

        /// <summary>IsNew</summary>
        protected bool IsNew(string pId)
        {

            // Only an id that clsFunction.IsEmpty rejects counts as new; any other value, even
            // whitespace that IsEmpty accepts, counts as existing.
            if (clsFunction.IsEmpty(pId))
            {
                return true;
            }
            else
            {
                return false;
            }

        } //IsNew

        /// <summary>IsFinished</summary>
        protected bool IsFinished(string pStatus)
        {
            if (clsFunction.IsEmpty(pStatus))
            {
                return false;
            }
            else if (pStatus.StartsWith("FIN"))
            {
                return true;
            }
            else
            {
                return false;
            }

        } //IsFinished

        /// <summary>HasError</summary>
        protected bool HasError(string pStatus)
        {

            // An empty status counts as an error here, unlike in the prefix checks.
            if (clsFunction.IsEmpty(pStatus))
            {
                return true;
            }
            else if (pStatus.Contains("ERR"))
            {
                return true;
            }
            else
            {
                return false;
            }

        } //HasError

        /// <summary>IsPlanned</summary>
        protected bool IsPlanned(string pStatus)
        {

            if (clsFunction.IsEmpty(pStatus))
            {
                return false;
            }
            else if (pStatus.StartsWith("PLAN"))
            {
                return true;
            }
            else
            {
                return false;
            }
        } //IsPlanned

        /// <summary>IsRunning</summary>
        protected bool IsRunning(string pStatus)
        {
            if (clsFunction.IsEmpty(pStatus))
            {
                return false;
            }
            else if (pStatus.StartsWith("RUNN"))
            {
                return true;
            }
            else
            {
                return false;
            }
        } //IsRunning

        /// <summary>IsPlan</summary>
        protected bool IsPlan(string pStatus)
        {
            // Unlike IsPlanned, an empty status counts as plan here. The later tests are exact and
            // case-sensitive, so "planned" returns false.
            if (clsFunction.IsEmpty(pStatus))
            {
                return true;
            }
            else if (pStatus.Equals(consStPlanned))
            {
                return true;
            }
            else if (pStatus.Equals(consStPlanErr))
            {
                return true;
            }
            else
            {
                return false;
            }
        } //IsPlan

        /// <summary>IsOpen</summary>
        protected bool IsOpen(string pStatus)
        {

            // Open means empty, planned or running, with or without error. Every FIN code and any
            // unknown code returns false.
            if (clsFunction.IsEmpty(pStatus))
            {
                return true;
            }
            else if (pStatus.Equals(consStPlanned))
            {
                return true;
            }
            else if (pStatus.Equals(consStPlanErr))
            {
                return true;
            }
            else if (pStatus.Equals(consStRunning))
            {
                return true;
            }
            else if (pStatus.Equals(consStRunnErr))
            {
                return true;
            }
            else
            {
                return false;
            }
        } //isOpen

        /// <summary>funcGetStatDesc</summary>
        protected string funcGetStatDesc(string pStatus, string pStDesc)
        {
            string varStDesc = pStDesc;

            // A non-empty stored description always wins over the built-in text.
            if (!clsFunction.IsEmpty(varStDesc))
            {
                return varStDesc;
            }

            if (clsFunction.IsEmpty(pStatus))
            {
                // Null is mapped to empty so the Equals calls below cannot throw. An empty code
                // then matches no branch.
                pStatus = string.Empty;
            }

            if (pStatus.Equals(consStPlanned))
            {
                varStDesc = "Planejado";
            }
            else if (pStatus.Equals(consStPlanErr))
            {
                varStDesc = "Planejado com erros";
            }
            else if (pStatus.Equals(consStRunning))
            {
                varStDesc = "Executando";
            }
            else if (pStatus.Equals(consStRunnErr))
            {
                varStDesc = "Erro na execução";
            }
            else if (pStatus.Equals(consStFinished))
            {
                varStDesc = "Finalizado com sucesso";
            }
            else if (pStatus.Equals(consStFinRestr))
            {
                varStDesc = "Finalizado com restrições";
            }
            else if (pStatus.Equals(consStFinError))
            {
                varStDesc = "Finalizado com erros";
            }

            // For an unknown code this returns pStDesc unchanged, which IsEmpty already judged
            // empty. For example, ("RUNNERR", "") returns "Erro na execução".
            return varStDesc;

        } //funcGetStatDesc
        #endregion Protected
        #region Public Class

        /// <summary>clsStatus</summary>
        public class clsStatus
        {
            /// <summary>
            /// These property names repeat the status constants one for one. The Tot* fields below
            /// hold grouped totals.
            /// </summary>
            public long PLANNED { get; set; }
            public long PLANERR { get; set; }
            public long RUNNING { get; set; }
            public long RUNNERR { get; set; }
            public long FINISHED { get; set; }
            public long FINRESTR { get; set; }
            public long FINERROR { get; set; }
            
            public long TotGeral { get; set; }
            public long TotPendt { get; set; }
            public long TotRunnr { get; set; }
            public long TotFinsh { get; set; }
            public long TotRestr { get; set; }
            public long TotError { get; set; }

        } //clsStatus

        #endregion Public
    } //AbsBatchDFe
}
