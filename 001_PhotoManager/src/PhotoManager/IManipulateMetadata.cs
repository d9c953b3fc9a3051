/*
 * Declares file-name-based operations for photo metadata and deleting photos.
 */
namespace PhotoManager
{
    public interface IManipulateMetadata
    {
        void ReadMetadata(string filename);
        void SaveMetadata(string filename);
        void DeletePhoto(string filename);
    }
}
