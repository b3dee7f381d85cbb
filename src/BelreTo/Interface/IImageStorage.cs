/*
 * Contract for a keyed object store supporting per-key deletion, clearing everything, and adding
 * references.
 */
namespace BelreTo.Interface
{
    public interface IImageStorage
    {
        void SetObject(string key, object objValue);
        object GetObject(string key);

        void DeleteObject(string key);

        void DeleteAll();

        bool ContainsKey(string filePath);

        void AddObjectRef(string key);
    }
}
