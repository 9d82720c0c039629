// Stand-in for NLog.AWS.Logger.AWSTarget (the NLog target of the AWS CloudWatch Logs service; the cloud
// service is not reached from here). Only what clsLogService sets: LogGroup, LogStreamNameSuffix, Region,
// Profile, BatchPushInterval and the inherited Layout. Those settings are kept but not used: each rendered
// log line (Layout) is appended at once to a local file, the path in the environment variable
// AWSTARGET_FILE, else "aws-log.txt" under Path.GetTempPath().
using System;
using System.IO;
using NLog;
using NLog.Targets;

namespace NLog.AWS.Logger
{
    [Target("AWSTarget")]
    public class AWSTarget : TargetWithLayout
    {
        public string LogGroup { get; set; }

        public string LogStreamNameSuffix { get; set; }

        public string Region { get; set; }

        public string Profile { get; set; }

        public TimeSpan BatchPushInterval { get; set; } = TimeSpan.FromSeconds(3);

        protected override void Write(LogEventInfo logEvent)
        {
            var varPath = Environment.GetEnvironmentVariable("AWSTARGET_FILE");
            if (string.IsNullOrEmpty(varPath)) varPath = Path.Combine(Path.GetTempPath(), "aws-log.txt");
            File.AppendAllText(varPath, Layout.Render(logEvent) + Environment.NewLine);
        }
    }
}
