/*
 * Defines a truck as a plain data record of four string properties, keyed by its plate.
 */
namespace data.fiscal {
    using System;
    using System.Data.Common;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using data.fiscal.io;
    using Dapper;
    using System.Data.SQLite;
    using Newtonsoft.Json;

    #region class Truck
    /// <summary>
    /// Caminhões
    /// </summary>
    [LogClass]
    [Description("Caminhões")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class Truck {
        /// <summary>
        /// Key marks the plate as the record's identity, and Column Order 0 puts it first among key
        /// columns; nothing here checks it, so a null or empty plate is accepted.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string Placa {
            get;
            set;
        }

        public string Modelo {
            get;
            set;
        }

        public string Transportadora {
            get;
            set;
        }

        public string UserEmail {
            get;
            set;
        }
    }
    #endregion class Truck
}
