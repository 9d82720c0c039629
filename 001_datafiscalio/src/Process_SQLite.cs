/*
 * Defines process master data and the records that track each run of a process. Processes
 * describes a process, ProcStep its steps, and ProcFilial links a process to a filial. The
 * Controle_Processos types record execution: SubProc stands for one run, SubProcStep for each
 * step's times, user and tag, and SubProcDfe for each document key tied to a run and step. The
 * links are plain string ID fields such as ProcID, SubProcID and stepID, with no navigation
 * properties, so the code that writes these rows must keep them consistent.
 */
using System.ComponentModel.DataAnnotations;
using util.fiscal.io;
using System.ComponentModel.DataAnnotations.Schema;

namespace data.fiscal.io
{
    [LogClass]
    [System.ComponentModel.Description("Processos")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class Processes : System.ICloneable
    {
        [Key]
        public string ProcID { get; set; }
        public string ProcName { get; set; }
        public string ProcDesc { get; set; }
        public string ProcActive { get; set; }
        public string ProcInOut { get; set; }

        public Processes GetClone() { return (Processes)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (Processes)this.MemberwiseClone(); }
    }

    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class ProcFilial : System.ICloneable
    {
        /// <summary>
        /// ProcID and pFilial together form the key, so one process can be linked to many filials
        /// while each pair is stored once.
        /// </summary>
        [Key]
        public string ProcID { get; set; }
        [Key]
        public string pFilial { get; set; } 
        
        public ProcFilial GetClone() { return (ProcFilial)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (ProcFilial)this.MemberwiseClone(); }
    }


    [LogClass]
    [System.ComponentModel.Description("Etapas do Processo")]
    [StorageClass(Type = enStorageType.Dados_Mestre)]
    public class ProcStep : System.ICloneable
    {
        /// <summary>
        /// Steps are keyed by ProcID first and stepID second, so a stepID only needs to be unique
        /// within its process.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string ProcID {get; set;}
        [Key]
        [Column(Order = 1)]
        public string stepID {get; set;}
        public string stepName {get; set;}
        public string stepActive { get; set; }
        public string stepStatusQuery { get; set; }
        public string stepConfirmOper { get; set; }
        public string stepReqTruck { get; set; }
        public string stepTruckOpt { get; set; }
        public string stepReqDriver { get; set; }
        public string stepDriverOpt { get; set; }
        public string stepTag { get; set; }

        public ProcStep GetClone() { return (ProcStep)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (ProcStep)this.MemberwiseClone(); }
    }

    [StorageClass(Type = enStorageType.Controle_Processos)]
    public class SubProc : System.ICloneable
    {
        /// <summary>
        /// SubProcID alone is the key; procID, Filial, subProcFinished and subDateTime are kept as
        /// plain text.
        /// </summary>
        [Key]
        public string SubProcID { get; set; }
        public string procID { get; set; }
        public string Filial { get; set; }
        public string stepTruck { get; set; }
        public string stepDriver { get; set; }
        public string subProcFinished { get; set; }
        public string subDateTime { get; set; }

        public SubProc GetClone() { return (SubProc)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (SubProc)this.MemberwiseClone(); }
    }

    [StorageClass(Type = enStorageType.Controle_Processos)]
    public class SubProcDfe : System.ICloneable
    {
        /// <summary>
        /// Each row ties one Chave to a run, step and process through ID strings, along with StCode
        /// and Parceiro.
        /// </summary>
        [Key]
        public string SubProcDfeId { get; set; }
        public string SubProcStepId { get; set; }
        public string SubProcId { get; set; }
        public string ProcId { get; set; }
        public string Chave { get; set; }
        public string StCode { get; set; }
        public string Parceiro { get; set; }

        public SubProcDfe GetClone() { return (SubProcDfe)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (SubProcDfe)this.MemberwiseClone(); }
    }


    [StorageClass(Type = enStorageType.Controle_Processos)]
    public class SubProcStep : System.ICloneable
    {
        /// <summary>
        /// Carries stepID but no ProcID, while ProcStep is keyed by both, so finding the matching
        /// step definition also needs the procID of the run reached through SubProcID.
        /// </summary>
        [Key]
        public string SubProcStepID {get; set;}
        public string stepID {get; set;}
        public string SubProcID { get; set; }
        public string stepStartDtTime {get; set;}
        public string stepEndDtTime {get; set;}
        public string stepUserEmail {get; set;}
        public string stepTag { get; set; }

        public SubProcStep GetClone() { return (SubProcStep)this.MemberwiseClone(); }
        object System.ICloneable.Clone() { return (SubProcStep)this.MemberwiseClone(); }
    }
}
