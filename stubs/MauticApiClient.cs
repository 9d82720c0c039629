// Stand-in for MauticApiClient.Net, the client library of the Mautic CRM's REST API (no registry serves it,
// and the CRM is not rebuilt). Written from its callers in 002_Monitor (clsAbsMautic, clsMauticData): only the
// members they call. The CRM is a plain contact store: a JSON file whose path the environment variable
// MAUTIC_CONTACTS_FILE gives, so a run can seed contacts and read the edits back. The file holds an array of
// contacts, each { "id", "dateModified", "tags": [ { "tag" } ], "fields": { "all": { "id", ... } } }.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace MauticApiClient.Net
{
    public interface IHttpClientProvider
    {
        string BaseUrl { get; }
    }

    /// <summary>
    /// Holds the connection settings; the stand-in opens no connection.
    /// </summary>
    public class HttpClientProvider : IHttpClientProvider
    {
        public string BaseUrl { get; private set; }
        public string Login { get; private set; }
        public string Password { get; private set; }
        public IWebProxy Proxy { get; private set; }

        public HttpClientProvider(string pBaseUrl, string pLogin, string pPassword, IWebProxy pProxy)
        {
            BaseUrl = pBaseUrl;
            Login = pLogin;
            Password = pPassword;
            Proxy = pProxy;
        }
    }

    public class ContactService
    {
        public const string ContactsFileVariable = "MAUTIC_CONTACTS_FILE";
        private static readonly object _Lock = new object();
        private readonly IHttpClientProvider _Provider;

        public ContactService(IHttpClientProvider pProvider)
        {
            _Provider = pProvider;
        }

        /// <summary>
        /// Contacts matching pSearch, as { "total": n, "contacts": { "&lt;id&gt;": contact, ... } }. A search
        /// "name:value" matches the contacts whose field name equals value (a missing field counts as empty);
        /// any other search matches every contact. At most pLimit contacts from pStart.
        /// </summary>
        public Task<JObject> GetListAsync(string pSearch, int pLimit, int pStart)
        {
            lock (_Lock)
            {
                var varFound = funcLoad().Children<JObject>().Where(c => funcMatches(c, pSearch)).ToList();
                var varContacts = new JObject();
                foreach (var varContact in varFound.Skip(pStart).Take(pLimit))
                {
                    varContacts[(string)varContact["id"]] = varContact;
                }
                return Task.FromResult(new JObject(new JProperty("total", varFound.Count), new JProperty("contacts", varContacts)));
            }
        }

        /// <summary>
        /// The contact with id pId; throws when there is none.
        /// </summary>
        public Task<JObject> GetByIdAsync(string pId)
        {
            lock (_Lock)
            {
                return Task.FromResult(funcFind(funcLoad(), pId));
            }
        }

        /// <summary>
        /// Writes each of pFields into the contact's fields; "tags" (names separated by commas) replaces its tags.
        /// Returns the edited contact; throws when there is none.
        /// </summary>
        public Task<JObject> EditAsync(string pId, JObject pFields)
        {
            lock (_Lock)
            {
                JArray varAll = funcLoad();
                JObject varContact = funcFind(varAll, pId);
                JObject varFields = varContact["fields"]?["all"] as JObject;
                if (varFields == null)
                {
                    varFields = new JObject();
                    varContact["fields"] = new JObject(new JProperty("all", varFields));
                }
                foreach (var varField in pFields.Properties().ToList())
                {
                    if (varField.Name == "tags")
                    {
                        var varTags = ((string)varField.Value ?? string.Empty).Split(',').Select(t => t.Trim()).Where(t => t.Length > 0);
                        varContact["tags"] = new JArray(varTags.Select(t => new JObject(new JProperty("tag", t))));
                    }
                    else
                    {
                        varFields[varField.Name] = varField.Value.DeepClone();
                    }
                }
                varContact["dateModified"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss+00:00");
                File.WriteAllText(funcGetPath(), varAll.ToString(Formatting.Indented));
                return Task.FromResult((JObject)varContact.DeepClone());
            }
        }

        private static string funcGetPath()
        {
            string varPath = Environment.GetEnvironmentVariable(ContactsFileVariable);
            if (string.IsNullOrEmpty(varPath))
            {
                throw new InvalidOperationException(ContactsFileVariable + " is not set: no contact store.");
            }
            return varPath;
        }

        private static JArray funcLoad()
        {
            string varPath = funcGetPath();
            if (!File.Exists(varPath)) { return new JArray(); }
            return JArray.Parse(File.ReadAllText(varPath));
        }

        private static JObject funcFind(JArray pAll, string pId)
        {
            var varContact = pAll.Children<JObject>().FirstOrDefault(c => (string)c["id"] == pId);
            if (varContact == null)
            {
                throw new InvalidOperationException("Contact " + pId + " not found.");
            }
            return varContact;
        }

        private static bool funcMatches(JObject pContact, string pSearch)
        {
            int varColon = (pSearch ?? string.Empty).IndexOf(':');
            if (varColon < 0) { return true; }
            string varName = pSearch.Substring(0, varColon);
            string varValue = pSearch.Substring(varColon + 1);
            string varField = (string)pContact["fields"]?["all"]?[varName] ?? string.Empty;
            return varField == varValue;
        }
    }
}
