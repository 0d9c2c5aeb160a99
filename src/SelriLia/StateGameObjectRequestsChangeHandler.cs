namespace SelriLia
{
    /// <summary>
    /// A state's behaviour asks its state to change to the state with this id; the arguments travel with the request.
    /// </summary>
    public delegate void StateGameObjectRequestsChangeHandler(string nextStateID, params object[] arguments);
}
