/*
 * Entity Framework 6 context over the backup manager's tables, connected through
 * ConstantVariable.DataBaseConnectionString. The static constructor registers
 * BackupManagerInitializer once per app domain, before the first context is created. Each DbSet
 * exposes one entity type for queries and saves.
 */
using JallaTia.WpfClasses.Models;
using System.Data.Entity;

namespace JallaTia.Classes
{
    public class BackupManagerContext : DbContext
    {
        static BackupManagerContext()
        {
            System.Data.Entity.Database.SetInitializer(new BackupManagerInitializer());
        }

        public BackupManagerContext() : base(ConstantVariable.DataBaseConnectionString)
        {
        }


        public DbSet<Setting> Setting { get; set; }
        public DbSet<TaskModel> Task { get; set; }
        public DbSet<UserModel> User { get; set; }
        public DbSet<EmailModel> Email { get; set; }
        public DbSet<SmsConfig> SmsConfig { get; set; }
        public DbSet<TelegramConfig> TelegramConfig { get; set; }
        public DbSet<DatabaseModel> Databases { get; set; }
        public DbSet<DestinationModel> Destination { get; set; }
        public DbSet<ServerModel> ServerInfo { get; set; }
    }
}
