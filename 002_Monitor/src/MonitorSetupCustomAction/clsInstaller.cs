/*
 * Setup custom action whose Uninstall and Committed steps call into the Monitor assembly. On
 * uninstall it records an uninstall tag through clsMauticData and removes both startup entries.
 * After commit it clears that tag and writes a Run value and a Startup shortcut for Monitor.exe in
 * the install folder. Each step has its own try block that logs the error to the install context
 * and continues, so a failure in one step does not skip the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Security.Cryptography;

namespace MonitorSetupCustomAction
{
    /// <summary>
    /// RunInstaller(true) lets the setup host find this class and call its overrides.
    /// </summary>
    [RunInstaller(true)]
    public class clsInstaller : Installer
    {
        private IContainer components;

        public clsInstaller() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Install, Commit and Rollback only defer to the base class; the post-commit work is
        /// hooked through the Committed event instead.
        /// </summary>
        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
            Context.LogMessage("Begin of : Add Mautic Tag : MONITOR_UNINSTALLED");
            try
            {
                Monitor.clsMauticData mMauticData = new Monitor.clsMauticData();
                mMauticData.funcAddUninstallerTag();
            }
            catch (Exception ex)
            {
                Context.LogMessage("Error " + ex.Message);
            }
            Context.LogMessage("End of : Add Mautic Tag : MONITOR_UNINSTALLED");

            Context.LogMessage("Begin of : Remove Link of Auto Startup on Computer Start");
            try
            {
                // Both removals run even when the tag step failed, because the earlier catch lets
                // execution continue.
                Monitor.clsStartUpManager.RemoveApplicationFromStartup();
                Monitor.clsFileManager.RemoveApplicationFromStartup();
            }
            catch (Exception ex)
            {
                Context.LogMessage("Error " + ex.Message);
            }
            Context.LogMessage("End of : Remove Link of Auto Startup on Computer Start");

            // base.Uninstall runs last, after the cleanup, whatever the steps above did.
            base.Uninstall(savedState);
        }

        private void clsInstaller_Committed(object sender, InstallEventArgs e)
        {
            Context.LogMessage("Begin of : Remove Mautic Tag MONITOR_UNINSTALLED");
            try
            {
                Monitor.clsMauticData mMauticData = new Monitor.clsMauticData();
                mMauticData.funcRemoveUninstallerTag();
            }
            catch (Exception ex)
            {
                Context.LogMessage("Error " + ex.Message);
            }
            Context.LogMessage("End of : Remove Mautic Tag MONITOR_UNINSTALLED");

            Context.LogMessage("Begin of : Set Auto Startup on Computer Start");
            try
            {
                // targetdir must be supplied as custom action data; if it is absent, the indexer
                // yields null, ToString throws, and the error is logged, so no startup entry is
                // written.
                string mTargetDir = Context.Parameters["targetdir"].ToString();
                Context.LogMessage("Target Dir " + mTargetDir);
                // A targetdir of C:\Programs\Monitor\ gives C:\Programs\Monitor\\Monitor.exe
                // before clsFunction.funcFixFilePath; the Run value is then that path plus "
                // /startup".
                string mExePath = Monitor.clsFunction.funcFixFilePath(mTargetDir + "\\Monitor.exe");
                // The Run value stores the path and the "/startup" switch in one string, while the
                // shortcut gets the bare path and sets the switch as its own argument. A path with
                // spaces is quoted, so Windows does not run a shorter prefix of it.
                string mExeName = (mExePath.Contains(" ") ? "\"" + mExePath + "\"" : mExePath) + " /startup";
                Monitor.clsStartUpManager.AddApplicationToStartup(mExeName);
                Monitor.clsFileManager.AddApplicationToStartup(mExePath);
            }
            catch (Exception ex)
            {
                Context.LogMessage("Error " + ex.Message);
            }
            Context.LogMessage("End of : Set Auto Startup on Computer Start");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Committed += new InstallEventHandler(this.clsInstaller_Committed);
        }
    }

}
