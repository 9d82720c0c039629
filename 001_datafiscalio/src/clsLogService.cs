using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Amazon.Runtime.CredentialManagement;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.LayoutRenderers;
using util.fiscal.io;
using NLog.AWS.Logger;
using Amazon.Runtime;

namespace data.fiscal.io
{
    /// <summary>clsLogService, Classe de Serviço de Logging</summary>
    public class clsLogService
    {
        #region Declarations
        private static List<ILogger> _clsLoggerList = new List<ILogger>();
        private static ConcurrentDictionary<string, ILogger> _clsLoggerDict = new ConcurrentDictionary<string, ILogger>();
        #endregion Declarations
        #region Properties

        /// <summary>funcGetLogger() : Retorna o Logger do Sufixo (ApiGen, Chanel...), verifica se existe e cria se necessário</summary>
        public ILogger funcGetLogger(string pSuffixName)
        {

            if (string.IsNullOrEmpty(pSuffixName))
            {
                return null;
            }

            // Hyphens become underscores before the name is used as the event-log source and the
            // stream suffix.
            pSuffixName = pSuffixName.Replace("-", "_");

            // A new configuration is built when the current logger has none, or when a suffix not
            // yet seen is requested after one was built here.
            ILogger varLogger = LogManager.GetCurrentClassLogger();
            
            if (varLogger == null)
            {
                varLogger = this.funcCreateLogger(pSuffixName);
            }
            else if (varLogger.Factory.Configuration == null)
            {
                varLogger = this.funcCreateLogger(pSuffixName);
            }
            else if (!_clsLoggerDict.IsEmpty)
            {
                return _clsLoggerDict.GetOrAdd(pSuffixName, this.funcCreateLogger);
            }

            return varLogger;
        } //funcGetLogger

        private ILogger funcCreateLogger(string pSuffixName)
        {

            // The log group is the domain name and the machine name joined by a hyphen.
            string varLogGrp = clsFunction.funcClearSpecialCaracter(Environment.UserDomainName);
            varLogGrp += "-" + clsFunction.funcClearSpecialCaracter(Environment.MachineName);
            
            //Precisa desse profile para conectar localmente na aws
            var options = new CredentialProfileOptions
            {
                AccessKey = "YOUR_AWS_ACCESS_KEY",
                SecretKey = "YOUR_AWS_SECRET_KEY"
            };

            // The profile is registered in the SDK credentials file under the same name the cloud
            // target refers to in Profile.
            var profile = new CredentialProfile("service_profile", options);
            profile.Region = Amazon.RegionEndpoint.USEast1;

            // The SDK store is encrypted with the Windows user's keys (DPAPI); where that is not
            // available (Mono, Nano Server) the SDK throws and the profile stays unregistered.
            try
            {
                var sharedFile = new NetSDKCredentialsFile();
                sharedFile.RegisterProfile(profile);
            }
            catch (AmazonClientException)
            {
            }

            //Config do Log
            var clsLogcnf = new LoggingConfiguration();

            var clsEvtViewTgt = new EventLogTarget("NLogEvtView")
            {
                Log = "Application", 
                MachineName = ".", 
                Source = pSuffixName,
                Layout = "${message}"
            };

            var clsAwsTarget = new AWSTarget()
            {
                LogGroup = varLogGrp,                
                LogStreamNameSuffix = pSuffixName,
                Region = "us-east-1",
                Profile = "service_profile",
                BatchPushInterval = TimeSpan.FromMinutes(1),
                Layout = "${date} | ${level} | ${message}"
            };

            string varTipoLog = clsFunction.funcGetLoggerType();

            // LOGDET sends every level to the event log, and LOGRES sends Warn to Fatal. AWSERW
            // sends Warn to Fatal to both the event log and the cloud. Any other value leaves the
            // configuration without rules.
            if (varTipoLog.Equals("LOGDET"))
            {
                clsLogcnf.AddRuleForAllLevels(clsEvtViewTgt);
            }
            else if (varTipoLog.Equals("LOGRES"))
            {
                clsLogcnf.AddRule(LogLevel.Warn, LogLevel.Fatal, clsEvtViewTgt);
            }
            else if (varTipoLog.Equals("AWSERW"))
            {
                clsLogcnf.AddTarget("aws", clsAwsTarget);
                clsLogcnf.AddRule(LogLevel.Warn, LogLevel.Fatal, clsEvtViewTgt);
                clsLogcnf.AddRule(LogLevel.Warn, LogLevel.Fatal, clsAwsTarget);
            }
            else
            {
                // Não faz config de log                
            }

            // With no global NLog configuration this one becomes it; a later suffix gets its own
            // factory so each keeps its own source and stream.
            ILogger varNewLogger;
            if (LogManager.Configuration == null)
            {
                LogManager.Configuration = clsLogcnf;
                varNewLogger = LogManager.GetCurrentClassLogger();
            }
            else
            {
                varNewLogger = new LogFactory(clsLogcnf).GetCurrentClassLogger();
            }
            _clsLoggerDict[pSuffixName] = varNewLogger;

            return varNewLogger;

        } //funcCreateLogger

        #endregion Properties
    } //clsLogService
}
