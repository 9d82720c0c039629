/*
 * Loads and stores certificate contents (serial, password, binary content and sync flag) and keeps
 * the linked certificate record in step. How the content is stored depends on the database type
 * reported by clsZalnolixFactory. With SQLLITE the content is a Base64 text column read through
 * CertContentText. Otherwise the row is read without the binary column, and the content is fetched
 * or written by separate binary calls. A static single-entry cache holds the last item read by
 * serial, and list, insert and delete calls replace it with an empty entry so the next lookup
 * reads the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MySql.Data.MySqlClient;
using Oracle.ManagedDataAccess.Client;
using FirebirdSql.Data.FirebirdClient;
using Sap.Data.Hana;
using iAnywhere.Data.SQLAnywhere;
using Npgsql;
using System.Data.SQLite;

using util.fiscal.io;

namespace data.fiscal.io
{
    public class clsDataCertContent : clsAbsDataAccess<CertContent>
    {
        #region variable

        #endregion

        #region const

        public clsDataCertContent() : base()
        {

        }

        #endregion

        #region functions zalnolix

        /// <summary>
        /// Shared by all instances; it is replaced with a new empty entry whenever the cached value
        /// has to be dropped.
        /// </summary>
        private static CertContent _clsBuffer = new CertContent();

        public async Task<CertContent> funcGetItemByKeyAsync(string pSerial)
        {
            // An empty serial returns null without touching the cache or the database.
            if(clsFunction.IsEmpty(pSerial))
            {
                return null;
            }

            // The cache is used only when the serial matches and the cached stream can still be
            // read, so a disposed or closed stream forces a reload.
            // The cache is read once into a local, so another thread replacing it cannot mix two
            // entries in the checks and the clone.
            CertContent varBuffer = _clsBuffer;
            if(clsFunction.IsEqual(varBuffer.Serial, pSerial) && varBuffer.Content != null && varBuffer.Content.CanRead)
            {
                // The caller receives the result of GetClone, not the cached object itself.
                return (varBuffer.GetClone() as CertContent);
            }

            // The cache is cleared before the query, so when the serial isn't found, the old entry
            // is gone as well.
            _clsBuffer = new CertContent();

            CertContent varCertContent = null;

            string varSerialSql = (pSerial ?? string.Empty).Replace("'", "''");

            if(new clsZalnolixFactory().funcGetZalnolixType().Equals("SQLLITE"))
            {
                var varSql = "Select * from certcontent";
                varSql += " Where Serial = '" + varSerialSql + "'";

                CertContentText varResul = (await funcAbsGetByFullSqlWithTypeAsync<CertContentText>(varSql)).FirstOrDefault();

                if(varResul == null)
                {
                    return null;
                }

                varCertContent = new CertContent();

                varCertContent.Serial = varResul.Serial;
                varCertContent.Password = varResul.Password;

                // The text column holds Base64, and decoding turns it back into the bytes wrapped
                // in a new MemoryStream. A value that isn't valid Base64 throws FormatException
                // here.
                varCertContent.Content = new System.IO.MemoryStream(Convert.FromBase64String(varResul.Content));
                varCertContent.Synced = varResul.Synced;
            }

            else
            {
                var varSql = "Select Serial, Password, Synced from certcontent";
                varSql += " Where Serial = '" + varSerialSql + "'";

                var varResul = await funcAbsGetByFullSqlAsync(varSql);

                CertContent varTempObjt = varResul.FirstOrDefault();

                if (varTempObjt == null)
                {
                    return null;
                }

                // Content is fetched with a second call keyed by the serial read from the row.
                varCertContent = new CertContent
                {
                    Serial = varTempObjt.Serial,
                    Password = varTempObjt.Password,
                    Content = await funcGetBinaryAsync("certcontent", "Serial", varTempObjt.Serial, "Content"),
                    Synced = varTempObjt.Synced
                };
            }

            if(varCertContent != null)
            {
                // The cache gets a clone and the caller gets the loaded object, so the two don't
                // share one instance.
                _clsBuffer = (varCertContent.GetClone() as CertContent);
            }

            return varCertContent;
        }

        public async Task<List<CertContent>> funcGetListAsync()
        {
            var varZalnolixType = new clsZalnolixFactory().funcGetZalnolixType();

            List<CertContent> varObjList = new List<CertContent>();

            if (varZalnolixType.Equals("SQLLITE"))
            {
                var varSql = "Select * from certcontent";
                var varResul = await funcAbsGetByFullSqlWithTypeAsync<CertContentText>(varSql);

                CertContent varCertContent;
                foreach (CertContentText varEachRow in varResul)
                {
                    varCertContent = new CertContent();

                    varCertContent.Serial = varEachRow.Serial;
                    varCertContent.Password = varEachRow.Password;

                    varCertContent.Content = new System.IO.MemoryStream(Convert.FromBase64String(varEachRow.Content));
                    varCertContent.Synced = varEachRow.Synced;

                    varObjList.Add(varCertContent);
                }
            }

            else
            {
                // Synced is selected with the other columns; Content is read separately below.
                var varSql = "Select Serial, Password, Synced from certcontent";
                varObjList = await funcAbsGetByFullSqlAsync(varSql);

                foreach (var item in varObjList)
                {
                    // One extra binary read per row, keyed by that row's Serial.
                    item.Content = await funcGetBinaryAsync("certcontent", "Serial", item.Serial, "Content");
                }
            }

            // The cache entry is discarded here as well, so the next key lookup reads from the
            // database.
            _clsBuffer = new CertContent();

            return varObjList;
        }

        public async Task<bool> funcExistAsync(string pSerial)
        {
            if (await funcGetItemByKeyAsync(pSerial) != null)
            {
                return true;
            }

            return false;
        }
        
        public async Task<int> funcInsertAsync(CertContent pObject, Certificate pclsCertificate)
        {
            int varResult = 0;

            if (clsFunction.IsEqual(new clsZalnolixFactory().funcGetZalnolixType(),"SQLLITE"))
            {
                // Only Serial, Password and Content are set. ToArray takes the whole MemoryStream
                // buffer regardless of the stream's position, and the bytes are stored as Base64
                // text.
                CertContentText varObject = new CertContentText()
                {
                    Serial = pObject.Serial,
                    Password = pObject.Password,
                    Content = Convert.ToBase64String(pObject.Content.ToArray())
                };

                varResult = await funcInsertByObjectAsync(varObject, false);
            }

            else
            {
                varResult = await funcPutBinaryAsync("certcontent", "Serial", pObject.Serial, "Password", pObject.Password, "Content", pObject.Content);
            }

            // When a certificate is given, its CrtMastKey takes the content's password. The
            // certificate row is then updated if one with that serial exists, or inserted
            // otherwise.
            if (pclsCertificate != null)
            {
                pclsCertificate.CrtMastKey = pObject.Password;

                clsDataCertificate varclsDataCert = new clsDataCertificate();

                if(await varclsDataCert.funcGetItemByKeyAsync(pclsCertificate.CrtSerial) != null)
                {
                    await varclsDataCert.funcUpdateAsync(pclsCertificate);
                }
                else
                {
                    await varclsDataCert.funcInsertAsync(pclsCertificate);
                }
               
            }

            _clsBuffer = new CertContent();

            return varResult;
        }

        
        public async Task<int> funcDeleteAsync(CertContent pCertCont)
        {
            clsDataCertificate varclsDataCert = new clsDataCertificate();

            // The content row is deleted first; the certificate with the same serial is then
            // looked up and deleted if present.
            int varResult = await funcDeleteByObjectAsync(pCertCont);

            Certificate varCertificate = await varclsDataCert.funcGetItemByKeyAsync(pCertCont.Serial);

            if (varCertificate != null)
            {
                await varclsDataCert.funcDeleteAsync(varCertificate);
            }

            _clsBuffer = new CertContent();

            return varResult;
        }

        #endregion
    }
}
