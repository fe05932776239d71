using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using GarriTra.Model;
using GarriTra.Util;
using Xunit;

namespace GarriTra.Tests
{
    public class OptimizeTests
    {
        [Fact]
        public void Boost_record_left_by_a_crash_is_restored_once_and_deleted()
        {
            GlobalCurrentStatus.InGameAccelerating = true;
            GlobalCurrentStatus.OriginalGameMode = GameMode.Beast;
            Optimize.Instance.SaveRecoveryDataFile();
            GlobalCurrentStatus.InGameAccelerating = false;
            GlobalCurrentStatus.OriginalGameMode = GameMode.Unknow;

            Optimize.Instance.RecoveryDataForExceptionExit();

            Assert.Equal(GameMode.Beast, GlobalCurrentStatus.OriginalGameMode);
            Assert.False(GlobalCurrentStatus.InGameAccelerating);
            Assert.Null(RecoveryDataOperation.Read());
        }

        [Fact]
        public void Unreadable_record_is_ignored()
        {
            File.WriteAllText(Path.Combine(Utils.GetBasePath(), "RecoveryData.json"), "{broken");
            GlobalCurrentStatus.OriginalGameMode = GameMode.Quiet;

            Optimize.Instance.RecoveryDataForExceptionExit();

            Assert.Equal(GameMode.Quiet, GlobalCurrentStatus.OriginalGameMode);
            RecoveryDataOperation.Delete();
        }

        [Fact]
        public async Task KillProcesses_kills_and_counts_memory_and_skips_unknown_ids()
        {
            using Process process = Process.Start("sleep", "30");

            int freed = await Optimize.Instance.KillProcesses(new List<ProcessInfo>
            {
                new ProcessInfo { Id = process.Id, Memory = 42 },
                new ProcessInfo { Id = int.MaxValue, Memory = 5 },
            });

            Assert.Equal(42, freed);
            Assert.True(process.WaitForExit(5000));
        }
    }
}
