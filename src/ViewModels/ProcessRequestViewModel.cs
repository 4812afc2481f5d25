namespace Eltatra.ViewModels
{
    /// <summary>
    /// An amendment or repudiation request being answered by the agency.
    /// </summary>
    public class ProcessRequestViewModel<T> : BaseViewModel
    {
        public T Request { get; set; }
    }
}
