namespace RalraLio.Welderen
{
    /// <summary>
    /// The state of a <see cref="WelderenDevice"/>.
    /// </summary>
    public enum WelderenDeviceState
    {
        Idle,
    }
}
