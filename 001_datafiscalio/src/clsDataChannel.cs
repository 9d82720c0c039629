/*
 * Serves channel configurations from a static in-memory list that is loaded once from the
 * database, sorted by Proposal then Description, and shared by all instances. Every read first
 * makes sure the list is loaded, filters it (by key, by proposal RECEIV or SENDER, or by folder,
 * machine, batch or connect) and returns results passed through GetClone, so callers don't hold
 * the buffered objects. Inserts, updates and deletes write to the database and then set the list
 * to null, so the next read reloads it. A semaphore serialises loading and resetting, and readers
 * take a local reference so a reset on another thread can't empty a list they are filtering.
 * funcNewChannelAsync builds a channel with default field values without touching the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using System.Threading;

using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataChannel : clsAbsDataAccess<Channel>
    {
        
        #region variable

        private clsDataConfig _clsDataConfig = new clsDataConfig();

        /// <summary>
        /// The sort order used when loading, so lists and first matches follow Proposal, then
        /// Description.
        /// </summary>
        private string _SqlSort = "Proposal ASC, Description ASC";

        /// <summary>
        /// Null means not loaded. Because it is static, one list is shared by every clsDataChannel.
        /// </summary>
        private static List<Channel> _clsBufferList = null;
        
        /// <summary>
        /// A single permit, so load and reset never run at the same time.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1,1);

        #endregion

        #region const

        public clsDataChannel() : base()
        {
            
        }

        #endregion

        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                // Only the reference is dropped; lists already handed out or held in locals stay
                // as they were.
                _clsBufferList = null;
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        private async Task<bool> funcLoadBufferList()
        {
            try
            {
                await _semaphore.WaitAsync();

                // Checked again after the wait, because another caller may have loaded the list
                // while this one was waiting.
                if (_clsBufferList != null)
                {
                    return true;
                }

                var varChannelList = (await funcGetByFilterAsync("", _SqlSort));
                foreach(var varEachChannel in varChannelList)
                {
                    // Each row is adjusted in memory before buffering, so buffered channels carry
                    // the values set by funcCheckOutFile even where the stored row lacks them.
                    funcCheckOutFile(varEachChannel);
                }

                _clsBufferList = varChannelList.ToList();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }

        /// <summary>
        /// Returns the loaded list as a local reference that stays valid when the shared field is cleared.
        /// </summary>
        private async Task<List<Channel>> funcGetBufferListAsync()
        {
            List<Channel> varList = _clsBufferList;

            // Loops because a reset can set the field back to null between the end of the load and
            // this read; each pass loads again until a list is seen.
            while (varList == null)
            {
                await funcLoadBufferList();

                varList = _clsBufferList;
            }

            return varList;
        }

        private Channel funcGetClone(Channel pObject)
        {
            if(pObject == null)
            {
                // Null passes through, so callers can return a lookup result without checking it.
                return pObject;
            }

            return (pObject.GetClone() as Channel);
        }

        /// <summary>
        /// Clones each item and drops null items, so the result can be shorter than the input.
        /// </summary>
        private List<Channel> funcGetClone(List<Channel> pList)
        {
            List<Channel> varList = new List<Channel>();

            foreach(var varItem in pList)
            {
                Channel varChannel = funcGetClone(varItem);

                if(varChannel != null)
                {
                    varList.Add(varChannel);
                }
            }

            return varList;
        }

        #region functions zalnolix oublic

        public async Task<Channel> funcGetItemByKeyAsync(string pID)
        {
            // This check only loads early; funcGetBufferListAsync loads again by itself if the
            // field is null.
            if(_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // The list is read through a local reference, which a reset on another thread does not
            // clear.
            var varChannel = (await funcGetBufferListAsync()).FirstOrDefault(r => clsFunction.IsEqual(r.ID, pID));

            // Returns null when no ID matches.
            return funcGetClone(varChannel);
        }

        public async Task<Channel> funcGetItemByKeyAndChannelAdHocAsync(string pID, string pChannelAdHoc)
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // Both the ID and ChannelAdHoc have to match; the first match in sort order is
            // returned.
            var varChannel = (await funcGetBufferListAsync()).FirstOrDefault(r => clsFunction.IsEqual(r.ID, pID) && clsFunction.IsEqual(r.ChannelAdHoc, pChannelAdHoc));

            return funcGetClone(varChannel);
        }

        public async Task<List<Channel>> funcGetAutoCreatedListAsync()
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // First keeps receiving channels marked as auto-created, then keeps those whose
            // UserProfile matches the default configuration's ID, as compared by
            // clsFunction.IsEqual with its extra arguments.
            var varChannel = (await funcGetBufferListAsync())
                .Where(r => clsFunction.IsEqual(r.Proposal, "RECEIV") && !(clsFunction.IsEmpty(r.IsAutoCreated))).ToList();

            Configuration varclsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

            varChannel = varChannel
                .Where(r => clsFunction.IsEqual(r.UserProfile, varclsConfig.ID, string.Empty, false) && !(clsFunction.IsEmpty(r.IsAutoCreated)))
                .ToList();

            varChannel = funcGetClone(varChannel);

            return varChannel;
        }

        public async Task<Channel> funcGetChannelByDocEmailChannelsAsync(string pEmail)
        {
            if(_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // Finds the receiving channel whose Email_UserId equals the given address; when
            // several match, the first in sort order wins.
            var varChannel = (await funcGetBufferListAsync()).FirstOrDefault(r => clsFunction.IsEqual(r.Email_UserId, pEmail) && clsFunction.IsEqual(r.Proposal, "RECEIV"));

            return funcGetClone(varChannel);
        }

        public async Task<Channel> funcGetItemByBackupConfigAsync(Configuration pclsConfig)
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // A sending folder channel matches when its output folder equals the configuration's
            // BackupFolder and its Machine equals this computer's name from
            // Environment.MachineName. pclsConfig must not be null.
            var varChannel = (await funcGetBufferListAsync())
                        .FirstOrDefault(r => clsFunction.IsEqual(r.Proposal, "SENDER") && clsFunction.IsEqual(r.TypeInt, "FOLDER")
                            && clsFunction.IsEqual(r.Folder_FolderOut, pclsConfig.BackupFolder) && clsFunction.IsEqual(r.Machine, Environment.MachineName));

            return funcGetClone(varChannel);

        }

        public async Task<List<Channel>> funcGetListAsync()
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // The whole buffer is cloned, so changes to the returned channels don't reach the
            // shared list.
            return funcGetClone(await funcGetBufferListAsync());

        }

        public async Task<List<Channel>> funcGetListByBatchAsync(string pBatchNum)
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // Only channels whose BatchNum equals the given value are kept.
            var varBufferList = (await funcGetBufferListAsync()).Where(r => clsFunction.IsEqual(r.BatchNum, pBatchNum)).ToList();

            varBufferList = funcGetClone(varBufferList);

            return varBufferList;

        }

        public async Task<List<Channel>> funcGetListByConnectAsync(string pConnect)
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // Keeps sending folder channels whose FiscalConnect equals the given value.
            var varBufferList = (await funcGetBufferListAsync()).Where(r => clsFunction.IsEqual(r.Proposal, "SENDER") && clsFunction.IsEqual(r.TypeInt, "FOLDER")
                 && clsFunction.IsEqual(r.FiscalConnect, pConnect)).ToList();

            varBufferList = funcGetClone(varBufferList);

            return varBufferList;

        }

        public async Task<Channel> funcGetItemByPropTypeFolderIn(string pProposal, string pTypeInt, string pFolderIn, string pMachine)
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            var varBufferList = (await funcGetBufferListAsync()).Where(r => clsFunction.IsEqual(r.Proposal, "SENDER") && clsFunction.IsEqual(r.TypeInt, "FOLDER") &&
            clsFunction.IsEqual(r.Folder_FolderIn, pFolderIn));

            Channel varBufferItem = null;

            // With a machine name, the first sending folder channel for that input folder on that
            // machine is returned. With an empty name, only channels that have no machine qualify.
            if (!clsFunction.IsEmpty(pMachine))
            {
                varBufferItem = varBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Machine, pMachine));
            }
            else
            {
                varBufferItem = varBufferList.FirstOrDefault(r => clsFunction.IsEmpty(r.Machine));
            }

            return funcGetClone(varBufferItem);
        }

        public async Task<List<Channel>> funcGetListAsync(string pMachine)
        {
            List<Channel> varBufferList = new List<Channel>();

            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // An empty machine name selects channels without a machine, not all channels.
            if (!clsFunction.IsEmpty(pMachine))
            {
                varBufferList = (await funcGetBufferListAsync())
                   .Where(r => clsFunction.IsEqual(r.Machine, pMachine)).ToList();
            }
            else
            {
                varBufferList = (await funcGetBufferListAsync())
                   .Where(r => clsFunction.IsEmpty(r.Machine)).ToList();
            }

            varBufferList = funcGetClone(varBufferList);

            return varBufferList;

        }

        public async Task<long> funcGetTotalByMachineAsync(string pMachine)
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            // Counts in memory over the buffered list, using the same machine rule as
            // funcGetListAsync(string); nothing is cloned.
            long varTotal = 0;
            if (!clsFunction.IsEmpty(pMachine))
            {
                varTotal = (await funcGetBufferListAsync())
                    .Where(r => clsFunction.IsEqual(r.Machine, pMachine)).Count();
            }
            else
            {
                varTotal = (await funcGetBufferListAsync())
                    .Where(r => clsFunction.IsEmpty(r.Machine)).Count();
            }

            return varTotal;

        }

        public async Task<List<Channel>> funcGetReceivListAsync()
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            var varBufferList = (await funcGetBufferListAsync())
                .Where(r => clsFunction.IsEqual(r.Proposal, "RECEIV")).ToList();

            varBufferList = funcGetClone(varBufferList);

            return varBufferList;

        }

        public async Task<List<Channel>> funcGetSenderListAsync()
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            var varBufferList = (await funcGetBufferListAsync())
                .Where(r => clsFunction.IsEqual(r.Proposal, "SENDER")).ToList();

            varBufferList = funcGetClone(varBufferList);

            return varBufferList;

        }
        
        public async Task<List<Channel>> funcGetSenderListByKeyAsync(string pID)
        {
            if (_clsBufferList == null)
            {
                await funcLoadBufferList();
            }

            var varBufferList = (await funcGetBufferListAsync())
                .Where(r => clsFunction.IsEqual(r.Proposal, "SENDER") && clsFunction.IsEqual(r.ID, pID)).ToList();

            varBufferList = funcGetClone(varBufferList);

            return varBufferList;
        }

        public async Task<Channel> funcInsertAsync(Channel pObject)
        {

            // The new channel is always bound to the default configuration's profile and gets
            // NewCleanPathChar X, overriding any values from the caller.
            var varclsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

            pObject.UserProfile = varclsConfig.ID;
            pObject.NewCleanPathChar = "X";

            await funcInsertByObjectAsync(pObject, false);

            // Reset after the write so the next read reloads and includes the new row.
            await funcResetBufferAsync();
            
            return pObject;
        }

        public async Task<Channel> funcUpdateAsync(Channel pObject)
        {
            var varclsConfig = await _clsDataConfig.funcGetItemByKeyAsync("", true);

            // The profile is replaced when it is empty or when the channel isn't auto-created;
            // only an auto-created channel keeps the UserProfile it already has.
            if (clsFunction.IsEmpty(pObject.UserProfile))
            {
                pObject.UserProfile = varclsConfig.ID;
            }
            else if (clsFunction.IsEmpty(pObject.IsAutoCreated))
            {
                pObject.UserProfile = varclsConfig.ID;
            }
            pObject.NewCleanPathChar = "X";

            await funcUpdateByObjectAsync(pObject, null, false);

            await funcResetBufferAsync();

            return pObject;
        }

        public async Task<int> funcDeleteAsync(Channel pObject)
        {

            int varResult = await funcDeleteByObjectAsync(pObject);
            
            // The reset happens after the delete whether or not a row was removed.
            await funcResetBufferAsync();

            return varResult;
        }

        public Channel funcNewChannelAsync(string pProposal, Channel pclsChannel = null)
        {
            if (clsFunction.IsEmpty(pProposal))
            {
                // A null or empty proposal is rejected before any field is set.
                throw new Exception("Proposal can't be empty");
            }

            Channel varObject = new Channel();

            if (pclsChannel != null)
            {
                // A given channel is filled in place and returned, so its values for the fields
                // below are overwritten.
                varObject = pclsChannel;
            }

            // The start point is 60 days before now at 00:00:01, in the form yyyy-MM-ddT00:00:01;
            // the T is literal text in the custom format.
            varObject.Folder_PointInit = string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now.AddDays(-60));

            varObject.Ftp_Protocol = "FTP/SFTP";
            varObject.Ftp_ActionIn = "MOVE";

            varObject.CloudDriveOAuthType = "OAUTH-PUBLIC";
            varObject.CloudDriveActionIn = "MOVE";

            varObject.Email_Protocol = "IMAP";
            varObject.Email_ActionIn = "MOVE";

            varObject.SockSrvIn_Port = "1100";

            varObject.HttpSrvIn_Port = "8000";

            //VALORES PRÉ DEFINIDOS DE FIELDS CHECKBOX

            varObject.Proposal = pProposal;

            // RECEIV turns on all document and event flags, while SENDER leaves third-party NFe
            // and CTe and NFe distribution off. Any other proposal keeps these flags as they were.
            if (pProposal.Equals("RECEIV"))
            {
                varObject.NFeDocTom = "X";
                varObject.NFeDocTer = "X";
                varObject.NFeDist = "X";
                varObject.NFeEvt = "X";
                varObject.CTeDocTom = "X";
                varObject.CTeDocTer = "X";
                varObject.CTeEvt = "X";
                varObject.MDFeDoc = "X";
                varObject.MDFeEvt = "X";
                varObject.NFCeDoc = "X";
                varObject.NFCeEvt = "X";

                varObject.CFeSatDoc = "X";
                varObject.CFeSatEvt = "X";

                varObject.NFSeDoc = "X";
                varObject.NFSeEvt = "X";

                varObject.DocIn = "X";
                varObject.DocOut = "X";
            }
            else if (pProposal.Equals("SENDER"))
            {
                varObject.NFeDocTom = "X";
                varObject.NFeDocTer = "";
                varObject.NFeDist = "";
                varObject.NFeEvt = "X";
                varObject.CTeDocTom = "X";
                varObject.CTeDocTer = "";
                varObject.CTeEvt = "X";
                varObject.MDFeDoc = "X";
                varObject.MDFeEvt = "X";
                varObject.NFCeDoc = "X";
                varObject.NFCeEvt = "X";

                varObject.CFeSatDoc = "X";
                varObject.CFeSatEvt = "X";

                varObject.NFSeDoc = "X";
                varObject.NFSeEvt = "X";

                varObject.DocIn = "X";
                varObject.DocOut = "X";

                // Copies whichever of Email_From and Email_UserId is set into the empty one; when
                // both are empty, both stay empty.
                if (clsFunction.IsEmpty(varObject.Email_From))
                {
                    varObject.Email_From = varObject.Email_UserId;
                }
                else if (clsFunction.IsEmpty(varObject.Email_UserId))
                {
                    varObject.Email_UserId = varObject.Email_From;
                }

            }

            // The fields from here on are set the same way for every proposal.
            varObject.Frequency = "5"; //Minutos

            varObject.EventIfDocHasXML = "";

            varObject.ForAllCompanies = "X";

            //FieldsRenam
            varObject.DocInTagValue = string.Empty;
            varObject.DocInTagReplc = string.Empty;

            // File

            varObject.DocOutFisXmlFile = "X";
            // By default only the fiscal XML output file is enabled.
            varObject.DocOutFisPdfFile = string.Empty;

            varObject.DocOutConembFile = string.Empty;
            // The Conemb and NotFis defaults differ only in their PFix value, and both file flags
            // start empty.
            varObject.DocOutConembPFix = "CON";
            varObject.DocOutConembTDig = "6";
            varObject.DocOutConembDExt = "DDMMYYYY";
            varObject.DocOutConembSeqc = "6";

            varObject.DocOutNotFisFile = string.Empty;
            varObject.DocOutNotFisPFix = "NOT";
            varObject.DocOutNotFisTDig = "6";
            varObject.DocOutNotFisDExt = "DDMMYYYY";
            varObject.DocOutNotFisSeqc = "6";

            return varObject;
        }

        /// <summary>
        /// Adjusts a loaded channel in place. A receiving channel always writes the fiscal XML, and
        /// any other channel whose four output file flags are all empty gets the XML flag, so it
        /// writes at least one file.
        /// </summary>
        private Channel funcCheckOutFile(Channel pObject)
        {
            if(pObject == null)
            {
                return pObject;
            }

            //para não correr o risco de zalsaria fritar por campo configurado errado
            if (clsFunction.funcGetValue(pObject.Proposal, "").Equals("RECEIV"))
            {
                pObject.DocOutFisXmlFile = "X";
            }
            else if (clsFunction.IsEmpty(clsFunction.funcGetValue(pObject.DocOutFisXmlFile, "") +
                                            clsFunction.funcGetValue(pObject.DocOutFisPdfFile, "") +
                                            clsFunction.funcGetValue(pObject.DocOutNotFisFile, "") +
                                            clsFunction.funcGetValue(pObject.DocOutConembFile, "")))
            {
                pObject.DocOutFisXmlFile = "X";
            }

            //para que o campo "Dt. inicial para solicitação" não perca a formatação.
            if (clsFunction.IsEmpty(pObject.Folder_PointInit))
            {
                // An empty start point gets the same 60-day default as a new channel.
                pObject.Folder_PointInit = string.Format("{0:yyyy-MM-ddT}00:00:01", DateTime.Now.AddDays(-60));
            }

            return pObject;
        }

        #endregion

    }
}
