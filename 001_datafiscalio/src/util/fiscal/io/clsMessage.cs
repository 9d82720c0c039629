/*
 * Holds one message of a clsReturn with its type, code, text, optional exception and detail.
 * IsError compares Type with "E" through clsFunction.IsEqual, and ToString passes the text and the
 * exception to clsFunction.funcGetExceptionMessage when an exception is set.
 */
using System;

namespace util.fiscal.io
{
    /// <summary>
    /// One message of a clsReturn. Type "E" is an error, "W" a warning, anything else information.
    /// </summary>
    public class clsMessage
    {
        public string Type { get; set; }
        public string Code { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }
        public string Detail { get; set; }

        public clsMessage(string pType, string pCode, string pMessage, Exception pException = null, string pDetail = "")
        {
            Type = pType;
            Code = pCode;
            Message = pMessage;
            Exception = pException;
            Detail = pDetail;
        }

        public bool IsError
        {
            get { return clsFunction.IsEqual(Type, "E"); }
        }

        public override string ToString()
        {
            var varText = Message;
            // Without an exception the bare Message is returned.
            if (Exception != null)
            {
                varText = clsFunction.funcGetExceptionMessage(varText, Exception);
            }
            return varText;
        }
    }
}
