/*
 * Process entry point; the Topshelf host in BackupServiceFactory takes over from here.
 */
using BackupService.ServiceClasses;

namespace BackupService
{
    class Program
    {
        static void Main(string[] args)
        {
            BackupServiceFactory.Run();
        }
    }
}
