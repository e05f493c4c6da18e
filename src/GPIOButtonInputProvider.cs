namespace PhotoFrameSampleAppli
{
    /// <summary>
    /// The board's GPIO buttons belong to the host, and the program reacts to none of them, so this
    /// only takes the presentation source that Main hands it.
    /// </summary>
    public class GPIOButtonInputProvider
    {
        public GPIOButtonInputProvider(object source)
        {
        }
    }
}
