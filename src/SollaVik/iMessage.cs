namespace SollaVik
{
    /// <summary>
    /// Marker for every message sent through Messenger.
    /// </summary>
    public interface iMessage
    {
    }
}
