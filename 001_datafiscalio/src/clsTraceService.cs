/*
 * Writes trace messages to an NLog logger and appends them to a text file per tracer id and day
 * inside a "Tracer" folder. Each funcTrace overload resolves the file path with funcGetSource; an
 * empty result means tracing is off and nothing is written. Otherwise it formats the line with
 * thread id, source, caller member name and message, and passes it to funcGenerateTraceAsync. That
 * method logs first and then, when asked, starts the file append, which retries up to five times.
 * Exceptions inside funcTrace are caught and discarded, so tracing does not throw to the caller.
 */
using NLog;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsTraceService
    {
        /// <summary>
        /// The message-only overload uses this both as the tracer id that names the file and as the
        /// source shown in the line.
        /// </summary>
        public string Source { get; set; } = "";
        private string _FolderPath;
        private ILogger _clsLogger;
        private clsFileManager _clsFileManager = new clsFileManager();
        /// <summary>
        /// Captured once when the instance is constructed. Every line reports this thread's
        /// ManagedThreadId, not that of the thread calling funcTrace.
        /// </summary>
        Thread thread = Thread.CurrentThread;

        public clsTraceService()
        {
            _clsLogger = LogManager.GetCurrentClassLogger();
        }
        public void funcTrace(LogLevel pLogLevel, ExtSyst pclsExtSyst, string pSource, string pMessage, [CallerMemberName] string memberName = "")
        {
            try
            {
                // The ID of the external system names the file, and its Trace_Active flag decides
                // whether tracing runs.
                string varStreamSource = funcGetSource(pclsExtSyst);
                if (clsFunction.IsEmpty(varStreamSource))
                {
                    return;
                }
                funcGenerateTraceAsync(pLogLevel, string.Format("[Thread {0}] {1} : -> {2} {3}", thread.ManagedThreadId, pSource, memberName, pMessage), varStreamSource, true);

            }
            catch
            {
            }
        }

        public void funcTrace(LogLevel pLogLevel, Channel pclsChannel, string pSource, string pMessage, [CallerMemberName] string memberName = "")
        {
            try
            {
                string varStreamSource = funcGetSource(pclsChannel);
                if (clsFunction.IsEmpty(varStreamSource))
                {
                    return;
                }
                funcGenerateTraceAsync(pLogLevel, string.Format("[Thread {0}] {1} : -> {2} {3}", thread.ManagedThreadId, pSource, memberName, pMessage), varStreamSource, true);
            }
            catch
            {
            }
        }

        public void funcTrace(string pMessage, [CallerMemberName] string memberName = "", bool pForceLog = false)
        {
            try
            {
                // Passing "X", a non-empty value, as the active flag keeps funcGetSource from
                // returning empty on that ground. The file is written only when pForceLog is true,
                // while the logger call always happens.
                string varStreamSource = funcGetSource(Source, "X");
                if (clsFunction.IsEmpty(varStreamSource))
                {
                    return;
                }
                funcGenerateTraceAsync(LogLevel.Info, string.Format("[Thread {0}] {1} : -> {2} {3}", thread.ManagedThreadId, Source, memberName, pMessage), varStreamSource, pForceLog);
            }
            catch
            {
            }
        }

        private void funcGenerateTraceAsync(LogLevel pLogLevel, string fullMessage, string streamSource, bool forceStream = false)
        {
            if (_clsLogger != null)
            {
                // If Info is disabled on the logger, the message is raised to Warn so it can still
                // be logged; other disabled levels pass unchanged.
                if (!_clsLogger.IsEnabled(pLogLevel))
                {
                    if (pLogLevel.Equals(LogLevel.Info))
                    {
                        pLogLevel = LogLevel.Warn;
                    }
                }
                _clsLogger.Log(pLogLevel, fullMessage);
            }

            if (forceStream)
            {
                // funcSaveStreamAsync is async void and not awaited, so this returns before the
                // file line is written.
                funcSaveStreamAsync(fullMessage, streamSource);
            }
        }

        private async void funcSaveStreamAsync(string fullMessage, string streamSource)
        {
            // método criado para tentar driblar o erro de execução simultânea de escrita em arquivos
            bool varExitLoop = false;
            int varCounter = 0;

            while (varExitLoop == false)
            {
                try
                {
                    // Opens the file in append mode and prefixes each line with DateTime.Now in
                    // the current culture's default format.
                    using (System.IO.StreamWriter varStream = new System.IO.StreamWriter(streamSource, true))
                    {
                        await varStream.WriteLineAsync(string.Format("{0} {1}", DateTime.Now, fullMessage));
                        varStream.Close();
                    };
                    varExitLoop = true;
                }
                catch (Exception)
                {
                    varCounter++;
                }
                // Stops after the fifth failed attempt, and the counter is not reset between
                // attempts. A successful write leaves through varExitLoop instead.
                if (varCounter >= 5)
                {
                    break;
                }
            }
        }
        public void funcTrace(LogLevel pLogLevel, string pTracerId, string pSource, string pMessage, [CallerMemberName] string memberName = "")
        {
            try
            {
                // Here the caller-supplied pTracerId names the file, and with "X" as the flag the
                // file is always written.
                string varStreamSource = funcGetSource(pTracerId, "X");
                if (clsFunction.IsEmpty(varStreamSource))
                {
                    return;
                }
                funcGenerateTraceAsync(pLogLevel, string.Format("[Thread {0}] {1} : -> {2} {3}", thread.ManagedThreadId, pSource, memberName, pMessage), varStreamSource, true);
            }
            catch
            {
            }
        }
        public string funcGetSource(Configuration pclsConfig)
        {
            // Uses BackupTracLogger from the configuration as the file id and BackupTracActive as
            // the flag.
            return funcGetSource(pclsConfig.BackupTracLogger, pclsConfig.BackupTracActive);
        }
        public string funcGetSource(ExtSyst pclsExtSyst)
        {
            return funcGetSource(pclsExtSyst.ID, pclsExtSyst.Trace_Active);
        }
        public string funcGetSource(Channel pclsChannel)
        {
            return funcGetSource(pclsChannel.ID, pclsChannel.Trace_Active);
        }

        public string funcGetFolder()
        {
            if (clsFunction.IsEmpty(_FolderPath))
            {

                // Resolved once through clsFileManager and cached in the instance for later calls.
                _FolderPath = _clsFileManager.funcGetFolderPath("Tracer");
            }
            return _FolderPath;
        }

        public string funcGetSource(string pTracerId, bool pTraceActive)
        {
            // Turns the flag into its string form for the overload below, which treats an empty
            // string as inactive.
            string varTraceActive = clsFunction.funcConvBoolToStr(pTraceActive);
            return funcGetSource(pTracerId, varTraceActive);
        }

        public string funcGetSource(string pTracerId, string pTraceActive)
        {
            if (clsFunction.IsEmpty(pTraceActive))
            {
                return string.Empty;
            }

            // The date in the name starts a new file each day. Id CH01 gives
            // <folder>\CH01_<yyyy-MM-dd>.txt, and a null or empty id gives
            // <folder>\Tracer_<yyyy-MM-dd>.txt, before funcFixFilePath adjusts the path.
            string varStDate = DateTime.Now.ToString("yyyy-MM-dd");
            string varFilePath = funcGetFolder();

            if (!string.IsNullOrEmpty(pTracerId))
            {
                varFilePath = varFilePath + "\\" + pTracerId + "_" + varStDate + ".txt";
            }
            else
            {
                varFilePath = varFilePath + "\\Tracer_" + varStDate + ".txt";
            }
            varFilePath = clsFunction.funcFixFilePath(varFilePath);
            // Creates an empty file when it is missing, so the returned path exists when funcTrace
            // goes on to write.
            if (!System.IO.File.Exists(varFilePath))
            {
                using (System.IO.StreamWriter varSw = System.IO.File.CreateText(varFilePath))
                {
                    varSw.Close();
                };
            }
            return varFilePath;
        }

        public void funcTraceIsAdmin(string pMessage, [CallerMemberName] string memberName = "", bool pForceLog = false)
        {
            // Both funcTraceIsAdmin overloads trace only when clsFunction.IsAdmin is true and
            // otherwise do nothing.
            if (clsFunction.IsAdmin)
            {
                funcTrace(pMessage, memberName, pForceLog);
            }
        }

        public void funcTraceIsAdmin(LogLevel pLogLevel, string pTracerId, string pSource, string pMessage, [CallerMemberName] string memberName = "")
        {
            if (clsFunction.IsAdmin)
            {
                funcTrace(pLogLevel, pTracerId, pSource, pMessage, memberName);
            }
        }
    }
}
