using System.Collections.Generic;
using GarriTra.Plugin;
using GarriTra.Util;
using Xunit;

namespace GarriTra.Tests
{
    public class TrayTests
    {
        [Fact]
        public void AutoReport_runs_with_the_signature_check_failing_and_ends_first_start()
        {
            LudpHelper.AutoReport();

            Assert.False(LudpHelper.FirstStart);
        }

        [Fact]
        public void Signature_check_fails_for_missing_or_unverifiable_files_unless_the_test_switch_is_given()
        {
            Assert.False(VerifySignature.Verify("ludp.dll"));
            Assert.False(VerifySignature.Verify(typeof(TrayTests).Assembly.Location));

            CommandLine.CommandLineArgs = new List<string> { CommandLine.CommandLineDisableVerifySignature };
            try
            {
                Assert.True(VerifySignature.Verify("ludp.dll"));
            }
            finally
            {
                CommandLine.CommandLineArgs = new List<string>();
            }
        }

        [Fact]
        public void Plugin_notifications_reach_listeners_and_calls_to_unknown_plugins_are_dropped()
        {
            var seen = new List<string>();
            PluginEventDelegate handler = (name, category, json) => seen.Add(name + ":" + category + ":" + json);
            PluginDlls.Instance.PluginEventDelegate += handler;
            PluginDlls.Instance.PluginDllNotify_Callback("PluginProxyLZSpeeding", PluginNotifyCategory.SpeedBall, "{\"status\":2}");
            PluginDlls.Instance.PluginEventDelegate -= handler;

            Assert.Equal(new[] { "PluginProxyLZSpeeding:SpeedBall:{\"status\":2}" }, seen);
            PluginDlls.Instance.Execute("NoSuchPlugin", "{}");
            PluginDlls.Instance.Execute("PluginProxyLZSpeeding", "{}");
        }

        [Fact]
        public void Text_length_counts_wide_characters_twice_and_null_as_zero()
        {
            Assert.Equal(6, Utils.GetTextLength("ab中文"));
            Assert.Equal(0, Utils.GetTextLength(null));
        }
    }
}
