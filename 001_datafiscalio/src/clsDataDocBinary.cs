/*
 * Stores and fetches whole files as binary blobs in the docbinary table, keyed by its DocName
 * column, and deletes them one at a time or in batches tied to other records. Put methods take the
 * content from a file, an XmlDocument or a caller's stream and pass it to the base class's
 * funcPutBinaryAsync. Get methods read it back with funcGetBinaryAsync and can write it to a local
 * path. Unless a raw identity is given, the key is the file name reduced by funcGetDocName to its
 * lower-case last segment. Each instance remembers the last key it stored and skips a put that
 * repeats it, so reusing one instance for unrelated uploads shares that state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataDocBinary : clsAbsDataAccess<DocBinary>
    {
        /// <summary>
        /// Key of the last put on this instance that reported more than zero rows. A later put with
        /// an equal key returns 1 at once and never touches the database.
        /// </summary>
        string _LastDocName = string.Empty;
        
        #region PutGet document

        /// <summary>
        /// Returns the stored content as a stream. With pUseRawName true the name is used as the
        /// key unchanged. Otherwise it is normalised the way the put methods do it, so
        /// "C:\Docs\A.XML" looks up "a.xml".
        /// </summary>
        public async Task<MemoryStream> funcGetAsync(string pFileName, bool pUseRawName=false)
        {
            string varStrsQL = pFileName;
            if (pUseRawName == false)
            {
                varStrsQL = funcGetDocName(varStrsQL);
            }
            var varRetFunc = await funcGetBinaryAsync("docbinary", "DocName" , varStrsQL, "Content");
            return varRetFunc;
        }

        /// <summary>
        /// Makes sure the document is on disk and returns its fixed path. An existing file is
        /// reused without checking the store. Otherwise the content is fetched by the normalised
        /// name and written to that path. When the store returns a null or zero-length stream, the
        /// path is still returned even though no file was written.
        /// </summary>
        public async Task<string> funcGetInLocalAsync(string pFileName)
        {
            try
            {
                var varFileName = clsFunction.funcFixFilePath(pFileName);
                if (File.Exists(varFileName))
                {
                    return varFileName;
                }
                var varSqlStr = funcGetDocName(pFileName);
                using (MemoryStream varMemoryStream = await funcGetBinaryAsync("docbinary", "DocName", varSqlStr, "Content"))
                {
                    if (varMemoryStream == null)
                    {
                        return varFileName;
                    }
                    if (varMemoryStream.Length == 0)
                    {
                        return varFileName;
                    }
                    bool varExitLoop = false;
                    var varCounter = 0;
                    while (varExitLoop == false)
                    {
                        varCounter = varCounter + 1;
                        try
                        {
                            // Rewinds before each attempt, because the fetched stream's position
                            // is not assumed to be at the start and a failed copy may have moved
                            // it.
                            varMemoryStream.Position = 0;
                            // FileMode.Create truncates any partial file left behind by an earlier
                            // failed attempt.
                            using (FileStream varFileStream = new FileStream(varFileName, FileMode.Create, FileAccess.Write))
                            {
                                varMemoryStream.CopyTo(varFileStream);
                            }
                            varExitLoop = true;
                        }
                        catch
                        {
                            // Allows up to six attempts, one second apart. The check runs after
                            // the counter is raised, so the sixth failure (counter 6) rethrows.
                            if (varCounter > 5)
                            {
                                varExitLoop = true;
                                throw;
                            }
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }
                }
                // The success path returns the fixed path, as the other exits do.
                return varFileName;
            }
            catch (NotImplementedException)
            {
                // A NotImplementedException from anywhere in the body becomes an empty path
                // instead of an error. Every other exception propagates unchanged.
                return string.Empty;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Variant keyed by a raw identity instead of a file name. Any file already at the path is
        /// deleted first, so the result always comes from the store. If the store returns nothing,
        /// the returned path names a file that no longer exists.
        /// </summary>
        public async Task<string> funcGetInLocalAsync(string pIdentity, string pFileName)
        {
            try
            {
                var varFileName = clsFunction.funcFixFilePath(pFileName);
                if (File.Exists(varFileName))
                {
                    File.Delete(varFileName);
                }
                using (MemoryStream varMemoryStream = await funcGetBinaryAsync("docbinary", "DocName", pIdentity, "Content"))
                {
                    if (varMemoryStream == null)
                    {
                        return varFileName;
                    }
                    if (varMemoryStream.Length == 0)
                    {
                        return varFileName;
                    }
                    bool varExitLoop = false;
                    var varCounter = 0;
                    while (varExitLoop == false)
                    {
                        varCounter = varCounter + 1;
                        try
                        {
                            varMemoryStream.Position = 0;
                            using (FileStream varFileStream = new FileStream(varFileName, FileMode.Create, FileAccess.Write))
                            {
                                varMemoryStream.CopyTo(varFileStream);
                            }
                            varExitLoop = true;
                        }
                        catch
                        {
                            if (varCounter > 5)
                            {
                                varExitLoop = true;
                                throw;
                            }
                            await Task.Delay(TimeSpan.FromSeconds(1));
                        }
                    }
                }
                return varFileName;
            }
            catch (NotImplementedException)
            {
                return string.Empty;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the docbinary rows whose docname equals the identity as given, with its quotes
        /// escaped. No funcGetDocName normalisation is applied here.
        /// </summary>
        public async Task<int> funcDeleteAsync(string pIdentity)
        {
            var varStr = "docname = '" + funcSqlText(pIdentity) + "'";
            var varRetFunc = await funcDeleteByFilterAsync("docbinary", varStr);
            return varRetFunc;
        }
        
        /// <summary>
        /// Stores under pIdentity; the repeat check and _LastDocName also use pIdentity, so two
        /// identities with the same file name are stored separately.
        /// </summary>
        public async Task<int> funcPutAsync(string pIdentity, string pFileName)
        {
            var varRetFunc = 0;
            var varDocName = pIdentity;
            // Compares against the last successful put only. A failed put leaves _LastDocName
            // unchanged, so the same key can be retried.
            if (clsFunction.IsEqual(_LastDocName, varDocName))
            {
                return 1;
            }
            using (MemoryStream varMemoryStream = new MemoryStream())
            {
                // The whole file is buffered in memory before the write.
                using (var varFileStream = File.OpenRead(pFileName))
                {
                    varFileStream.CopyTo(varMemoryStream);
                }
                varRetFunc = await funcPutBinaryAsync("docbinary", "DocName", pIdentity, "Content", varMemoryStream);
                if (varRetFunc > 0)
                {
                    _LastDocName = (string)varDocName.Clone();
                }
            }
            return varRetFunc;
        }
        
        /// <summary>
        /// Same flow keyed by the normalised file name. Two paths with the same last segment, such
        /// as "a\x.xml" and "b\X.XML", both map to "x.xml", so when they come back to back the
        /// second is skipped as a repeat.
        /// </summary>
        public async Task<int> funcPutAsync(string pFileName)
        {
            var varRetFunc = 0;
            var varDocName = funcGetDocName(pFileName);
            if (clsFunction.IsEqual(_LastDocName, varDocName))
            {
                return 1;
            }
            using (MemoryStream varMemoryStream = new MemoryStream())
            {
                using (var varFileStream = File.OpenRead(pFileName))
                {
                    varFileStream.CopyTo(varMemoryStream);
                }
                varRetFunc = await funcPutBinaryAsync("docbinary", "DocName", varDocName, "Content", varMemoryStream);
                if (varRetFunc > 0)
                {
                    _LastDocName = (string)varDocName.Clone();
                }
            }
            return varRetFunc;
        }

        /// <summary>
        /// Serialises the XML document into memory and stores it under the normalised name.
        /// pFileName is only used to derive the key; no file is read.
        /// </summary>
        public async Task<int> funcPutAsync(string pFileName, XmlDocument pXmlDocument)
        {
            var varRetFunc = 0;
            var varDocName = funcGetDocName(pFileName);
            if (clsFunction.IsEqual(_LastDocName, varDocName))
            {
                return 1;
            }
            using (MemoryStream varMemoryStream = new MemoryStream())
            {
                pXmlDocument.Save(varMemoryStream);
                varRetFunc = await funcPutBinaryAsync("docbinary", "DocName", varDocName, "Content", varMemoryStream);
                if (varRetFunc > 0)
                {
                    _LastDocName = (string)varDocName.Clone();
                }
            }
            return varRetFunc;
        }

        public async Task<int> funcPutAsync(string pFileName, MemoryStream pMemoryStream)
        {
            var varRetFunc = 0;
            var varDocName = funcGetDocName(pFileName);
            if (clsFunction.IsEqual(_LastDocName, varDocName))
            {
                return 1;
            }
            // The caller's stream is passed on as it is, and its position is not reset here.
            varRetFunc = await funcPutBinaryAsync("docbinary", "DocName", varDocName, "Content", pMemoryStream);
            if (varRetFunc > 0)
            {
                _LastDocName = (string)varDocName.Clone();
            }
            return varRetFunc;
        }

        /// <summary>
        /// Builds the storage key. FileInfo.Name keeps the text after the last directory separator,
        /// and the result is lower-cased, so "D:\in\NFe35.XML" gives "nfe35.xml". If FileInfo
        /// rejects the path, the whole input is lower-cased and used instead.
        /// </summary>
        public string funcGetDocName(string pFileName)
        {
            var varRetFunc = string.Empty;
            pFileName = clsFunction.funcGetValue(pFileName, "");
            try
            {
                FileInfo varFileInfo = new FileInfo(pFileName);
                varRetFunc = varFileInfo.Name;
                varRetFunc = varRetFunc.ToLower();
            }
            catch
            {
                varRetFunc = pFileName.ToLower();
            }
            return varRetFunc;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal; for example, a'b
        /// becomes a''b.
        /// </summary>
        private static string funcSqlText(string pValue)
        {
            return clsFunction.funcGetValue(pValue, "").Replace("'", "''");
        }

        #endregion PutGet document

        #region Release

        /// <summary>
        /// Deletes blobs whose docname starts with any of the documents' keys. Each distinct Chave
        /// gets a trailing % and goes into a LIKE filter, so stored names made of the key plus a
        /// suffix are removed together. An empty list deletes nothing and returns 0.
        /// </summary>
        public async Task<int> funcReleaseDocFiscalAsync(List<Document> pDocList)
        {
            var varRetFunc = 0;
            if (pDocList.Count <= 0)
            {
                return varRetFunc;
            }
            var varListStr = pDocList.Select(r => r.Chave + @"%").Distinct().ToList();
            var varStrFilterSql = funcGetSqlLike("docname", varListStr);
            varRetFunc = await funcDeleteByFilterAsync(varStrFilterSql);
            return varRetFunc;
        }

        public async Task<int> funcReleaseAuditAsync(List<DocFiscal> pDocFiscalList)
        {
            var varRetFunc = 0;
            if (pDocFiscalList.Count <= 0)
            {
                return varRetFunc;
            }
            // Matches one docname per distinct DocIdnt exactly, through an IN filter.
            var varListStr = pDocFiscalList.Select(r => r.DocIdnt).Distinct().ToList();
            var varStrFilterSql = funcGetSqlIn("docname", varListStr);
            varRetFunc = await funcDeleteByFilterAsync(varStrFilterSql);
            return varRetFunc;
        }

        public async Task<int> funcReleaseDueHeaderAsync(List<DueHeader> pDueHeaderList)
        {
            var varRetFunc = 0;
            if (pDueHeaderList.Count <= 0)
            {
                return varRetFunc;
            }
            var varListStr = pDueHeaderList.Select(r => r.GuidJsonBin).Distinct().ToList();
            var varStrFilterSql = funcGetSqlIn("docname", varListStr);
            varRetFunc = await funcDeleteByFilterAsync(varStrFilterSql);
            return varRetFunc;
        }

        /// <summary>
        /// Same exact-match delete, but funcGetListByBlock first splits the distinct links using
        /// pPageSize. Each block is deleted with its own IN filter, and the counts are summed into
        /// a long.
        /// </summary>
        public async Task<long> funcReleaseDueLinkAsync(List<DueLink> pDueLinkList, int pPageSize)
        {
            long varRetFunc = 0;
            if (pDueLinkList.Count <= 0)
            {
                return varRetFunc;
            }
            var varListStr = pDueLinkList.Select(r => r.DocLink).Distinct().ToList();
            var varNewListOfList = funcGetListByBlock(varListStr, pPageSize);
            foreach (List<string> varValuesList in varNewListOfList)
            {
                var varStrFilterSql = funcGetSqlIn("docname", varValuesList);
                varRetFunc += await funcDeleteByFilterAsync(varStrFilterSql);
            }
            return varRetFunc;
        }
        #endregion Release
    }
}
