/*
 * Generic store for T: retrieve, optionally by URL, store with an int result, and delete an entry.
 */
namespace Brirolin.Shared.Interfaces
{
    public interface IDatastore<T>
    {
        T RetrieveData(string url = null);
        int StoreData(T data);
        void DeleteEntry(T entry);
    }
}
