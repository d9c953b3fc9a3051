/*
 * Declares parameterless camera operations for taking and getting photos.
 */
namespace PhotoManager
{
    public interface ICameraService
    {
        void takePhoto();
        void getPhoto();
    }
}
