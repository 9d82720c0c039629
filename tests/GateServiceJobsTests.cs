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
    }
}
