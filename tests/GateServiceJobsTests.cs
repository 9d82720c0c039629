using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using data.fiscal;
using data.fiscal.io;
using Xunit;

namespace tests
{
    /// <summary>Gate processes (steps, runs, their documents, drivers and trucks) and the service registry.</summary>
    public class GateServiceJobsTests
    {
        [Fact]
        public async Task GateProcessRunsThroughItsStepsWithDriverTruckAndDocuments()
        {
            await clsTestData.funcInitializeAsync();
            var varProcDao = new clsDataProcesses();
            var varProc = await varProcDao.funcInsertAsync(new Processes { ProcName = "Portaria", ProcActive = "Sim" });
            var varIdle = await varProcDao.funcInsertAsync(new Processes { ProcName = "Inativo", ProcActive = "Nao" });
            Assert.Equal(new[] { varProc.ProcID }, (await varProcDao.funcGetListByProcIdListAsync(new List<string> { varProc.ProcID, varIdle.ProcID })).Select(r => r.ProcID));
            await new clsDataProcFilial().funcInsertAsync(new ProcFilial { ProcID = varProc.ProcID, pFilial = "11222333000144" });
            Assert.NotNull(await new clsDataProcFilial().funcGetItemByKeyAndFilialAsync(varProc.ProcID, "11222333000144"));
            var varStepDao = new clsDataProcStep();
            var varStep = await varStepDao.funcInsertAsync(new ProcStep { ProcID = varProc.ProcID, stepName = "Entrada", stepReqTruck = "X" });
            Assert.Equal(varStep.stepID, (await varStepDao.funcGetItemByProcIdAndName(varProc.ProcID, "Entrada")).stepID);

            await new clsDataDriver().funcInsertAsync(new Driver { CPF = "12345678909", Nome = "Ana" });
            await new clsDataTruck().funcInsertAsync(new Truck { Placa = "ABC1D23", Transportadora = "Rota" });
            Assert.Equal("Ana", (await new clsDataDriver().funcGetItemByKeyAsync("12345678909")).Nome);
            Assert.Equal("Rota", (await new clsDataTruck().funcGetItemByKeyAsync("abc1d23")).Transportadora);

            var varSubDao = new clsDataSubProc();
            var varSub = await varSubDao.funcInsertAsync(new SubProc { procID = varProc.ProcID, Filial = "11222333000144", stepDriver = "12345678909", stepTruck = "ABC1D23" });
            var varSubStep = await new clsDataSubProcStep().funcInsertAsync(new SubProcStep { SubProcID = varSub.SubProcID, stepID = varStep.stepID, stepStartDtTime = "2024-04-01 08:00:00", stepEndDtTime = "2024-04-01 08:30:00" });
            await new clsDataSubProcDfe().funcInsertAsync(new SubProcDfe { SubProcId = varSub.SubProcID, SubProcStepId = varSubStep.SubProcStepID, ProcId = varProc.ProcID, Chave = "NFE-G1" });
            var varSteps = await new clsDataSubProcStep().funcGetListByDateAsync("2024-04-01", "2024-04-01");
            Assert.Equal(varSub.SubProcID, (await varSubDao.funcGetListBySubProcListAsync(varSteps)).Single().SubProcID);
            Assert.Equal("NFE-G1", (await new clsDataSubProcDfe().funcGetListBySubProcListAsync(varSteps)).Single().Chave);
            Assert.Equal(varStep.stepID, (await varStepDao.funcGetListByStepListAsync(varSteps)).Single().stepID);
            Assert.Equal("Ana", (await new clsDataDriver().funcGetListBySubProcListAsync(new List<SubProc> { varSub })).Single().Nome);
            Assert.Equal(1, await varSubDao.funcGetTotalByTruckKeyAsync("ABC1D23"));
            Assert.Equal(1, await varSubDao.funcUpdateSubprocFinishedAsync(varSub.SubProcID));
            Assert.Equal("X", (await varSubDao.funcGetItemByKeyAsync(varSub.SubProcID)).subProcFinished);

            var varSubs = new List<SubProc> { varSub };
            Assert.Equal(1, await new clsDataSubProcDfe().funcReleaseAsync(varSubs));
            Assert.Equal(1, await new clsDataSubProcStep().funcReleaseAsync(varSubs));
            Assert.Equal(1, await varSubDao.funcReleaseAsync(varSubs));
            Assert.Equal(1, await varStepDao.funcDeleteByProcIdAsync(varProc.ProcID));
            Assert.Equal(1, await new clsDataProcFilial().funcDeleteAsync(varProc.ProcID));
            Assert.Equal(1, await varProcDao.funcDeleteByIdAsync(varProc.ProcID));
            Assert.Null(await varProcDao.funcGetItemByKeyAsync(varProc.ProcID));
        }
        [Fact]
        public async Task ServiceRegistryFindsWorkersAndWebServicesByIdentEnvironmentAndAuthoriser()
        {
            await clsTestData.funcInitializeAsync();
            var varWorkDao = new clsDataWorkProc();
            await varWorkDao.funcInsertAsync(new WorkProc { Ident = "W1", Name = "Monitor", SrvType = "Local", SrvName = System.Environment.MachineName });
            Assert.Equal("W1", (await varWorkDao.funcGetItemByNameAsync("Monitor")).Ident);
            Assert.Empty(await varWorkDao.funcGetListByTypeAsync("Local"));
            var varWork = await varWorkDao.funcGetItemByKeyAsync("W1");
            varWork.StatCode = "RUN";
            await varWorkDao.funcUpdateAsync(varWork);
            Assert.Equal("RUN", (await varWorkDao.funcGetItemByKeyAsync("W1")).StatCode);
            Assert.Equal(1, await varWorkDao.funcDeleteAsync(varWork));
            Assert.False(await varWorkDao.funcExistAsync("W1"));

            var varGeneric = new clsDataGeneric();
            foreach (var varAut in new[] { "SP", "SVRS" })
                await varGeneric.funcInsertAsync(new WebService { WBSIDN = "NfeAutorizacao", WBSENV = "2", WBSAUT = varAut }, new Dictionary<string, object> { { "WBSADR", "https://" + varAut + ".example/ws" }, { "WBSVRS", "4.00" } });
            await varGeneric.funcInsertAsync(new RegionDest { REGION = "35", WBSIDN = "NfeAutorizacao" }, new Dictionary<string, object> { { "WBSAUT", "SP" } });
            var varWbsDao = new clsDataWebService();
            var varRegion = await new clsDataRegionDest().funcGetItemByKeyAsync("35", "NfeAutorizacao");
            var varWbs = await varWbsDao.funcGetItemByKeyAsync("NfeAutorizacao", "2", varRegion.WBSAUT);
            Assert.Equal("https://SP.example/ws", varWbs.WBSADR);
            Assert.Equal(2, (await varWbsDao.funcGetListByWbsEnvAsync("2")).Count);
            varWbs.WBSVRS = "4.01";
            await varWbsDao.funcUpdateAsync(varWbs);
            Assert.Equal("4.01", (await varWbsDao.funcGetItemByKeyAsync("NfeAutorizacao", "2", "SP")).WBSVRS);
            foreach (var varItem in await varWbsDao.funcGetListByWbsEnvAsync("2"))
                Assert.Equal(1, await varWbsDao.funcDeleteAsync(varItem));
            Assert.Null(await varWbsDao.funcGetItemByKeyAsync("NfeAutorizacao", "2", "SP"));
        }
    }
}
