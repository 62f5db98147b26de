/*
 * An Entity Framework initializer that creates the BackupManagerContext database only when it is
 * missing; Seed adds no rows, it only saves and calls the base.
 */
using System.Data.Entity;
using JallaTia.Classes;

namespace JallaTia.WpfClasses.Models
{
    public class BackupManagerInitializer : CreateDatabaseIfNotExists<BackupManagerContext>  
    {
        protected override void Seed(BackupManagerContext context)
        {
            context.SaveChanges();

            base.Seed(context);
        }
    }
}
