using System.IO;
using GarriTra.Model;
using GarriTra.Util;
using Xunit;

// The tests share GarriTra's static state (GlobalCurrentStatus, CommandLine, PluginDlls), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
    }
}
