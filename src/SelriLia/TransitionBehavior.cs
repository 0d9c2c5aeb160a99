namespace SelriLia
{
    /// <summary>
    /// Passed among a change request's arguments to alter the transition.
    /// </summary>
    public enum TransitionBehavior
    {
        skipAnimation
    }
}
