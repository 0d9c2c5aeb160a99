namespace SelriLia
{
    /// <summary>
    /// A state asks its machine to change to the state with this id; the arguments travel with the request.
    /// </summary>
    public delegate void StateRequestsChangeHandler(string nextStateID, params object[] arguments);
}
