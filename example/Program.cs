/*
 * Runs the data library end to end: it gets a database from clsZalnolixFactory, opens it and
 * initializes the schema, then stores and reads back a tag, a parameter and a fiscal document with
 * one item. The tag and document inserts are each guarded by a lookup, so a second run finds those
 * records instead of inserting them again. Exit code 1 means opening or initializing reported an
 * error, and 0 means the run reached its end.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal.io;

namespace example
{
    /// <summary>
    /// Uses the data library as the monitor does: the database from the factory, the schema, then
    /// a tag, a parameter and a document with an item stored and read back.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            // Main blocks on the async run so that its result becomes the process exit code.
            return funcRunAsync().GetAwaiter().GetResult();
        }

        private static async Task<int> funcRunAsync()
        {
            using (var varDatabase = await new clsZalnolixFactory().funcGetClassAsync())
            {
                var varOpen = await varDatabase.funcOpenAsync();
                // Initialization runs only when opening had no error; otherwise the open result is
                // carried on, so the single check below covers both steps.
                var varInit = varOpen.HasError ? varOpen : await varDatabase.funcInitializeAsync(false);
                if (varInit.HasError)
                {
                    Console.WriteLine(varInit.funcGetAllMessageResult(true));
                    return 1;
                }
                Console.WriteLine("Database: " + varDatabase.funcGetZalnolixType() + " " + new clsZalnolixFactory().funcGetLocalDatabasePath());
                Console.WriteLine("Schema created now: " + varInit.ActionDone);
            }

            var varDataTag = new clsDataTag();
            if (!await varDataTag.funcExistAsync("URGENT"))
            {
                await varDataTag.funcInsertAsync(new Tag { Code = "URGENT", Nome = "Urgente", Color = "Red" });
            }
            var varTag = await varDataTag.funcGetItemByKeyAsync("URGENT");
            Console.WriteLine("Tag: " + varTag.Code + " " + varTag.Nome + " " + varTag.Color);

            var varDataParameter = new clsDataParameter();
            await varDataParameter.funcSetAsync("EXAMPLE-RUNS", (varDataParameter.funcGetAsync("EXAMPLE-RUNS", false).Result.Length + 1).ToString(), true);
            Console.WriteLine("Parameter EXAMPLE-RUNS: " + await varDataParameter.funcGetAsync("EXAMPLE-RUNS", false, true));

            var varKey = "35240112345678000195550010000012341000012345";
            var varDataDoc = new clsDataDoc();
            var varDocument = varDataDoc.funcGetDocFromKey("12345678000195", varKey);
            varDocument.Valor = "150,00";
            // The item is inserted only together with a new document, so a rerun adds no second
            // item under the key.
            if (await varDataDoc.funcGetItemByKeyAsync(varDocument.Filial, varKey) == null)
            {
                await varDataDoc.funcInsertAsync(varDocument);
                await new clsDataDocItem().funcInsertAsync(new DocItem { Chave = varKey, nItem = "1", xProd = "Parafuso", qCom = "10" });
            }
            var varStored = await varDataDoc.funcGetItemByKeyAsync(varDocument.Filial, varKey);
            Console.WriteLine("Document: " + varStored.Chave + " model " + varStored.Model + " number " + varStored.Num + " issued " + varStored.DtEmi + " value " + varStored.Valor);
            // Items are listed by the access key alone, while the document is looked up with its
            // Filial as well.
            foreach (var varItem in await new clsDataDocItem().funcGetListByChaveAsync(varKey))
            {
                Console.WriteLine("  item " + varItem.nItem + ": " + varItem.xProd + " x " + varItem.qCom);
            }
            return 0;
        }
    }
}
