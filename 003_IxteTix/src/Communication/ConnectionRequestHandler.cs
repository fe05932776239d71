using Communication.Model;

namespace Communication
{
    /// <summary>
    /// Handler of a phone's connection or disconnection request.
    /// </summary>
    public delegate void ConnectionRequestHandler(ConnectionTask task);
}
