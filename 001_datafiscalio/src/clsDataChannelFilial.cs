/*
 * Keeps links between channels and Filial values in a static list that is loaded from the database
 * on first use and shared by every instance. Lookups copy the field into a local and load until it
 * is non-null, so a concurrent reset can't leave them with null, and a semaphore serialises load
 * and reset. The active-list methods combine this with clsDataChannel: a channel counts for a
 * Filial when its ForAllCompanies flag is set or a link for the pair exists. Every write goes to
 * the database and then drops the list, so the next read reloads it.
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
    public class clsDataChannelFilial : clsAbsDataAccess<ChannelFilial>
    {
        #region variable
        private static List<ChannelFilial> _clsBufferList = null;

        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        #endregion

        #region const

        public clsDataChannelFilial() : base()
        {
            
        }

        #endregion

        public async Task<bool> funcResetBufferAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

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

                // Rechecked after acquiring the semaphore, so only one of the waiting callers
                // queries the database.
                if (_clsBufferList != null)
                {
                    return true;
                }

                _clsBufferList = (await funcGetByFilterAsync("", "")).ToList();
            }
            finally
            {
                _semaphore.Release();
            }

            return true;
        }


        #region functions zalnolix

        public async Task<ChannelFilial> funcGetItemByKeyAsync(string pChannel, string pFilial)
        {
            List<ChannelFilial> varList;
            // The assignment inside the condition reads the shared field once per pass, and the
            // loop repeats if a reset cleared it after the load.
            while ((varList = _clsBufferList) == null)
            {
                await funcLoadBufferList();
            }

            // Returns the buffered object itself, not a clone, or null when the pair has no link.
            var varResul = varList.FirstOrDefault(r => clsFunction.IsEqual(r.ChannelId, pChannel) && clsFunction.IsEqual(r.FilialId, pFilial));

            return varResul;
        }

        public async Task<List<ChannelFilial>> funcGetListByChannelAsync(string pChannel)
        {
            List<ChannelFilial> varList;
            while ((varList = _clsBufferList) == null)
            {
                await funcLoadBufferList();
            }

            // All links of one channel, in the order they were loaded.
            var varResul = varList.Where(r => clsFunction.IsEqual(r.ChannelId, pChannel));

            return varResul.ToList();
        }

        public async Task<List<ChannelFilial>> funcGetListByFilialAsync(string pFilial)
        {
            List<ChannelFilial> varList;
            while ((varList = _clsBufferList) == null)
            {
                await funcLoadBufferList();
            }

            var varResul = varList.Where(r => clsFunction.IsEqual(r.FilialId, pFilial));

            return varResul.ToList();
        }

        public async Task<List<Channel>> funcGetActiveReceivListAsync(string pFilial)
        {
            List<Channel> varChannel_Active = new List<Channel>();

            // Channels come from clsDataChannel already cloned and limited to proposal RECEIV.
            var varChannel_All = await new clsDataChannel().funcGetReceivListAsync();

            if(varChannel_All == null)
            {
                return varChannel_Active;
            }

            foreach(Channel varEachItem in varChannel_All)
            {
                // A channel set for all companies is active without any link; otherwise one
                // buffered lookup per channel decides.
                if (!clsFunction.IsEmpty(varEachItem.ForAllCompanies))
                {
                    varChannel_Active.Add(varEachItem);
                }
                else if(await funcGetItemByKeyAsync(varEachItem.ID, pFilial) != null)
                {
                    varChannel_Active.Add(varEachItem);
                }
            }

            return varChannel_Active;
        }

        public async Task<List<Channel>> funcGetActiveSenderListAsync(string pFilial)
        {
            List<Channel> varChannel_Active = new List<Channel>();

            // Same rule as the receiving list, applied to sending channels.
            var varChannel_All = await new clsDataChannel().funcGetSenderListAsync();

            if (varChannel_All == null)
            {
                return varChannel_Active;
            }

            foreach (Channel varEachItem in varChannel_All)
            {
                if (!clsFunction.IsEmpty(varEachItem.ForAllCompanies))
                {
                    varChannel_Active.Add(varEachItem);
                }
                else if (await funcGetItemByKeyAsync(varEachItem.ID, pFilial) != null)
                {
                    varChannel_Active.Add(varEachItem);
                }
            }

            return varChannel_Active;
        }

        public async Task<bool> funcIsActiveByFilialAsync(Channel pclsChannel, string pFilial)
        {
            // pclsChannel must not be null. The result is true when the channel applies to all
            // companies or when a link with this Filial exists.
            if (!clsFunction.IsEmpty(pclsChannel.ForAllCompanies))
            {
                return true;
            }
            else if(await funcGetItemByKeyAsync(pclsChannel.ID, pFilial) == null)
            {
                return false;
            }

            return true;
        }

        public async Task<int> funcInsertAsync(ChannelFilial pObject)
        {
            int varResult = await funcInsertByObjectAsync(pObject, false);

            // Reset after each write so buffered lookups see the change.
            await funcResetBufferAsync();

            return varResult;
        }

        public async Task<int> funcUpdateAsync(ChannelFilial pObject)
        {
            int varResult = await funcUpdateByObjectAsync(pObject, null, false);

            await funcResetBufferAsync();

            return varResult;
        }

        public async Task<int> funcDeleteAsync(ChannelFilial pObject)
        {
            int varResult = await funcDeleteByObjectAsync(pObject);

            await funcResetBufferAsync();

            return varResult;
        }

        public async Task<int> funcDeleteByChannelAsync(string pChannel)
        {
            // Deletes every link row of the channel through a filter; quotes in the ID are doubled
            // to keep the literal intact.
            string varFilter = "ChannelId = '" + (pChannel ?? string.Empty).Replace("'", "''") + "'";

            int varResult = await funcDeleteByFilterAsync(varFilter);

            await funcResetBufferAsync();

            return varResult;
        }
        #endregion

    }
}
