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
        public void Plugin_notifications_reach_listeners_and_popups_and_speed_ball_open_are_shown()
        {
            var seen = new List<string>();
            PluginEventDelegate handler = (name, category, json) => seen.Add(name + ":" + category);
            PluginDlls.Instance.PluginEventDelegate += handler;
            PluginDlls.Shown.Clear();
            PluginDlls.Instance.PluginDllNotify_Callback("PluginProxyLZSpeeding", PluginNotifyCategory.Popup,
                "{\"style_id\":2,\"action\":\"Upgrade\",\"button_text\":\"OK\",\"title\":\"T\",\"content\":\"C\",\"duration\":-1}");
            PluginDlls.Instance.PluginDllNotify_Callback("PluginProxyLZSpeeding", PluginNotifyCategory.SpeedBall, "{\"status\":2,\"progress\":40}");
            PluginDlls.Instance.PluginDllNotify_Callback("PluginProxyLZSpeeding", PluginNotifyCategory.SpeedBall, "{\"status\":1,\"progress\":5,\"title\":\"S\"}");
            PluginDlls.Instance.PluginEventDelegate -= handler;

            Assert.Equal(new[] { "PluginProxyLZSpeeding:Popup", "PluginProxyLZSpeeding:SpeedBall", "PluginProxyLZSpeeding:SpeedBall" }, seen);
            Assert.Equal(new[] { "popup Style2 T C PluginProxyLZSpeeding Upgrade OK -1", "speedball S 5" }, PluginDlls.Shown);
        }
    }
}

namespace GarriTra.Plugin
{
    /// <summary>
    /// The WPF half of PluginDlls replaced by a record of what would be shown.
    /// </summary>
    public partial class PluginDlls
    {
        internal static readonly List<string> Shown = new List<string>();

        partial void ShowPopup(GarriTra.Plugin.Model.PopupData data, int duration)
        {
            Shown.Add($"popup {data.StyleId} {data.Title} {data.Content} {data.PluginName} {data.Action} {data.ButtonText} {duration}");
        }

        partial void ShowSpeedBall(GarriTra.Plugin.Model.SpeedBallData data)
        {
            Shown.Add($"speedball {data.Title} {data.Progress}");
        }
    }
}
