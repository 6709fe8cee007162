namespace Pendoku
{
    /// <summary>
    /// Describes the transition state of a screen.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
