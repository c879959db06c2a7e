namespace Utils.Messaging
{
    /// <summary>
    /// Represents the method that will handle the Message event of a messenger.    
    /// </summary>
    /// <param name="message">The messages that was delivered to the messenger</param>
    public delegate void MessageEventHandler(object message);
}
