/*
 * Finds SQL Server LocalDB on this machine and tries to get its default instance running.
 * funcIsAvaliableAsync first scans the standard Program Files folders for SqlLocalDB.exe. It then
 * tries to open a connection to (LocalDB)\MSSQLLocalDB, and only if that fails runs "start
 * MSSQLLocalDB" through each executable it found. Every step reports through a clsReturn whose
 * ActionDone flag carries success. Exceptions are stored in that return value rather than thrown,
 * and the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using util.fiscal.io;

namespace data.fiscal.io {
    public class clsSqlSrvLocUtil {
        /// <summary>
        /// Succeeds as soon as a connection opens or a start command is accepted; otherwise it
        /// returns a fresh clsReturn that holds only any captured exception.
        /// </summary>
        public async Task<clsReturn> funcIsAvaliableAsync() {
            clsReturn returnFunc = new clsReturn();
            try {
                clsReturn returnInstaled = funcIsInstalled();
                if(!returnInstaled.ActionDone) {
                    return returnInstaled;
                }
                // funcIsInstalled stores the list under "FileList" even when it is empty, so a
                // null here means the value could not be read at all.
                List<string> fileList = returnInstaled.GetObject<List<string>>("FileList");
                if (fileList == null) {
                    return returnFunc;
                }
                // The connection test runs before any start attempt, so an instance that is
                // already running is reported without launching SqlLocalDB.exe.
                clsReturn connectionTest = await funcTryConnectAsync();
                if(connectionTest.ActionDone) {
                    return connectionTest;
                }
                // The list already found is passed on, so the Program Files scan is not repeated.
                clsReturn clsStart = await funcTryToStartAsync(fileList);
                if(clsStart.ActionDone) {
                    // On a successful start this returns the start result, so the caller
                    // gets ActionDone true.
                    return clsStart;
                }
            } catch(Exception ex) {
                returnFunc.AddException(ex);
            }
            return returnFunc;
        }
        /// <summary>
        /// Can be called alone; with no list it scans the install folders itself, and with an empty
        /// list or a non-LocalDB configuration it returns without running anything.
        /// </summary>
        public async Task<clsReturn> funcTryToStartAsync(List<string> pZalnolixList = null) {
            clsReturn returnFunc = new clsReturn();
            try {
                if (pZalnolixList == null) {
                    pZalnolixList = funcGetLocalDbList();
                }
                //NÃO HÁ NENHUM ARQUIVO DE INSTALAÇÃO
                if(pZalnolixList.Count <= 0) {
                    return returnFunc;
                }
                //SE NÃO É O TIPO CORRETO DE BANCO, CANCELA
                if (!clsFunction.IsEqual(clsFunction.funcGetRegisterValue("ZalnolixType", false, true), "SQLSRVLOC")) { 
                    return returnFunc;
                }
                // Task.Run moves the blocking process launches and output reads off the caller's
                // thread.
                clsReturn clsTryConnect = await Task.Run(() => {
                    clsReturn runConnection = new clsReturn();
                    try {
                        //TENTA INICIALIZAR PELOS DIRETÓRIOS INSTALADOS
                        foreach (string item in pZalnolixList) {
                            // Executables are tried in list order, which is ascending version
                            // folder, and the loop stops at the first one whose output signals a
                            // start.
                            clsReturn clsQuickReturn = funcExecute(item, "start MSSQLLocalDB");
                            returnFunc.AddRange(clsQuickReturn);
                            string auxStarted = clsQuickReturn.GetValue("Object");
                            if(!clsFunction.IsEmpty(auxStarted)) {
                                auxStarted = auxStarted.ToUpper();
                                bool inicicalize = false;
                                // The output is upper-cased first, so either marker matches
                                // regardless of case.
                                if(clsFunction.Contains(auxStarted, "START")){
                                    inicicalize = true;
                                } else if(clsFunction.Contains(auxStarted, "INIC")) {
                                    inicicalize = true;
                                }
                                if(inicicalize) {
                                    runConnection.ActionDone = true; 
                                    break;
                                }
                            }
                        }
                    } catch(Exception ex) {
                        clsMessage clsMessage = new clsMessage("E", "9999", "Não foi possível iniciar o SqlServer LocalDb.", ex);
                        runConnection.AddMessage(0, clsMessage);
                    }
                    return runConnection;
                });
                // The background run's result becomes this method's result, and its ActionDone is
                // true only if the loop broke on a recognised start.
                returnFunc = clsTryConnect;
            } catch (Exception ex) {
                returnFunc.AddException(ex);
            }
            return returnFunc;
        }
        /// <summary>
        /// Runs one executable with the given arguments, hidden and without a shell, and returns
        /// its standard output under the value "Object"; empty output leaves no value.
        /// </summary>
        private clsReturn funcExecute(string pLocalDbFile, string pCommand) {
            clsReturn returnFunc = new clsReturn();
            try {
                Process p          = new Process();
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                // Quoting keeps a path with spaces, such as one under Program Files, as a single
                // file name.
                p.StartInfo.FileName = "\"" + pLocalDbFile + "\"";
                p.StartInfo.Arguments = pCommand;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.StartInfo.RedirectStandardOutput = true;
                p.Start();
                // Reading all output before WaitForExit keeps the child from stalling on a full
                // output pipe while this thread waits for it to exit.
                string strOutPut    = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (clsFunction.IsEmpty(strOutPut)) {
                    return returnFunc;
                }
                returnFunc.AddValue(new clsValue("Object", strOutPut));
            } catch(Exception ex) {
                returnFunc.AddException(ex);
            }
            return returnFunc;
        }
        /// <summary>
        /// ActionDone is true only when at least one SqlLocalDB.exe was found.
        /// </summary>
        private clsReturn funcIsInstalled() {
            clsReturn returnFunc = new clsReturn();
            try {
                List<string> arrZalnolixFiles = funcGetLocalDbList();
                if(arrZalnolixFiles.Count > 0) {
                    returnFunc.ActionDone = true;
                }
                returnFunc.AddValue("FileList", arrZalnolixFiles);
            } catch(Exception ex) {
                returnFunc.AddException(ex);
            }
            return returnFunc;
        }
        /// <summary>
        /// busca e verifica o SqlLocalDb no diretorio de instalação
        /// padrão da microsoft
        /// </summary>
        private List<string> funcGetLocalDbList() {
            string localDbFile = string.Empty;
            List<string> returnFunc = new List<string>();
            // Version folders 80, 90 … 180 (eleven values) are checked under three roots each. For
            // example, i = 130 gives ...\Microsoft SQL Server\130\Tools\Binn\SqlLocalDB.exe.
            for (int i = 80; i <= 180; i = i + 10) {
                localDbFile = "C:\\Program Files\\";
                localDbFile += string.Format("\\Microsoft SQL Server\\{0}\\Tools\\Binn\\SqlLocalDB.exe", i);
                localDbFile = clsFunction.funcFixFilePath(localDbFile);
                // The Contains check stops the same executable from being listed twice when two
                // roots resolve to the same path.
                if (File.Exists(localDbFile) && !returnFunc.Contains(localDbFile)) {
                    returnFunc.Add(localDbFile);
                }
                localDbFile = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                localDbFile += string.Format("\\Microsoft SQL Server\\{0}\\Tools\\Binn\\SqlLocalDB.exe", i);
                localDbFile = clsFunction.funcFixFilePath(localDbFile);
                if (File.Exists(localDbFile) && !returnFunc.Contains(localDbFile)) {
                    returnFunc.Add(localDbFile);
                }
                localDbFile = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                localDbFile += string.Format("\\Microsoft SQL Server\\{0}\\Tools\\Binn\\SqlLocalDB.exe", i);
                localDbFile = clsFunction.funcFixFilePath(localDbFile);
                if (File.Exists(localDbFile) && !returnFunc.Contains(localDbFile)) {
                    returnFunc.Add(localDbFile);
                }
            }
            return returnFunc;
        }
        private async Task<clsReturn> funcTryConnectAsync() {
            clsReturn returnFunc = new clsReturn();
            try {
                // Targets the default automatic LocalDB instance with Windows authentication and
                // names no database.
                const string cbLocalDbr = "Server=(LocalDB)\\MSSQLLocalDB; Integrated Security=true;";
                SqlConnection varConnection = new SqlConnection(cbLocalDbr);
                // The open is limited to 10 seconds; a false result is treated as the time running
                // out.
                bool result = await util.fiscal.io.TaskExtensions.WaitAsync(varConnection.OpenAsync(), TimeSpan.FromSeconds(10)); // Timeout em 10 segunds
                //BANCO TEVE TIMEOUT, TEMPLO MAXIMO PARA RESPOSTA DE 10S
                if (!result) {
                    clsMessage clsMsgNotInstalled = new clsMessage("E", "9999", "Tempo para conexão no banco de dados superior a 10 segundos.", null);
                    returnFunc.AddMessage(clsMsgNotInstalled);
                    return returnFunc;
                }
                //checa a conexão por 10 segundos
                int counter = 0;
                // If the state is still Connecting, it is polled once a second for up to 10 more
                // seconds.
                while (varConnection.State.Equals(ConnectionState.Connecting)) {
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    counter += 1;
                    if (counter >= 10) { break; }
                }
                //BANCO CONECTADO COM SUCESSO
                if (varConnection.State.Equals(ConnectionState.Open)) {
                    returnFunc.ActionDone = true;
                }
            } catch (Exception ex) {
                returnFunc.AddException(ex);
            }
            return returnFunc;
        }
    }
}
