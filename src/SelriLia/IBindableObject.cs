namespace SelriLia
{
    /// <summary>
    /// An object that takes [StateParameter] fields from a StateFactory; PostBindInit runs once they are set.
    /// </summary>
    public interface IBindableObject
    {
        void PostBindInit();
    }
}
