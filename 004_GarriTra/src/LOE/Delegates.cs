/*
 * Delegate types whose ref parameters let a handler change the caller's message or event data.
 */
using GarriTra.Model;

namespace GarriTra.LOE
{
    public delegate void EvritraOneMessageReceivedDelegate(LZ_MSG_LENOVOONE_MESSAGE messageEventArgs, ref System.Windows.Forms.Message m);

    public delegate void MessageEventHandler<TEventArgs>(object sender, ref TEventArgs e);
}
