/*
 * Looks up contacts in a Mautic CRM over its REST API and maps the returned JSON onto
 * MauticContact objects. The constructor builds one HttpClientProvider and a ContactService that
 * uses it, and derived classes then call the protected lookups. funcGetContactById and
 * funcGetContactBySearch fetch JSON. funcGetMauticData copies field values into a contact, using
 * helpers that accept either a wrapper whose first child holds the contact or the contact object
 * itself. funcGetContactByGeneric finds the running machine by searching on its external IP, then
 * matching the machine fingerprint against each hit's monitor_serial_number.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using MauticApiClient.Net;
using util.fiscal.io;
using IHttpClientProvider = MauticApiClient.Net.IHttpClientProvider;

namespace Monitor
{
    /// <summary>
    /// Abstract base that holds one Mautic connection; derived classes reach Mautic only through
    /// the protected members below.
    /// </summary>
    public abstract class clsAbsMautic
    {
        protected HttpClientProvider _HttpProvider;
        /// <summary>
        /// Left null by the constructor and shared by the API provider and the WebClient in
        /// funcGetExternalIp, so setting it affects both.
        /// </summary>
        protected IWebProxy _WebProxy;

        /// <summary>
        /// Built on _HttpProvider, so it must be created after the provider, as the constructor
        /// does.
        /// </summary>
        protected ContactService _ContactService;


        public clsAbsMautic()
        {
            _WebProxy = null;

            string _baseUrl = "https://crm.example/api/";
            string _login = "<mautic-user>";
            string _pass = "<mautic-password>";

            _HttpProvider = new HttpClientProvider(_baseUrl, _login, _pass, _WebProxy);

            _ContactService = new ContactService(_HttpProvider);
        }

        /// <summary>
        /// Runs one list query with the given search string and blocks on the task, passing 100 and
        /// 0 as the two numeric arguments. It returns the children of the response's "contacts"
        /// token as a list. Errors from the call or from a missing token propagate to the caller.
        /// </summary>
        protected dynamic funcGetContactBySearch(string pSearchParameter)
        {
            try
            {
                List<JToken> _items = new List<JToken>();
                dynamic _Result = _ContactService.GetListAsync(pSearchParameter, 100, 0).Result;
                int _Total = _Result.SelectToken("total");
                dynamic _con = _Result.SelectToken("contacts").Children();
                _items.AddRange(_con);
                return _items;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Tries four lookups in order: dateModified under the first child, dateModified on the
        /// object itself, then dateAdded in the same two places. It returns the first non-empty
        /// text. If none is found, the last lookup's value is returned, which may be empty.
        /// </summary>
        protected string funcGetMauticDateModified(dynamic pJsonData)
        {
            string _result = String.Empty;
            try
            {
                _result = pJsonData.First["dateModified"];
            }
            catch
            {
                _result = String.Empty;
            }

            if (!String.IsNullOrEmpty(_result)) { return _result; }

            try
            {
                _result = pJsonData["dateModified"];
            }
            catch
            {
                _result = String.Empty;
            }

            if (!String.IsNullOrEmpty(_result)) { return _result; }

            try
            {
                _result = pJsonData.First["dateAdded"];
            }
            catch
            {
                _result = String.Empty;
            }

            if (!String.IsNullOrEmpty(_result)) { return _result; }

            try
            {
                _result = pJsonData["dateAdded"];
            }
            catch
            {
                _result = String.Empty;
            }

            return _result;
        }

        /// <summary>
        /// Reflects over MauticContact's public properties, skipping SearchType, MauticJson and
        /// DateModified, and copies each same-named entry from the fields object. Because _result
        /// and pClassData are the same instance, values already in the contact stay when the JSON
        /// entry is missing or empty. A property that cannot take a string makes SetValue throw,
        /// and that throw is swallowed.
        /// </summary>
        protected MauticContact funcGetMauticData(dynamic pJsonData, MauticContact pClassData)
        {
            PropertyInfo[] _prop_info = typeof(MauticContact).GetProperties();
            MauticContact _result = pClassData;
            _result.DateModified = funcGetMauticDateModified(pJsonData);

            dynamic _MauticField = funcGetMauticFields(pJsonData);
            foreach (PropertyInfo _info in _prop_info)
            {
                if ((!_info.Name.Equals("SearchType")) && (!_info.Name.Equals("MauticJson")) && (!_info.Name.Equals("DateModified")))
                {
                    try
                    {
                        string json_value = (string)_MauticField[_info.Name];
                    }
                    catch
                    {
                        _MauticField.Add(_info.Name);
                    }

                    try
                    {
                        string value = (string)_MauticField[_info.Name];

                        if (!String.IsNullOrEmpty(value))
                        {
                            _info.SetValue(pClassData, value);
                        }
                    }
                    catch { }
                }
            }

            // Keeps the raw JSON that was passed in, not just the fields object, so callers can
            // read anything the mapping skipped.
            _result.MauticJson = pJsonData;

            return _result;
        }

        /// <summary>
        /// Looks for fields.all under the first child, then on the object itself. Failing both, it
        /// uses the whole object if it has an "id" entry. If none of these apply, it returns an
        /// empty JObject, so callers never get null.
        /// </summary>
        protected JObject funcGetMauticFields(dynamic pJsonData)
        {
            JObject _result = new JObject();
            try
            {
                _result = pJsonData.First["fields"]["all"];
            }
            catch
            {
                _result = null;
            }

            if (_result == null)
            {
                try
                {
                    _result = pJsonData["fields"]["all"];
                }
                catch
                {
                    _result = null;
                }
            }

            if (_result == null)
            {
                try
                {
                    dynamic _id = pJsonData["id"];
                    _result = pJsonData;
                }
                catch
                {
                    _result = null;
                }
            }

            if (_result == null)
            {
                _result = new JObject();
            }

            return _result;
        }

        /// <summary>
        /// Returns tags as one string. A plain string value is returned unchanged. An array of
        /// objects such as [{"tag":"a"},{"tag":"b"}] becomes "a, b". If no array is found, the
        /// foreach throws and the result is "".
        /// </summary>
        protected string funcGetMauticTags(dynamic pJsonData)
        {
            JArray _result = new JArray();
            string _stringResult = String.Empty;
            try
            {
                _result = pJsonData.First["tags"];
            }
            catch
            {
                _result = null;
            }

            if (_result == null)
            {
                try
                {
                    _result = pJsonData["tags"];
                }
                catch
                {
                    _result = null;
                }
            }

            if (_result == null)
            {
                try
                {
                    _stringResult = pJsonData["tags"];
                }
                catch
                {
                    _stringResult = null;
                }
            }

            if (!String.IsNullOrEmpty(_stringResult)) { return _stringResult; }

            try
            {
                foreach (dynamic _item in _result)
                {
                    if (String.IsNullOrEmpty(_stringResult))
                    {
                        _stringResult = _item["tag"].ToString();
                    }
                    else
                    {
                        _stringResult = $"{_stringResult}, {_item["tag"]}";
                    }
                }
            }
            catch
            {
                _stringResult = String.Empty;
                return _stringResult;
            }

            return _stringResult;
        }

        /// <summary>
        /// Blocks on GetByIdAsync and maps the response onto a new contact. Exceptions, including
        /// the AggregateException from .Result, reach the caller unchanged.
        /// </summary>
        protected MauticContact funcGetContactById(string pId)
        {
            try
            {
                MauticContact _response = new MauticContact();
                dynamic _Result = _ContactService.GetByIdAsync(pId).Result;
                _response = funcGetMauticData(_Result, _response);
                
                return _response;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// If the search fails, funcGetExternalIp returns "" and the search string becomes "ip:"
        /// with nothing after it.
        /// </summary>
        protected MauticContact funcGetContactByGeneric()
        {
            try
            {
                MauticContact _response = new MauticContact();
                string _MachineId = clsFingerPrint.Value();
                string _IpAddress = $"ip:{funcGetExternalIp()}";
                dynamic _Parameter = funcGetContactBySearch(_IpAddress);

                int _Counter = 0;
                // Each item is mapped onto a fresh MauticContact, so no field carries over from
                // an earlier contact.
                foreach (dynamic _item in _Parameter)
                {
                    _response = funcGetMauticData(_item, new MauticContact());

                    // A fingerprint match wins straight away, even when the IP search returned
                    // several contacts.
                    if (_MachineId.Equals(_response.monitor_serial_number))
                    {
                        _response.SearchType = MauticContact.enSearchType.BySerialNumber;
                        return _response;
                    }

                    _Counter += 1;
                }

                // Here _response is the last contact mapped, or the blank one from the start if
                // the search returned nothing.
                _response.SearchType = MauticContact.enSearchType.ByIpAddress;

                // An IP match counts only when it is unambiguous. For example, three contacts with
                // no serial match give a blank MauticContact, and zero contacts give the blank one
                // with SearchType set to ByIpAddress.
                if (_Counter == 1)
                {
                    return _response;
                }
                return new MauticContact();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Downloads the IP-check page (MONITOR_CHECKIP_URL, else checkip.dyndns.org) through the
        /// configured proxy and takes the first dotted-quad
        /// in it. Any error, including a page with no match, yields "".
        /// </summary>
        protected string funcGetExternalIp()
        {
            try
            {
                string _IP = string.Empty;

                string _CheckIpUrl = Environment.GetEnvironmentVariable("MONITOR_CHECKIP_URL");
                _IP = new WebClient { Proxy = _WebProxy }.DownloadString(string.IsNullOrEmpty(_CheckIpUrl) ? "http://checkip.dyndns.org/" : _CheckIpUrl);

                Regex regex = new Regex(@"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}");
                _IP = regex.Matches(_IP)[0].ToString();

                return _IP;
            }
            catch
            {
                return "";
            }
        }
    }
}
