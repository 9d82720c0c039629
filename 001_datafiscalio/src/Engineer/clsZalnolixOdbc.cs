using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.IO;
using System.Threading.Tasks;
using util.fiscal.io;
using Dapper;

namespace data.fiscal.io.Engineer
{
    /// <summary>
    /// Connection-driver engine. One OdbcConnection is kept per instance and reused by every call;
    /// it is opened lazily on first use and reopened when found in any state other than Open or
    /// Connecting.
    /// </summary>
    public class clsZalnolixOdbc : clsAbsEngineer, intDatabase, IDisposable
    {
        private OdbcConnection _Connection;

        /// <summary>
        /// Static, so the value is shared by every instance of this class, not set per connection.
        /// </summary>
        static bool _HasPagination = true;

        /// <summary>
        /// Define a string de conexão com o banco de dados
        /// </summary>
        /// <param name="pConString">
        /// String de conexão com a base de dados
        /// </param>
        public clsZalnolixOdbc(String pConString,String pZalnolixName,String pZalnolixGuid)
        {
            // Define o tipo
            _ZalnolixType = "ODBCCON";
            // Inicializa o tipo de dialeto
            _ZalnolixDialect = "";
            // Inicializa a expressão regular de Dialeto
            System.Text.RegularExpressions.Match varMatch = System.Text.RegularExpressions.Regex.Match(pConString, @"\{([^}]*)\}");
            // Verifica se encontrou
            if (varMatch.Success)
            {
                // Atribui o dialeto
                _ZalnolixDialect = varMatch.Groups[1].Value.Trim();
            }
            // Atribui o nome do banco
            _ZalnolixName = pZalnolixName.ToLower();
            // The dialect is the text inside the first pair of braces in the connection string,
            // trimmed. For "Driver={ Some Driver };Server=x", it is "Some Driver". With no braces
            // it stays empty.
            _ZalnolixGuid = pZalnolixGuid;
            // The database name was lowercased above, so CREATE, DROP and the pg_database lookup
            // all use the lowercase form.
            _ConString = pConString;
        }

        /// <summary>
        /// Função que descarta da memória os componentes 
        /// Instanciados pela classe
        /// </summary>
        public void Dispose()
        {
            //Verifica se esta instanciado
            if (_Connection == null)
                //Sai do metodo
                return;
            //Fecha a conexao
            _Connection.Close();
            //Descarta a conexão
            _Connection.Dispose();
            //Atribui null
            _Connection = null;
        }

        /// <summary>
        /// Returns the shared connection and opens it if needed. Errors from opening are not passed
        /// back here, so callers may get a connection that is not Open, or a null one if the
        /// connection object was never created.
        /// </summary>
        public async Task<OdbcConnection> funcGetConnAsync()
        {
            if (_Connection == null)
            {
                await funcOpenAsync();
            }
            else
            {
                // An Open connection is reused as is, with no round trip to the server.
                if (_Connection.State.Equals(ConnectionState.Open))
                {
                    return _Connection;
                }
                else
                {
                    if (_Connection.State.Equals(ConnectionState.Connecting))
                    {
                        // Waits while the driver is still connecting, polling once a second for at
                        // most 5 polls (about 5 seconds). After that the connection is returned in
                        // whatever state it has reached.
                        int varCounter = 0;

                        // Aguarda finalizar o processo de conexão
                        while (_Connection.State.Equals(ConnectionState.Connecting))
                        {
                            // Aguarda um segundo
                            await Task.Delay(TimeSpan.FromSeconds(1));

                            // Incrementa o contador
                            varCounter++;
                            // Verifica se estourou o contador
                            if (varCounter >= 5)
                            {
                                // Sai do laço
                                break;
                            }
                        }
                        // Retorna a conexão
                        return _Connection;
                    }
                    // Closed or Broken connections are not reused. The reference is dropped and a
                    // new connection object is built from the same connection string.
                    _Connection = null;
                    await funcOpenAsync();
                }
            }
            return _Connection;
        }

