/*
 * Caches the whole truck table in a static list shared by every instance. The list is loaded on
 * first read, ordered by Transportadora, and dropped after each insert, update or delete so the
 * next read reloads it. A static SemaphoreSlim with one slot serialises loading and resetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using util.fiscal.io;

namespace data.fiscal.io
{
  public class clsDataTruck : clsAbsDataAccess<Truck>
  {
    private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
    private static List<Truck> _clsBufferList = new List<Truck>();

    private async Task<bool> funcLoadBufferListAsync()
    {
      try
      {
        await _semaphore.WaitAsync();
        // The count is checked again under the semaphore, so callers that queued behind another
        // load return without querying.
        if (_clsBufferList.Count > 0)
          return true;

        // Replaces the list reference rather than filling the existing list.
        _clsBufferList = await funcGetByFilterAsync("", "Transportadora ASC");
      }
      finally
      {
        _semaphore.Release();
      }
      return true;
    }

    public async Task<bool> funcResetBufferAsync()
    {
      try
      {
        await _semaphore.WaitAsync();
        _clsBufferList = new List<Truck>();
      }
      finally
      {
        _semaphore.Release();
      }

      return true;
    }

    public async Task<Truck> funcGetItemByKeyAsync(string pPlaca)
    {
      if (_clsBufferList.Count <= 0)
        await funcLoadBufferListAsync();

      // Returns the first truck whose Placa passes clsFunction.IsEqual with a third argument of
      // true, or null if none matches.
      return _clsBufferList.FirstOrDefault(r => clsFunction.IsEqual(r.Placa, pPlaca, true));
    }

    public async Task<List<Truck>> funcGetListAsync()
    {
      if (_clsBufferList.Count <= 0)
        await funcLoadBufferListAsync();

      // ToList returns a new list, so callers that add or remove items do not change the cache.
      return _clsBufferList.ToList();
    }

    public async Task<int> funcDeleteAsync(Truck pObject)
    {
      var varResult = await funcDeleteByObjectAsync(pObject);
      // The write goes through first, then the cache is dropped. The base's result is returned.
      await funcResetBufferAsync();

      return varResult;
    }

    public async Task<int> funcInsertAsync(Truck pObject)
    {
      var varResult = await funcInsertByObjectAsync(pObject);
      await funcResetBufferAsync();

      return varResult;
    }

    public async Task<int> funcUpdateAsync(Truck pObject)
    {
      var varResult = await funcUpdateByObjectAsync(pObject);
      await funcResetBufferAsync();

      return varResult;
    }
  }
}
