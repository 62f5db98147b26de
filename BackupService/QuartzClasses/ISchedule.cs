using Quartz;

namespace BackupService.QuartzClasses
{
    public interface ISchedule
    {
        /// <summary>
        /// Run Quartz
        /// </summary>
        IScheduler Run();

    }
}