        /// <summary>
        /// Failures come back as messages in the returned clsReturn instead of being thrown, so
        /// callers must check HasError.
        /// </summary>
        public override async Task<clsReturn> funcOpenAsync()
        {
            //Definição do retorno do método
            clsReturn varclsReturnFunc = new clsReturn();
            //Tratamento de erros
            try
            {
                //Abre a conexão
                varclsReturnFunc = await funcOpenConAsync();
                //Verifica retorno
                if (varclsReturnFunc.HasError)
                    //Sai do método
                    return varclsReturnFunc;
            }
            catch (Exception ex)
            {
                //Definição da mensagem
                String varMessage = "Erro ao abrir o banco de dados no IBM DB2." + Environment.NewLine;
                //Mensagens de erros
                varMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                //Monta a mensagem
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex, ""));
            }
            //Retorna o objeto de erro
            return varclsReturnFunc;
        }

        /// <summary>
        /// Always creates a new OdbcConnection, replacing any reference held in _Connection.
        /// </summary>
        private async Task<clsReturn> funcOpenConAsync()
        {
            //Definição do retorno do método
            clsReturn varclsReturnFunc = new clsReturn();
            //Tratamento de erros
            try
            {
                //Cria o objeto de conexão
                _Connection = new OdbcConnection(_ConString);
                //Abre a conexão com o banco de dados
                await _Connection.OpenAsync();
                //Lopp para aguardar a conexão com o banco de dados 
                while (_Connection.State.Equals(ConnectionState.Connecting));
            }
            catch (Exception ex)
            {
                //Definição da mensagem
                String varMessage = "Erro ao abrir o banco de dados." + Environment.NewLine;
                //Mensagens de erros
                varMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                //Monta a mensagem
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex, ""));
            }
            //Retorna o objeto de erro
            return varclsReturnFunc;
        }

        /// <summary>
        /// Only closes the connection and keeps the object. The next funcGetConnAsync sees it
        /// Closed and reopens it. If nothing was ever opened, the exception from the null reference
        /// is reported as a message.
        /// </summary>
        public override async Task<clsReturn> funcCloseAsync()
        {
            //Cria o objeto de retorno
            clsReturn varReturn = new clsReturn();
            try
            {
                //Fecha a conexao
                _Connection.Close();
            }
            catch (Exception ex)
            {
                //Variavel para armazenar as mensagens
                string varMessage = "Erro ao fechar o banco de dados." + Environment.NewLine;
                //Mensagens de erros
                varMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                //Adiciona a mensagem no objeto de retorno
                varReturn.AddMessage(new clsMessage("E", "9999", varMessage, ex, ""));
            }
            //Retorna o valor
            return varReturn;
        }

        /// <summary>
        /// The database name is placed directly in the statement text, so it must already be a
        /// valid identifier for the target server.
        /// </summary>
        public async Task<clsReturn> funcCreateDataBaseAsync()
        {
            //Definição do retorno do método
            clsReturn varclsReturnFunc = new clsReturn();
            //Tratamento de erros
            try
            {
                // Cria o nome do banco
                String varCreateDatabase = string.Empty;

                // Cria o comando para criação do banco de dados
                varCreateDatabase = "CREATE DATABASE " + _ZalnolixName + " WITH ENCODING = 'UTF8' CONNECTION LIMIT = -1;";

                // Executa o comando
                await funcExecuteNonQueryAsync(varCreateDatabase);
            }
            catch (Exception ex)
            {
                //Definição da mensagem
                String varMessage = "Erro ao criar o banco de dados no IBM DB2." + Environment.NewLine;
                //Mensagens de erros
                varMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                //Monta a mensagem
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex, ""));
            }
            //Retorna o objeto de erro
            return varclsReturnFunc;
        }

        /// <summary>
        /// Uses IF EXISTS, so dropping a database that is not there is not reported as an error by
        /// servers that accept that clause.
        /// </summary>
        public async Task<clsReturn> funcDeleteDataBaseAsync()
        {
            //Definição do retorno do método
            clsReturn varclsReturnFunc = new clsReturn();
            //Tratamento de erros
            try
            {
                // Cria o nome do banco
                String varCreateDatabase = "DROP DATABASE IF EXISTS " + _ZalnolixName + ";";

                // Executa o comando
                await funcExecuteNonQueryAsync(varCreateDatabase);

            }
            catch (Exception ex)
            {
                //Definição da mensagem
                String varMessage = "Erro ao excluir o banco de dados no IBM DB2." + Environment.NewLine;
                //Mensagens de erros
                varMessage += "Mensagem: " + clsFunction.funcGetExceptionMessage("", ex);
                //Monta a mensagem
                varclsReturnFunc.AddMessage(new clsMessage("E", "9999", varMessage, ex, ""));
            }
            //Retorna o objeto de erro
            return varclsReturnFunc;
        }

        /// <summary>
        /// Executa uma consulta SQL, onde só retorna uma única coluna
        /// </summary>
        /// <param name="pStringSql">
        /// Sentença SQL
        /// </param>
        /// <returns>
        /// Retorna o único valor da query
        ///</returns>
        public override async Task<Object> funcEscalarAsync(String pStringSql)
        {
            // Returns the first column of the first row, or null when the query yields no rows.
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                // The command is disposed when the block ends; the shared connection stays open.
                using (OdbcCommand varCommand = new OdbcCommand(pStringSql, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    return await varCommand.ExecuteScalarAsync();
                }
            }, false);
        }

        /// <summary>
        /// Executa o comando sql passado.
        /// </summary>
        /// <param name="pStringSql">
        /// Comando sql que será executado pelo banco.
        /// </param>
        /// <param name="pObjectList">
        /// Lista de objetos que será passada para o comando sql que será executado pelo banco.
        /// </param>
        /// <returns>
        /// Retorna 1 quando executado com sucesso
        /// </returns>
        public override async Task<int> funcExecuteAsync(String pStringSql, Object pObjectList)
        {
            // Dapper binds the properties of pObjectList as the parameters of pStringSql.
            // ODBC has no named markers: @Name becomes Dapper's positional form ?Name?.
            pStringSql = System.Text.RegularExpressions.Regex.Replace(pStringSql, @"@(\w+)", "?$1?");
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                return await (await funcGetConnAsync()).ExecuteAsync(pStringSql, pObjectList);
            }, true);
        }

        /// <summary>
        /// Executa o comando sql passado.
        /// </summary>
        /// <param name="pStringSql">
        /// Comando sql que será executado pelo banco.
        /// </param>
        /// <returns>
        /// Retorna 1 quando executado com sucesso
        /// </returns>
        public override async Task<int> funcExecuteNonQueryAsync(String pStringSql)
        {
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                using (OdbcCommand varCommand = new OdbcCommand(pStringSql, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, false);
        }

        /// <summary>
        /// Executa o comando sql passado.
        /// </summary>
        /// <param name="pStringSql">
        /// Comando sql que será executado pelo banco.
        /// </param>
        /// <returns>
        /// Retorna 1 quando executado com sucesso
        /// </returns>
        public override async Task<int> funcExecuteNonQueryAsync(String pStringSql, List<clsObjectType> pParamList)
        {
            // ODBC binds parameters by position, so pParamList must be in the same order as the
            // parameter markers in pStringSql.
            pStringSql = System.Text.RegularExpressions.Regex.Replace(pStringSql, @"@\w+", m => pParamList.Exists(r => r.Name == m.Value) ? "?" : m.Value);
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                using (OdbcCommand varCommand = new OdbcCommand(pStringSql, await funcGetConnAsync()))
                {
                    // Define o timeout do comando
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // Enumera  os parametros
                    foreach (var varObject in pParamList)
                    {
                        // Verifica se trata-se de um dado nulo
                        if (varObject.Object == null)
                        {
                            // Null values are passed to the provider as DBNull, with no type
                            // given.
                            varCommand.Parameters.AddWithValue(varObject.Name, DBNull.Value);
                            // Vai para o próximo elemento
                            continue;
                        }
                        // Obtem o tipo do objeto e verifica se é string
                        if (varObject.Object.GetType().Equals(typeof(String)))
                        {
                            // The second argument is overwritten by the assignment to Value, so
                            // the parameter ends up holding the string itself.
                            varCommand.Parameters.AddWithValue(varObject.Name, OdbcType.VarChar).Value = varObject.Object;
                        }
                        else
                        {
                            varCommand.Parameters.AddWithValue(varObject.Name, varObject.Object);
                        }
                    }
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, false);
        }

        /// <summary>
        /// Verifica se o registro existe no banco de dados.
        /// </summary>
        /// <param name="pTableName">
        /// Nome da tabela que deseja executar a ação.
        /// </param>
        /// <param name="pKeyName">
        /// Nome da chave que deseja executar a ação.
        /// </param>
        /// <param name="pKeyValue">
        /// Valor da chave que será executado pela ação.
        /// </param>
        /// <returns>
        /// Retorna o status da ação.
        /// True -> Registro existe.
        /// False -> Registro não existe.
        /// </returns>
        public async Task<Boolean> funcExistBinaryAsync(String pTableName, String pKeyName, String pKeyValue)
        {
            // Monta a consulta SQL
            String varStringSql = "SELECT count(" + pKeyName + ") FROM " + pTableName + " WHERE " + pKeyName + " = ?";

            // Inicializa a variavel de retorno
            Object varContResult = await funcRunSqlActionAsync(varStringSql, async () =>
            {
                // The WHERE clause uses a single positional marker, bound by the one parameter
                // below. Its name does not affect binding.
                using (OdbcCommand varCommand = new OdbcCommand(varStringSql, await funcGetConnAsync()))
                {
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // Cria o parametro da chave
                    varCommand.Parameters.Add("@" + pKeyName, OdbcType.VarChar).Value = pKeyValue ?? "";

                    // A null key is sent as an empty string, never as a database null.
                    return await varCommand.ExecuteScalarAsync();
                }
            }, false);

            // Verifica o retorno da operação
            if (varContResult == null)
                return false;

            // Verifica se o retorno é nulo
            if (DBNull.Value.Equals(varContResult))
                return false;

            // Verifica se o retorno é maior que 0
            if (Convert.ToInt64(varContResult) > 0)
                return true;

            // Null, DBNull and a count of 0 all mean the record is missing. Only a count of 1 or
            // more returns true.
            return false;
        }

        /// <summary>
        /// Recupera a informação binária do banco de dados.
        /// </summary>
        /// <param name="pTableName">Tabela que contém a informação binária</param>
        /// <param name="pKeyName">Coluna que controla a informação</param>
        /// <param name="pKeyValue">Valor da chave</param>
        /// <param name="pFieldBin">Coluna que contém a informação binária</param>
        /// <returns>
        /// Um arquivo do memory stream
        /// ou 
        /// Dispara a exceção caso haja algum problema na conversão
        /// </returns>
        public async Task<MemoryStream> funcGetBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldBin)
        {
            // declaração da variavel de retorno
            MemoryStream varMemoryStream = new MemoryStream();
            // Cria o comando sql para carregar os dado
            String varSqlString = "SELECT " + pFieldBin + " FROM " + pTableName + " WHERE " + pKeyName + " = ?";

            // Only the first row is read. When there is no row, an empty stream is returned.
            return await funcRunSqlActionAsync(varSqlString, async () =>
            {
                using (OdbcCommand varCommand = new OdbcCommand(varSqlString, await funcGetConnAsync()))
                {
                    // Define o timeout do comando
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // Cria o parametro da chave
                    varCommand.Parameters.Add("@" + pKeyName, OdbcType.VarChar).Value = pKeyValue ?? "";

                    // Criar objeto de leitura de dados de forma binária
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync())
                    {
                        // Verica se retornou algum dado
                        if (varDataReader == null)
                            // Retorno o objeto criado
                            return varMemoryStream;

                        // Calling GetBytes with a null buffer returns the field length, which
                        // sizes the array. The second call fills it. For a 2048-byte field, the
                        // buffer is 2048 bytes and one read copies all of it.
                        if (await varDataReader.ReadAsync())
                        {
                            // Verifica se retornou dados
                            if (!varDataReader.HasRows)
                                // Retorno o objeto criado
                                return varMemoryStream;
                            // Pega o tamanho máximo do buffer
                            byte[] varBuffer = new byte[varDataReader.GetBytes(0, 0, null, 0, Int32.MaxValue)];
                            // Le a informação binária
                            varDataReader.GetBytes(0, 0, varBuffer, 0, varBuffer.Length);
                            // Adiciona as informação no memory stream
                            varMemoryStream.Write(varBuffer, 0, varBuffer.Length);
                        }
                        // After Write, the stream position is at the end. Callers must set
                        // Position to 0 before reading from it.
                        return varMemoryStream;
                    }
                }
            }, false);
        }
        /// <summary>
        /// Recupera a informação binária do banco de dados
        /// através do select informado pelo usuário
        /// </summary>
        /// <param name="pSqlSelect">Sql para recuperar os dados</param>
        /// <param name="pFieldBin">Nome do campo que será recuperado as informações</param>
        /// <returns>
        /// Um arquivo do memory stream
        /// ou 
        /// Dispara a exceção caso haja algum problema na conversão
        /// </returns>
        public async Task<MemoryStream> funcGetBinaryBySelectAsync(String pSqlSelect, String pFieldBin)
        {
            // declaração da variavel de retorno
            MemoryStream varMemoryStream = new MemoryStream();

            // The SELECT text comes from the caller and runs as given, with no parameters.
            return await funcRunSqlActionAsync(pSqlSelect, async () =>
            {
                // With SequentialAccess, columns can only be read in increasing order. The loop
                // below walks them left to right, so each matching column is read once, in order.
                using (OdbcCommand varCommand = new OdbcCommand(pSqlSelect, await funcGetConnAsync()))
                {
                    // Define o timeout do comando
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // Criar objeto de leitura de dados de forma binária
                    using (DbDataReader varDataReader = await varCommand.ExecuteReaderAsync(CommandBehavior.SequentialAccess))
                    {
                        // Verica se retornou algum dado
                        if (varDataReader == null)
                            // Retorno o objeto criado
                            return varMemoryStream;

                        // Every column whose name matches pFieldBin is appended to the same
                        // stream. If two columns match, their bytes are concatenated.
                        if (await varDataReader.ReadAsync())
                        {
                            // Verifica se retornou dados
                            if (!varDataReader.HasRows)
                                // Retorno o objeto criado
                                return varMemoryStream;

                            // Percorre todos os campos
                            for (int varCount = 0; varCount < varDataReader.FieldCount; varCount++)
                                // Verifica se o nome da coluna é igual ao que está sendo procurado
                                if (clsFunction.IsEqual(pFieldBin, varDataReader.GetName(varCount), true))
                                {
                                    // Pega o tamanho máximo do buffer
                                    byte[] varBuffer = new byte[varDataReader.GetBytes(varCount, 0, null, 0, Int32.MaxValue)];
                                    // Le a informação binária
                                    varDataReader.GetBytes(varCount, 0, varBuffer, 0, varBuffer.Length);
                                    // Adiciona as informação no memory stream
                                    await varMemoryStream.WriteAsync(varBuffer, 0, varBuffer.Length);
                                }
                        }
                        // As in funcGetBinaryAsync, the stream is left positioned at its end.
                        return varMemoryStream;
                    }
                }
            }, false);
        }

        /// <summary>
        /// Define a execução de uma consulta sql
        /// </summary>
        /// <param name="pStringSql">
        /// Comando sql que será executado pelo banco.
        /// </param>
        /// <returns>
        /// Stream de dados
        /// </returns>
        public override DbDataReader funcGetDataReader(string pStringSql)
        {
            // Task.Run moves the await off the caller's synchronization context, so blocking on
            // .Result does not wait on that same context. The calling thread is still blocked
            // until the connection is ready.
            OdbcCommand varCommand = new OdbcCommand(pStringSql, Task.Run(async () => await funcGetConnAsync()).Result);

            // On success the command is not disposed here. The returned reader keeps using it, and
            // the caller must dispose the reader.
            try
            {
                // Executa o comando e retorna o resultado
                return varCommand.ExecuteReader();
            }
            catch (Exception)
            {
                // Verifica se objeto foi criado
                if (varCommand != null)
                    // Faz o descarte
                    varCommand.Dispose();
                // dispara a exception
                throw;
            }
        }

        /// <summary>
        /// Define a execução de uma consulta sql
        /// </summary>
        /// <param name="pStringSql">
        /// Comando sql que será executado pelo banco.
        /// </param>
        /// <returns>
        /// Stream de dados
        /// </returns>
        public override async Task<DbDataReader> funcGetDataReaderAsync(string pStringSql)
        {
            // Same ownership rule as funcGetDataReader: the caller owns the returned reader, and
            // the command is disposed here only when execution throws.
            OdbcCommand varCommand = new OdbcCommand(pStringSql, await funcGetConnAsync());

            try
            {
                // Executa o comando e retorna o resultado
                return await varCommand.ExecuteReaderAsync();
            }
            catch (Exception)
            {
                // Verifica se objeto foi criado
                if (varCommand != null)
                    // Faz o descarte
                    varCommand.Dispose();
                // dispara a exception
                throw;
            }
        }

        /// <summary>
        /// Salva a informação binária no banco de dados.
        /// </summary>
        /// <param name="pTableName">
        /// Tabela que receberá a informação binária.
        /// </param>
        /// <param name="pKeyName">
        /// Coluna que controla a informação.
        /// </param>
        /// <param name="pFieldBin">
        /// Coluna que conterá a informação binária.
        /// </param>
        /// <param name="pMemoryStream">
        /// Stream de memória que contém o binário que será salvo na tabela.
        /// </param>
        /// <returns>
        /// Retorna 1 caso a informação binária seja atualizada no banco.
        /// </returns>
        public async Task<int> funcInsertBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldBin, MemoryStream pMemoryStream)
        {
            // Cria o comando SQL que será executado pelo banco
            String varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldBin + " ) ";
            // Cria os parametros para o comando
            varSqlInsert += " VALUES( ?, ? )";

            // Parameters bind by position, so they are added in the same order as the column list:
            // key first, then the binary field.
            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {
                using (OdbcCommand varCommand = new OdbcCommand(varSqlInsert, await funcGetConnAsync()))
                {
                    // Atribui o preenchimento da stream para o início do binário
                    pMemoryStream.Position = 0;
                    // Define o timeout do comando
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // Cria os parametros do comando
                    varCommand.Parameters.AddWithValue("@" + pKeyName, OdbcType.VarChar).Value = pKeyValue;
                    // ToArray copies the whole buffer no matter what the stream position is. The
                    // Position reset above does not change what is sent.
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    // Executa o comando
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);
        }

        /// <summary>
        /// Salva a informação binária no banco de dados.
        /// </summary>
        /// <param name="pTableName">
        /// Tabela que receberá a informação binária.
        /// </param>
        /// <param name="pKeyName">
        /// Coluna que controla a informação.
        /// </param>
        /// <param name="pFieldBin">
        /// Coluna que conterá a informação binária.
        /// </param>
        /// <param name="pMemoryStream">
        /// Stream de memória que contém o binário que será salvo na tabela.
        /// </param>
        /// <returns>
        /// Retorna 1 caso a informação binária seja atualizada no banco.
        /// </returns>
        public async Task<int> funcInsertBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldName, String pFieldValue, String pFieldBin, MemoryStream pMemoryStream)
        {
            // Cria o comando SQL que será executado pelo banco
            String varSqlInsert = "INSERT INTO " + pTableName + " (" + pKeyName + " , " + pFieldName + ", " + pFieldBin + " ) ";
            // Cria os parametros para o comando
            varSqlInsert += " VALUES( ?, ?, ? ) ";

            // Parameter order follows the column list: key, then the text field, then the binary
            // field.
            return await funcRunSqlActionAsync(varSqlInsert, async () =>
            {
                using (OdbcCommand varCommand = new OdbcCommand(varSqlInsert, await funcGetConnAsync()))
                {
                    // Atribui o valor da posição da stream para o início dos dados
                    pMemoryStream.Position = 0;

                    // Define o timeout do comando
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // Cria os parametros do comando
                    varCommand.Parameters.AddWithValue("@" + pKeyName, OdbcType.VarChar).Value = pKeyValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldName, OdbcType.VarChar).Value = pFieldValue;
                    // The binary parameter is added last, matching its place in VALUES.
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    // Executa o comando
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, true);
        }

        /// <summary>
        /// Verifica se o banco de dados existe.
        /// </summary>
        /// <returns>
        /// True -> Existe o banco de dados.
        /// False -> O banco de dados não existe.
        /// </returns>
        public async Task<Boolean> funcIsZalnolixExistAsync()
        {
            // Inicializa as variaveis de retorno 
            Object varContResult = null;
            // Instancia as variaveis
            String varStringSql = "";

            // Tratamento de erros
            try
            {
                // Monta a consulta SQL
                varStringSql = "SELECT COUNT(*) FROM pg_database where datname = '" + _ZalnolixName + "';";
                // Inicializa a variavel de retorno
                varContResult = await funcEscalarAsync(varStringSql);

                // Verifica o retorno da operação
                if (varContResult == null)
                    return false;

                // Verifica o retorno do Banco
                if (Convert.ToInt64(varContResult) <= 0)
                    return false;

                // A count of 1 or more means a database with the lowercase name exists.
                return true;


            }
            catch
            {
                // Any failure, including a connection that cannot be opened, is reported as "does
                // not exist". A false result does not tell the caller which case occurred.
                return false;
            }
        }

        /// <summary>
        /// Executa uma consulta SQL, onde retorna uma lista de "T".
        /// </summary>
        /// <typeparam name="T">
        /// Tipo de dado que será retornado
        /// </typeparam>
        /// <param name="pStringSql">
        /// Sentença SQL
        /// </param>
        /// <returns>
        /// Retorna a lista de objetos da query passada
        ///</returns>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(String pStringSql)
        {
            // Dapper runs the query with no parameters or transaction, using the configured
            // command timeout.
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                return await (await funcGetConnAsync()).QueryAsync<T>(pStringSql, (object)null, null, clsFunction.funcGetZalnolixCommandTimeout());
            }, false);
        }

        /// <summary>
        /// Executa uma consulta SQL, onde retorna uma lista de "T".
        /// </summary>
        /// <typeparam name="T">
        /// Tipo de dado que será retornado
        /// </typeparam>
        /// <param name="pStringSql">
        /// Sentença SQL
        /// </param>
        /// <param name="pParamList">
        /// Lista dos parametros
        /// </param>
        /// <returns>
        /// Retorna a lista de objetos da query passada
        ///</returns>
        public override async Task<IEnumerable<T>> funcQueryAsync<T>(String pStringSql, Dictionary<String, object> pParamList)
        {
            pStringSql = System.Text.RegularExpressions.Regex.Replace(pStringSql, @"@(\w+)", "?$1?");
            return await funcRunSqlActionAsync(pStringSql, async () =>
            {
                // Dictionary keys are bound by Dapper as parameter names.
                return await (await funcGetConnAsync()).QueryAsync<T>(pStringSql, pParamList, null, clsFunction.funcGetZalnolixCommandTimeout());
            }, false);
        }

        /// <summary>
        /// Realiza o upadte da informação binária no banco de dados.
        /// </summary>
        /// <param name="pTableName">
        /// Tabela que receberá a informação binária.
        /// </param>
        /// <param name="pKeyName">
        /// Coluna que controla a informação.
        /// </param>
        /// <param name="pFieldBin">
        /// Coluna que conterá a informação binária.
        /// </param>
        /// <param name="pMemoryStream">
        /// Stream de memória que contém o binário que será salvo na tabela.
        /// </param>
        /// <returns>
        /// Retorna 1 caso a informação binária seja atualizada no banco.
        /// </returns>
        public async Task<int> funcUpdateBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldBin, MemoryStream pMemoryStream)
        {
            // Monta o Select de Update 
            String varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldBin + " = ? WHERE " + pKeyName + " = ?";

            // Parameters bind by position, so the binary is added before the key, matching SET
            // before WHERE in the statement text.
            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {
                using (OdbcCommand varCommand = new OdbcCommand(varSqlUpdate, await funcGetConnAsync()))
                {
                    // Atribui o inicio da stream para o início dos dados
                    pMemoryStream.Position = 0;

                    // Define o timeout do comando
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // Cria os parametros da query
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    // The key is bound as VarChar; its value is set by the assignment after the
                    // call.
                    varCommand.Parameters.AddWithValue("@" + pKeyName, OdbcType.VarChar).Value = pKeyValue;
                    return await varCommand.ExecuteNonQueryAsync();
                }
            }, false);
        }

        /// <summary>
        /// Realiza o upadte da informação binária no banco de dados.
        /// </summary>
        /// <param name="pTableName">
        /// Tabela que receberá a informação binária.
        /// </param>
        /// <param name="pKeyName">
        /// Coluna que controla a informação.
        /// </param>
        /// <param name="pFieldBin">
        /// Coluna que conterá a informação binária.
        /// </param>
        /// <param name="pMemoryStream">
        /// Stream de memória que contém o binário que será salvo na tabela.
        /// </param>
        /// <returns>
        /// Retorna 1 caso a informação binária seja atualizada no banco.
        /// </returns>
        public async Task<int> funcUpdateBinaryAsync(String pTableName, String pKeyName, String pKeyValue, String pFieldName, String pFieldValue, String pFieldBin, MemoryStream pMemoryStream)
        {
            // Monta o Select de Update 
            String varSqlUpdate = "UPDATE " + pTableName + " SET " + pFieldName + " = ?";
            // The statement's marker order is: text field, binary field, key.
            varSqlUpdate += ", " + pFieldBin + " = ? WHERE " + pKeyName + " = ?";

            return await funcRunSqlActionAsync(varSqlUpdate, async () =>
            {
                using (OdbcCommand varCommand = new OdbcCommand(varSqlUpdate, await funcGetConnAsync()))
                {
                    // Atribui o inicio da stream para o início dos dados
                    pMemoryStream.Position = 0;

                    // Define o timeout do comando
                    varCommand.CommandTimeout = clsFunction.funcGetZalnolixCommandTimeout();

                    // Cria os parametros da query
                    varCommand.Parameters.AddWithValue("@" + pFieldName, OdbcType.VarChar).Value = pFieldValue;
                    varCommand.Parameters.AddWithValue("@" + pFieldBin, pMemoryStream.ToArray());
                    varCommand.Parameters.AddWithValue("@" + pKeyName, OdbcType.VarChar).Value = pKeyValue;
                    // Returns the number of affected rows. The result is 0 when no row has the
                    // given key.
                    return await varCommand.ExecuteNonQueryAsync();
                }

            }, false);
        }

        /// <summary>
        /// Define se o banco de dados aceita comando para desconsiderar registros existentes
        /// </summary>
        /// <returns>
        /// Retorna se o banco aceita os comandos
        /// </returns>
        public Task<bool> funcHasIgnoreDuplicAsync(String pTableName)
        {
            // The table name is ignored. The answer is the same for every table.
            return funcHasIgnoreDuplicAsync();
        }

        /// <summary>
        /// Always reports true for this engine.
        /// </summary>
        public Task<bool> funcHasIgnoreDuplicAsync()
        {
            // Retorna que o banco aceita os comandos
            return Task.Run(() => { return true; });
        }

        /// <summary>
        /// Returns the static flag, which is true for every instance.
        /// </summary>
        public override bool funcHasPagination()
        {
            // Retorna se o banco aceita paginação
            return _HasPagination;
        }
        /// <summary>
        /// Always false for this engine.
        /// </summary>
        public bool funcIsLocalZalnolix()
        {
            // Implementa a interface
            return false;
        }
        /// <summary>
        /// No recovery step is done here. An empty clsReturn, with no messages, is returned.
        /// </summary>
        protected override Task<clsReturn> funcRecoveryDataAsync()
        {
            return Task.Run(()=>
            {
                // Retorno
                return new clsReturn();
            });
        }
    }
}
