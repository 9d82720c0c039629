/*
 * Toggles a MONITOR_UNINSTALLED marker on a Mautic contact. Both public methods follow the same
 * path: read the stored "MauticId" value through clsFunction, fetch the contact by that id or by
 * the generic lookup, and rewrite the contact's comma-separated tag string. They then take the
 * contact's fields, set tags, lastActive and monitor_uninstaller_date, and send the edit through
 * _ContactService, blocking until it finishes. Every exception is caught and discarded, so callers
 * get no sign of success or failure.
 */
using MauticApiClient.Net;
using System;
using System.Linq;

namespace Monitor 
{
    public class clsMauticData : clsAbsMautic
    {

        public clsMauticData()
        {

        }

        /// <summary>
        /// This function will remove the uninstall tag that is used by the monitor application on Mautic 
        /// </summary>
        public void funcRemoveUninstallerTag()
        {
            try
            {
                #region "<<< GET MAUTIC ID >>>"
                string mauticId = clsFunction.funcGetRegisterValue("MauticId", false);
                #endregion

                #region "<<< Get Mautic Contact >>>"

                MauticContact contact = new MauticContact();

                // An empty or missing stored id falls back to the generic lookup instead of giving
                // up.
                if (!string.IsNullOrEmpty(mauticId))
                {
                    contact = funcGetContactById(mauticId);

                }
                else
                {
                    contact = funcGetContactByGeneric();
                }

                #endregion

                // A missing contact, or one without an id, ends the method before any edit is
                // sent.
                if (contact == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(contact.id))
                {
                    return;
                }

                //Current Tags
                string tags = funcGetMauticTags(contact.MauticJson);

                // Contains is a substring test, so any tag text holding the marker counts as
                // present. When the marker is absent, nothing is sent and lastActive is left
                // unchanged.
                if (!tags.Contains("MONITOR_UNINSTALLED"))
                {
                    return;
                }
                // The order of the replacements matters. "A, MONITOR_UNINSTALLED, B" loses ",
                // MONITOR_UNINSTALLED" here and becomes "A, B". A leading "MONITOR_UNINSTALLED, B"
                // is only caught by the next line and becomes "B". A lone "MONITOR_UNINSTALLED"
                // falls through to the last line and becomes "".
                tags = tags.Replace(", MONITOR_UNINSTALLED", "");
                tags = tags.Replace("MONITOR_UNINSTALLED, ", "");
                tags = tags.Replace("MONITOR_UNINSTALLED", "");

                dynamic dContact = funcGetMauticFields(contact.MauticJson);

                #region "<<< Contact Fields >>>"
                // The indexer is tried first; if assigning through it throws, the key is added
                // instead. The same pattern repeats for every field below.
                try
                {
                    dContact["tags"] = tags;
                }
                catch
                {
                    dContact.Add("tags", tags);
                }

                #region "<<< Last Activity >>>"
                try
                {
                    dContact["lastActive"] = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                }
                catch
                {
                    dContact.Add("lastActive", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                #endregion

                #region "<<< UNINSTALL INFORMATION >>>"
                try
                {
                    // An empty string clears the uninstall date that funcAddUninstallerTag sets.
                    dContact["monitor_uninstaller_date"] = string.Empty;
                }
                catch
                {
                    dContact.Add("monitor_uninstaller_date", string.Empty);
                }

                #endregion

                #endregion
                // .Result blocks the caller until the edit completes, and the returned value is
                // not used.
                var result = _ContactService.EditAsync(contact.id, dContact).Result;

                // Writes back the same id that was read, and only when one was read. A contact
                // found through the generic lookup does not have its id stored here.
                if (!string.IsNullOrEmpty(mauticId))
                {
                    clsFunction.funcSetRegisterValue("MauticId", mauticId, false);
                }
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// This is function will add the uninstaller tag to mautic to track the uninstall 
        /// </summary>
        public void funcAddUninstallerTag()
        {
            try
            {
                #region "<<< GET MAUTIC ID >>>"
                string mauticId = clsFunction.funcGetRegisterValue("MauticId", false);
                #endregion

                #region "<<< Get Mautic Contact >>>"

                MauticContact contact = new MauticContact();
                
                if (!string.IsNullOrEmpty(mauticId))
                {
                    contact = funcGetContactById(mauticId);
                                                            
                }
                else
                {
                    contact = funcGetContactByGeneric();
                }

                #endregion
                
                if (contact == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(contact.id))
                {
                    return;
                }

                //Current Tags
                string tags = funcGetMauticTags(contact.MauticJson);

                // The marker is appended only when absent, so repeated calls never duplicate it:
                // "A" becomes "A, MONITOR_UNINSTALLED".
                if(!tags.Contains("MONITOR_UNINSTALLED"))
                {
                    tags += ", MONITOR_UNINSTALLED";
                }

                dynamic dContact = funcGetMauticFields(contact.MauticJson);
                
                #region "<<< Contact Fields >>>"
                try
                {
                    dContact["tags"] = tags;
                }
                catch
                {
                    dContact.Add("tags", tags);
                }

                #region "<<< Last Activity >>>"
                try
                {
                    dContact["lastActive"] = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");
                }
                catch
                {
                    dContact.Add("lastActive", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                #endregion

                #region "<<< UNINSTALL INFORMATION >>>"
                try
                {
                    // The uninstall date holds only the day in yyyy-MM-dd form, while lastActive
                    // uses local time as MM/dd/yyyy HH:mm:ss.
                    dContact["monitor_uninstaller_date"] = DateTime.Now.ToString("yyyy-MM-dd");
                }
                catch
                {
                    dContact.Add("monitor_uninstaller_date", DateTime.Now.ToString("yyyy-MM-dd"));
                }
                #endregion

                #endregion



                // This blocks synchronously on the edit, just as in funcRemoveUninstallerTag.
                var result = _ContactService.EditAsync(contact.id, dContact).Result;

                if (!string.IsNullOrEmpty(mauticId))
                {
                    clsFunction.funcSetRegisterValue("MauticId", mauticId, false);
                }
            }
            catch (Exception e)
            {

            }

        }
    }
}
