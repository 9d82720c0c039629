/*
 * Checks where Info and Warn lines go for each logger type, and that turning on the SQL tracer
 * writes a timing line. Each logging test stores the type through both funcSetRegisterValue
 * variants and clears the NLog configuration. It then logs two lines carrying a fresh tag and
 * searches two places for that tag: the event log entries of one source and the cloud target's
 * file. Dispose puts back the type read at construction and clears the configuration again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using data.fiscal.io;
using NLog;
using util.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>
    /// clsLogService by logger type (the registry value LoggerType) and clsTraceService's tracer file.
    /// Mono's EventLog drops entries unless MONO_EVENTLOG_TYPE is "local:<folder>", which keeps them
    /// as files there; the AWSTarget stand-in appends its lines to AWSTARGET_FILE.
    /// </summary>
    public class LoggingTests : IDisposable
    {
        private static readonly string _EventLogFolder = Path.Combine(clsTestData.DataFolder, "EventLog");
        private static readonly string _AwsFile = Path.Combine(clsTestData.DataFolder, "aws-log.txt");
        /// <summary>
        /// Read when the instance is built. xUnit builds one instance per test, so each Dispose
        /// restores the value seen before that test.
        /// </summary>
        private readonly string _OldLoggerType = clsFunction.funcGetRegisterValue("LoggerType", true, true);

        public LoggingTests()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + _EventLogFolder);
            }
            // Set in the constructor, before funcLog builds any logger.
            Environment.SetEnvironmentVariable("AWSTARGET_FILE", _AwsFile);
        }

        public void Dispose()
        {
            clsFunction.funcSetRegisterValue("LoggerType", _OldLoggerType, true);
            clsFunction.funcSetRegisterValue("LoggerType", _OldLoggerType, false);
            LogManager.Configuration = null;
        }

        /// <summary>
        /// Sets the logger type where the code reads it, starts from no NLog configuration as a new
        /// process does, and logs one Info and one Warn line through funcGetLogger.
        /// </summary>
        private string funcLog(string pLoggerType)
        {
            clsFunction.funcSetRegisterValue("LoggerType", pLoggerType, true);
            clsFunction.funcSetRegisterValue("LoggerType", pLoggerType, false);
            LogManager.Configuration = null;
            var varLogger = new clsLogService().funcGetLogger("fiscal-io-tests");
            // A new GUID makes each message unique, so lines left by earlier tests or runs in the
            // same log or file cannot match.
            var varMessage = pLoggerType + " " + Guid.NewGuid().ToString("N");
            varLogger.Info("info " + varMessage);
            varLogger.Warn("warn " + varMessage);
            // Flushed so buffered targets have written before the asserts read them.
            LogManager.Flush();
            return varMessage;
        }

        private static string[] funcEventLogLines()
        {
            // Assert.Contains on this array compares whole messages, so an entry must equal the
            // logged text exactly.
            return new EventLog("Application", ".").Entries.Cast<EventLogEntry>()
                .Where(r => r.Source == "fiscal_io_tests").Select(r => r.Message).ToArray();
        }

        private static string funcAwsText()
        {
            // A missing file reads as empty, so the DoesNotContain checks pass when the cloud
            // target wrote nothing.
            return File.Exists(_AwsFile) ? File.ReadAllText(_AwsFile) : string.Empty;
        }

        [Fact]
        public void LogdetSendsEveryLevelToTheEventLog()
        {
            var varMessage = funcLog("LOGDET");
            Assert.Contains("warn " + varMessage, funcEventLogLines());
            Assert.Contains("info " + varMessage, funcEventLogLines());
            Assert.DoesNotContain(varMessage, funcAwsText());
        }

        [Fact]
        public void LogresSendsWarnButNotInfoToTheEventLog()
        {
            var varMessage = funcLog("LOGRES");
            Assert.Contains("warn " + varMessage, funcEventLogLines());
            Assert.DoesNotContain("info " + varMessage, funcEventLogLines());
            Assert.DoesNotContain(varMessage, funcAwsText());
        }

        [Fact]
        public void AwserwSendsWarnToTheEventLogAndTheCloudTarget()
        {
            var varMessage = funcLog("AWSERW");
            Assert.Contains("warn " + varMessage, funcEventLogLines());
            // The cloud line must carry the level between pipes before the message, and the Info
            // line must not appear there.
            Assert.Contains("| Warn | warn " + varMessage, funcAwsText());
            Assert.DoesNotContain("info " + varMessage, funcAwsText());
        }

        [Fact]
        public async Task SqlTracerWritesTheTimingToTheDailyTracerFile()
        {
            await clsTestData.funcInitializeAsync();
            var varFile = Path.Combine(clsTestData.DataFolder, "Tracer", "data_fiscal_io_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            // The tracer flag is global. The finally turns it off even if the query throws, so
            // later tests run without tracing.
            clsFunction.IsSqlTracer = true;
            try
            {
                await new clsDataTag().funcGetByFilterAsync();
            }
            finally
            {
                clsFunction.IsSqlTracer = false;
            }
            // The file is appended by an async void method the caller does not wait for.
            var varText = string.Empty;
            // Polls every 100 ms, up to 50 tries or about five seconds, until the timing marker
            // appears.
            for (int varTry = 0; varTry < 50 && !varText.Contains("segundos ->"); varTry++)
            {
                Thread.Sleep(100);
                varText = File.Exists(varFile) ? File.ReadAllText(varFile) : string.Empty;
            }
            Assert.Contains("data.fiscal.io : -> funcSqlTracer", varText);
            // (?i) applies only after the marker, so "segundos ->" must match exactly while the
            // select … from tag part may be in any case.
            Assert.Matches(@"segundos -> (?i)select .* from tag", varText);
        }
    }
}
