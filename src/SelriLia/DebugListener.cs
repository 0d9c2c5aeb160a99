namespace SelriLia
{
    /// <summary>
    /// Bound as "DebugListener" when ParamBinder's debugListenerEnabled is set; no state asks for it yet.
    /// </summary>
    public class DebugListener
    {
    }
}
