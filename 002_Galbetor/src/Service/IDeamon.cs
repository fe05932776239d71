/*
 * Declares the daemon client: sending messages with or without status, starting and stopping, and
 * a delegate for received responses.
 */
namespace Galbetor.Service
{
    public delegate void MessageReceiveHandler(IDeamonClient sender, PrimitiveMessage response);
    public interface IDeamonClient
    {
        void SendMessage(PrimitiveMessage request, int processTime = 1000);
        void SendMessageWithoutStatus(PrimitiveMessage request);
        void Start();
        void Stop();
    }
}
