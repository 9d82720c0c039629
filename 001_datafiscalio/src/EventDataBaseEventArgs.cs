using System;
using System.Data.Common;

using Dapper;
using MySql.Data.MySqlClient;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using FirebirdSql.Data.FirebirdClient;
using iAnywhere.Data.SQLAnywhere;
using Sap.Data.Hana;

using util.fiscal.io;

namespace data.fiscal.io
{
    /// <summary>Args para evento de persistência de dados</summary>
    public class EventDataBaseEventArgs : EventArgs
    {
        /// <summary>RetMessage, Mensagem de retorno do processo</summary>
        public string RetMessage { get; set; }
        /// <summary>TaskCount, Total de Tarefas</summary>
        public int TaskCount { get; set; }
        /// <summary>TaskPoint, Tarefa Atual</summary>
        public int TaskPoint { get; set; }

    } //EventDataBaseEventArgs
}
