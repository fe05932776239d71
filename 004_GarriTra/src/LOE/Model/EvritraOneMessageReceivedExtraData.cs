/*
 * Values a received message can carry: text, device name and type, IP, state and a GameMode.
 */
namespace GarriTra.LOE.Model
{
    public class EvritraOneMessageReceivedExtraData
    {
        public string message { get; set; }

        public string d_name { get; set; }

        public string d_type {  get; set; }

        public string ip { get; set; }

        public string state { get; set; }

        public GameMode smart_mode { get; set; }
    }
}
