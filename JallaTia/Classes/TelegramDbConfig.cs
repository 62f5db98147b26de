/*
 * Keeps a single Telegram configuration record through BackupManagerContext. SaveConfig overwrites
 * the first stored record or creates one if none exists, and LoadConfig returns the first record
 * or null.
 */
using JallaTia.WpfClasses.Models;
using MongoDB.Driver;
using System;
using System.Linq;

namespace JallaTia.Classes
{
    public class TelegramDbConfig
    {
        public void SaveConfig(string hashCode,string apiCode,string mobile)
        {
            using (var context = new BackupManagerContext())
            {
                // When rows exist, only the first one is overwritten; any other rows are left as
                // they are.
                if (context.TelegramConfig.Any())
                {
                    var model = context.TelegramConfig.FirstOrDefault();
                    if (model != null)
                    {
                        model.PhoneNumber = mobile;
                        model.HashCode = hashCode;
                        model.ApiId = apiCode;
                        context.SaveChanges();
                    }
                }
                else
                {
                    var model=new TelegramConfig()
                    {
                        PhoneNumber = mobile,
                        ApiId = apiCode,
                        HashCode = hashCode
                    };
                    context.TelegramConfig.Add(model);
                    context.SaveChanges();
                }
                
            }
        }

        public TelegramConfig LoadConfig()
        {
            using (var context = new BackupManagerContext())
            {
                // Returns null when nothing has been saved, and Notification then skips the
                // Telegram send.
                return context.TelegramConfig.FirstOrDefault();
            }
        }
    }
}
