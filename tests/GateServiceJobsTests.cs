/*
 * Drives the gate and service-registry data classes on the shared test database. The first test
 * builds an active process with a branch link, a step, a driver and a truck. It records one
 * sub-process run with a step time span and a document key, finds these again from the step list
 * by date, and releases the run's rows before deleting the process. The second test stores a
 * worker and two web-service rows, then resolves one of them through a region.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal;
using data.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>Gate processes (steps, runs, documents, drivers, trucks) and the service registry.</summary>
    public class GateServiceJobsTests
    {
        [Fact]
        public async Task GateProcessRunsThroughItsStepsAndIsDeleted()
        {
            // Setup is awaited inside each test here, not in a constructor.
            await clsTestData.funcInitializeAsync();
            var varProcDao = new clsDataProcesses();
            var varProc = await varProcDao.funcInsertAsync(new Processes { ProcName = "Portaria", ProcActive = "Sim" });
            var varIdle = await varProcDao.funcInsertAsync(new Processes { ProcName = "Inativo" });
            // Of the two ids, only the process with ProcActive Sim comes back; the one without
            // ProcActive is left out.
            Assert.Equal(varProc.ProcID, (await varProcDao.funcGetListByProcIdListAsync(new List<string> { varProc.ProcID, varIdle.ProcID })).Single().ProcID);
            await new clsDataProcFilial().funcInsertAsync(new ProcFilial { ProcID = varProc.ProcID, pFilial = "F1" });
            var varStep = await new clsDataProcStep().funcInsertAsync(new ProcStep { ProcID = varProc.ProcID, stepName = "Entrada" });
            await new clsDataDriver().funcInsertAsync(new Driver { CPF = "C1", Nome = "Ana" });
            await new clsDataTruck().funcInsertAsync(new Truck { Placa = "ABC1D23" });

            var varSubDao = new clsDataSubProc();
            // The run refers to the driver by CPF and to the truck by plate, the keys inserted
            // just above.
            var varSub = await varSubDao.funcInsertAsync(new SubProc { procID = varProc.ProcID, Filial = "F1", stepDriver = "C1", stepTruck = "ABC1D23" });
            await new clsDataSubProcStep().funcInsertAsync(new SubProcStep { SubProcID = varSub.SubProcID, stepID = varStep.stepID, stepStartDtTime = "2024-04-01 08:00:00", stepEndDtTime = "2024-04-01 09:00:00" });
            await new clsDataSubProcDfe().funcInsertAsync(new SubProcDfe { SubProcId = varSub.SubProcID, Chave = "N1" });
            // Both bounds are the same day, yet the query finds a step that starts and ends within
            // that day, so the range spans whole days.
            var varSteps = await new clsDataSubProcStep().funcGetListByDateAsync("2024-04-01", "2024-04-01");
            Assert.Equal(varSub.SubProcID, (await varSubDao.funcGetListBySubProcListAsync(varSteps)).Single().SubProcID);
            Assert.Equal("N1", (await new clsDataSubProcDfe().funcGetListBySubProcListAsync(varSteps)).Single().Chave);
            Assert.Equal("Ana", (await new clsDataDriver().funcGetListBySubProcListAsync(new List<SubProc> { varSub })).Single().Nome);

            var varSubs = new List<SubProc> { varSub };
            // The run's documents and steps are released before the run itself, and the process's
            // steps and branch link before the process.
            Assert.Equal(1, await new clsDataSubProcDfe().funcReleaseAsync(varSubs));
            Assert.Equal(1, await new clsDataSubProcStep().funcReleaseAsync(varSubs));
            Assert.Equal(1, await varSubDao.funcReleaseAsync(varSubs));
            Assert.Equal(1, await new clsDataProcStep().funcDeleteByProcIdAsync(varProc.ProcID));
            Assert.Equal(1, await new clsDataProcFilial().funcDeleteAsync(varProc.ProcID));
            Assert.Equal(1, await varProcDao.funcDeleteByIdAsync(varProc.ProcID));
        }

        [Fact]
        public async Task ServiceRegistryFindsWorkersAndWebServicesByIdentEnvironmentAndAuthoriser()
        {
            await clsTestData.funcInitializeAsync();
            var varWorkDao = new clsDataWorkProc();
            await varWorkDao.funcInsertAsync(new WorkProc { Ident = "W1", Name = "Monitor", SrvType = "Local" });
            await varWorkDao.funcUpdateAsync(new WorkProc { Ident = "W1", Name = "Monitor", SrvType = "Local", StatCode = "RUN" });
            Assert.Equal("RUN", (await varWorkDao.funcGetItemByNameAsync("Monitor")).StatCode);
            // The test expects no worker listed for type Local, although W1 has that SrvType.
            Assert.Empty(await varWorkDao.funcGetListByTypeAsync("Local"));

            var varGeneric = new clsDataGeneric();
            foreach (var varAut in new[] { "SP", "SVRS" })
                await varGeneric.funcInsertAsync(new WebService { WBSIDN = "Aut", WBSENV = "2", WBSAUT = varAut }, new Dictionary<string, object> { { "WBSADR", varAut + ".example" } });
            await varGeneric.funcInsertAsync(new RegionDest { REGION = "35", WBSIDN = "Aut" }, new Dictionary<string, object> { { "WBSAUT", "SP" } });
            var varWbsDao = new clsDataWebService();
            // Region 35 maps to authoriser SP, which picks the SP row out of the two stored under
            // Aut and environment 2.
            var varWbs = await varWbsDao.funcGetItemByKeyAsync("Aut", "2", (await new clsDataRegionDest().funcGetItemByKeyAsync("35", "Aut")).WBSAUT);
            Assert.Equal("SP.example", varWbs.WBSADR);
            varWbs.WBSVRS = "4.01";
            // The changed version must be written back under the same three-part key.
            await varWbsDao.funcUpdateAsync(varWbs);
            Assert.Equal("4.01", (await varWbsDao.funcGetItemByKeyAsync("Aut", "2", "SP")).WBSVRS);
        }
    }
}
