using GarriTra.LOE.Model;
using GarriTra.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarriTra.Tests
{
    public class EvritraOneMessageTests
    {
        [Fact]
        public void Outgoing_envelopes_carry_names_and_mode_numbers()
        {
            var show = new EvritraOneMessageInfo<object> { type = "msg_control", action = "show_device_list" };
            Assert.Equal("{\"header\":null,\"timestamp\":0,\"type\":\"msg_control\",\"code\":0,\"action\":\"show_device_list\",\"extra\":null}",
                JsonHelper.ObjectToString(show));

            var mode = new EvritraOneMessageInfo<ModeChangedExtraData> { type = "msg_response", action = "mode_changed", extra = new ModeChangedExtraData { smart_mode = (int)GameMode.Extreme } };
            Assert.Contains("\"action\":\"mode_changed\",\"extra\":{\"smart_mode\":224}", JsonHelper.ObjectToString(mode));
        }

        [Fact]
        public void Incoming_change_mode_reads_a_number_and_bad_input_gives_null()
        {
            var message = JsonHelper.StringToObject<EvritraOneMessageInfo<EvritraOneMessageReceivedExtraData>>(
                "{\"type\":\"msg_control\",\"code\":0,\"action\":\"change_mode\",\"extra\":{\"smart_mode\":3}}");
            Assert.Equal(GameMode.Beast, message.extra.smart_mode);

            Assert.Null(JsonHelper.StringToObject<EvritraOneMessageInfo<EvritraOneMessageReceivedExtraData>>("{\"extra\":{\"smart_mode\":\"3\"}}"));
            Assert.Null(JsonHelper.StringToObject<EvritraOneMessageInfo<EvritraOneMessageReceivedExtraData>>("not json"));
        }

        [Fact]
        public void Hardware_data_is_forwarded_with_unknown_memory_and_mode_fields_intact()
        {
            var data = JsonHelper.StringToObject<HardwareDataSendExtraData>("{\"CPUInfo\":{\"LoadPercent\":5},\"MEMInfo\":{\"Total\":16,\"Used\":8},\"SmartMode\":{\"Mode\":3}}");
            string json = JsonHelper.ObjectToString(new EvritraOneMessageInfo<HardwareDataSendExtraData> { type = "msg_response", action = "device_status", extra = data });

            Assert.Contains("\"MEMInfo\":{\"Total\":16,\"Used\":8},\"SmartMode\":{\"Mode\":3}", json);
        }
    }
}
