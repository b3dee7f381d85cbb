/*
 * Contract for a document service that counts and extracts pages of a file, renders thumbnails
 * from a file or a stored key, and keeps byte objects under string keys with reference adding and
 * release.
 */
namespace BelreTo.Interface
{
    public interface IDocumentManager
    {
        
        int GetNumberOfPages(string file, string password);
        void ExtractPage(string filePath, string password, int pageNum, int resolution);
        void DeleteObject(string key);
        byte[] GetObject(string key);
        byte[] GetThumbnailFromFile(string filePath, int pageNum, int width, int height);
        byte[] GetThumbnail(string key, int width, int height);
        void SetObject(string key, object bytes);
        bool ContainsKey(string key);
        void AddObjectRef(string key);
        void ReleaseDocument(string filePath);
    }
}
