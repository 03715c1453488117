namespace MateOn
{
    /// <summary>
    /// Receives what a network handle reads: a command name, then up to two payload objects.
    /// </summary>
    public interface NetworkListener
    {
        void NetworkEvent(object obj1, object obj2, object obj3);
    }
}
