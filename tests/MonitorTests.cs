/*
 * Drives clsInstaller through the same steps the installer host takes, then reads back the JSON
 * contact store, the MonitorDFe Run value and the autostart shortcut to check what the action
 * changed. Each test gets a fresh instance, so each gets its own GUID-named temporary folder. The
 * constructor points XDG_CONFIG_HOME, MAUTIC_CONTACTS_FILE and MONITOR_CHECKIP_URL into that
 * folder, and Dispose restores the values captured before the constructor ran. The check file's
 * address matches contact 12's seeded ip, which lets the uninstall find that contact when no
 * MauticId is stored.
 */
using Microsoft.Win32;
using MonitorSetupCustomAction;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace tests
{
    /// <summary>
    /// The monitor's installer action as the installer host runs it, and the CRM tag rules. Needs MONO_IOMAP=all
    /// (the code writes paths with backslashes). The contact store (MAUTIC_CONTACTS_FILE) and the startup folder
    /// (XDG_CONFIG_HOME) are temporary; the registry values the action touches are put back afterwards.
    /// </summary>
    public class MonitorTests : IDisposable
    {
        private const string _RunPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// A new GUID per instance keeps tests from sharing a contact store or shortcut; Dispose
        /// deletes the whole folder recursively.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "monitor-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _TargetDir;
        private readonly string _Contacts;
        private readonly string _Shortcut;
        /// <summary>
        /// Field initializers run before the constructor body, so these capture the registry and
        /// environment values before the constructor or a test changes them; _OldRun is null when
        /// no Run value exists.
        /// </summary>
        private readonly string _OldMauticId = Monitor.clsFunction.funcGetRegisterValue("MauticId", false);
        private readonly string _OldRun = funcGetRunValue();
        private readonly string _OldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string _OldContacts = Environment.GetEnvironmentVariable("MAUTIC_CONTACTS_FILE");
        private readonly string _OldCheckIp = Environment.GetEnvironmentVariable("MONITOR_CHECKIP_URL");

        public MonitorTests()
        {
            _TargetDir = Path.Combine(_Folder, "app");
            _Contacts = Path.Combine(_Folder, "contacts.json");
            // Tests read this shortcut as text lines and look for TargetPath= and Arguments=
            // entries in it.
            _Shortcut = Path.Combine(_Folder, "config", "autostart", "Monitor de Documentos Fiscais.lnk");
            Directory.CreateDirectory(_TargetDir);
            // An empty executable under the target directory is what the Run value and shortcut
            // are expected to point at.
            File.WriteAllText(Path.Combine(_TargetDir, "Monitor.exe"), string.Empty);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_Folder, "config"));
            Environment.SetEnvironmentVariable("MAUTIC_CONTACTS_FILE", _Contacts);
            // The external address check reads a file on this machine.
            File.WriteAllText(Path.Combine(_Folder, "checkip.txt"), "Current IP Address: 177.104.56.23");
            // AbsoluteUri turns the local path into a file URI, and the address written above
            // equals contact 12's seeded ip.
            Environment.SetEnvironmentVariable("MONITOR_CHECKIP_URL", new Uri(Path.Combine(_Folder, "checkip.txt")).AbsoluteUri);
        }

        public void Dispose()
        {
            // A MauticId that was absent before is written back as an empty string, not deleted.
            Monitor.clsFunction.funcSetRegisterValue("MauticId", _OldMauticId ?? string.Empty, false);
            // With no earlier Run value the entry is removed; otherwise the old command is
            // registered again.
            if (_OldRun == null) { Monitor.clsStartUpManager.RemoveApplicationFromStartup(); }
            else { Monitor.clsStartUpManager.AddApplicationToStartup(_OldRun); }
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _OldConfig);
            Environment.SetEnvironmentVariable("MAUTIC_CONTACTS_FILE", _OldContacts);
            Environment.SetEnvironmentVariable("MONITOR_CHECKIP_URL", _OldCheckIp);
            Directory.Delete(_Folder, true);
        }

        [Fact]
        public void Commit_ClearsUninstallTagOfStoredContact_AndAddsStartupEntries()
        {
            // The uninstall tag sits between A and B, so the commit has to remove it from the
            // middle of the list.
            funcSeed(new JArray(new JObject(new JProperty("tag", "A")), new JObject(new JProperty("tag", "MONITOR_UNINSTALLED")), new JObject(new JProperty("tag", "B"))));
            // With the stored id set to 12, only contact 12 is expected to change.
            Monitor.clsFunction.funcSetRegisterValue("MauticId", "12", false);

            funcRunHost(false);

            JObject varContact = funcContact("12");
            Assert.Equal("A, B", funcTags(varContact));
            // The uninstall date is cleared to an empty string, not removed from the fields.
            Assert.Equal(string.Empty, (string)varContact["fields"]["all"]["monitor_uninstaller_date"]);
            // Contact 13 belongs to another machine and keeps its tag.
            Assert.Equal("MONITOR_UNINSTALLED", funcTags(funcContact("13")));
            // The command is the target directory, a backslash, Monitor.exe and the /startup
            // argument.
            Assert.Equal(_TargetDir + @"\Monitor.exe /startup", funcGetRunValue());
            Assert.Contains("TargetPath=" + _TargetDir + @"\Monitor.exe", File.ReadAllLines(_Shortcut));
            Assert.Contains("Arguments=/startup", File.ReadAllLines(_Shortcut));
        }

        [Fact]
        public void Uninstall_TagsContactFoundByAddressAndFingerprint_AndRemovesStartupEntries()
        {
            funcSeed(new JArray(new JObject(new JProperty("tag", "A"))));
            // An empty MauticId leaves the ip and fingerprint match as the only way to reach
            // contact 12.
            Monitor.clsFunction.funcSetRegisterValue("MauticId", string.Empty, false);
            // Installing first creates the shortcut and Run entry that the uninstall must then
            // remove.
            funcRunHost(false);
            Assert.True(File.Exists(_Shortcut));

            funcRunHost(true);

            JObject varContact = funcContact("12");
            Assert.Equal("A, MONITOR_UNINSTALLED", funcTags(varContact));
            // The seeded uninstall date is replaced by today's local date in yyyy-MM-dd form.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), (string)varContact["fields"]["all"]["monitor_uninstaller_date"]);
            // Contact 13 was seeded without this field, so null shows it was never written.
            Assert.Null(funcContact("13")["fields"]["all"]["monitor_uninstaller_date"]);
            Assert.Null(funcGetRunValue());
            Assert.False(File.Exists(_Shortcut));
        }

        [Fact]
        public void UninstallTag_IsAddedOnce_AndRemovedFromTheMiddleOfTheList()
        {
            funcSeed(new JArray(new JObject(new JProperty("tag", "A")), new JObject(new JProperty("tag", "MONITOR_UNINSTALLED")), new JObject(new JProperty("tag", "B"))));
            Monitor.clsFunction.funcSetRegisterValue("MauticId", "12", false);
            // The tag methods are called directly here, without going through the installer.
            var varMautic = new Monitor.clsMauticData();

            varMautic.funcRemoveUninstallerTag();
            Assert.Equal("A, B", funcTags(funcContact("12")));

            varMautic.funcAddUninstallerTag();
            // Calling add twice still gives one uninstall tag, appended after A and B.
            varMautic.funcAddUninstallerTag();
            Assert.Equal("A, B, MONITOR_UNINSTALLED", funcTags(funcContact("12")));
        }

        /// <summary>
        /// Runs clsInstaller the way the installer host does: Context carries /targetdir; install is Install, then
        /// Commit and the Committed event (Mono's Installer.Commit raises no events, so its installutil raises
        /// them itself); uninstall is Uninstall.
        /// </summary>
        private void funcRunHost(bool pUninstall)
        {
            var varInstaller = new clsInstaller();
            varInstaller.Context = new InstallContext();
            // The action reads its install folder from the "targetdir" context parameter.
            varInstaller.Context.Parameters["targetdir"] = _TargetDir;
            // One state table is passed to every step, as the host does.
            var varState = new Hashtable();
            if (pUninstall)
            {
                varInstaller.Uninstall(varState);
                return;
            }
            varInstaller.Install(varState);
            varInstaller.Commit(varState);
            // OnCommitted is non-public on Installer, so reflection invokes it with the same state
            // to raise Committed after Commit.
            typeof(Installer).GetMethod("OnCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(varInstaller, new object[] { varState });
        }

        /// <summary>
        /// Contact 12 is this machine's (its serial number is the fingerprint, on the address of the check); contact
        /// 13 is another machine's, with no address.
        /// </summary>
        private void funcSeed(JArray pTags)
        {
            // Contact 12 takes the caller's tags and gets this machine's fingerprint, the check
            // address and an old uninstall date; contact 13 has only a foreign serial and the
            // uninstall tag.
            var varAll = new JArray(
                new JObject(new JProperty("id", "12"), new JProperty("tags", pTags), new JProperty("fields", new JObject(new JProperty("all", new JObject(
                    new JProperty("id", "12"), new JProperty("ip", "177.104.56.23"), new JProperty("monitor_serial_number", util.fiscal.io.clsFingerPrint.Value()), new JProperty("monitor_uninstaller_date", "2024-01-01")))))),
                new JObject(new JProperty("id", "13"), new JProperty("tags", new JArray(new JObject(new JProperty("tag", "MONITOR_UNINSTALLED")))), new JProperty("fields", new JObject(new JProperty("all", new JObject(
                    new JProperty("id", "13"), new JProperty("monitor_serial_number", "OTHER-MACHINE")))))));
            // Each call overwrites the whole store file.
            File.WriteAllText(_Contacts, varAll.ToString());
        }

        private JObject funcContact(string pId)
        {
            // The file is parsed again on every call, so the assertions see what the action wrote;
            // returns null when no id matches.
            foreach (JObject varContact in JArray.Parse(File.ReadAllText(_Contacts)))
            {
                if ((string)varContact["id"] == pId) { return varContact; }
            }
            return null;
        }

        private static string funcTags(JObject pContact)
        {
            // Tag names are joined in stored order, e.g. tags A then B give "A, B".
            return string.Join(", ", pContact["tags"].Select(t => (string)t["tag"]));
        }

        private static string funcGetRunValue()
        {
            // The local-machine key wins; current user is read only when the machine has no value,
            // and null comes back when neither has one.
            object varValue = Registry.LocalMachine.OpenSubKey(_RunPath)?.GetValue("MonitorDFe");
            return (string)(varValue ?? Registry.CurrentUser.OpenSubKey(_RunPath)?.GetValue("MonitorDFe"));
        }
    }
}
