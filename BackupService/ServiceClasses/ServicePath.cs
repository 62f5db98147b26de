/*
 * Maps a file or folder name to a path inside the service's fixed folder.
 */
namespace BackupService.ServiceClasses
{
    public static class ServicePath
    {
        public static string GetPath(string fileName)
        {
            return @"C:\BackupService\" + fileName;
        }
    }
}
