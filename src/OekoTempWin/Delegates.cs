/*
 * Declares three event-handler delegate types, two for receive events and one carrying a message
 * string.
 */
namespace Brarador
{
    public delegate void OekoTempRcvEventHandler(object sender, OekoTempRcvEventArgs e);
    public delegate void SerialRcvEventHandler(object sender, SerialRcvEventArgs e);
    public delegate void MessageHandler(object sender, string message);
}
