namespace EvlaBex.Base.Models
{
    /// <summary>
    /// What a list view asks of a paged section, whatever its entries are.
    /// </summary>
    public interface IVMEntries
    {
        string DisplayName { get; }
        int ItemsCount { get; }
        int IndexOf(object item);
        void Refresh();
        void LoadMore();
    }
}
