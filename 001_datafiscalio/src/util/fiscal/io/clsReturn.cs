/*
 * Gathers the outcome of an action: a list of messages, a list of values keyed by name, and the
 * ActionDone flag. Callers add errors through AddError or AddException, store results with
 * AddValue and read them with GetObject or GetValue, and AddRange merges a nested return into this
 * one. HasError looks only at messages of type "E", while HasMessage also counts warnings and
 * information.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace util.fiscal.io
{
    /// <summary>
    /// Outcome of an action: its messages (errors, warnings), its named values and whether it was done.
    /// </summary>
    public class clsReturn
    {
        public List<clsMessage> Messages { get; } = new List<clsMessage>();
        public List<clsValue> Values { get; } = new List<clsValue>();
        public bool ActionDone { get; set; }

        public bool HasError
        {
            get { return Messages.Any(m => m.IsError); }
        }

        public bool HasMessage()
        {
            return Messages.Count > 0;
        }

        public void Clear()
        {
            Messages.Clear();
            Values.Clear();
            ActionDone = false;
        }

        public void AddMessage(clsMessage pMessage)
        {
            if (pMessage != null)
            {
                Messages.Add(pMessage);
            }
        }

        public void AddMessage(int pIndex, clsMessage pMessage)
        {
            if (pMessage != null)
            {
                // The index is clamped into 0..Count, so with two messages an index of -3 inserts
                // first and 10 appends last.
                Messages.Insert(Math.Max(0, Math.Min(pIndex, Messages.Count)), pMessage);
            }
        }

        public void AddException(Exception pException)
        {
            AddMessage(new clsMessage("E", "9999", clsFunction.funcGetExceptionMessage("", pException), pException));
        }

        public void AddError(string pCode, string pMessage, Exception pException = null)
        {
            AddMessage(new clsMessage("E", pCode, pMessage, pException));
        }

        public void AddValue(clsValue pValue)
        {
            // Any value with the same name, as clsFunction.IsEqual judges it, is removed first, so
            // the name stays unique and the new value moves to the end of the list.
            Values.RemoveAll(v => clsFunction.IsEqual(v.Name, pValue.Name));
            Values.Add(pValue);
        }

        public void AddValue(string pName, object pValue)
        {
            AddValue(new clsValue(pName, pValue));
        }

        /// <summary>
        /// Takes over the messages and values of another return.
        /// </summary>
        public void AddRange(clsReturn pReturn)
        {
            if (pReturn == null)
            {
                return;
            }
            // Messages are appended in their order, but values go through AddValue, so an incoming
            // name replaces an existing one; ActionDone is left as it is.
            Messages.AddRange(pReturn.Messages);
            foreach (var varValue in pReturn.Values)
            {
                AddValue(varValue);
            }
        }

        public object GetObject(string pName)
        {
            return Values.FirstOrDefault(v => clsFunction.IsEqual(v.Name, pName))?.Value;
        }

        public T GetObject<T>(string pName)
        {
            var varValue = GetObject(pName);
            if (varValue == null || varValue is DBNull)
            {
                return default(T);
            }
            if (varValue is T varTyped)
            {
                return varTyped;
            }
            // A value that is not null, not DBNull and not already a T goes through
            // Convert.ChangeType, so a stored "5" read as int gives 5, and a value it cannot
            // convert throws.
            return (T)Convert.ChangeType(varValue, typeof(T));
        }

        public string GetValue(string pName)
        {
            return GetObject(pName)?.ToString();
        }

        /// <summary>
        /// The error messages, one a line.
        /// </summary>
        public string funcGetMessageResult()
        {
            return string.Join(Environment.NewLine, Messages.Where(m => m.IsError).Select(m => m.ToString()));
        }

        /// <summary>
        /// Every message, one a line; with pWithType each line starts with its type and code.
        /// </summary>
        public string funcGetAllMessageResult(bool pWithType = false)
        {
            return string.Join(Environment.NewLine, Messages.Select(m => pWithType ? m.Type + "-" + m.Code + ": " + m.ToString() : m.ToString()));
        }
    }
}
