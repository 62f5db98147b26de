using System;
using System.Linq;

namespace telegram.Config
{
    /// <summary>
    /// The Telegram settings, kept where the program reads them: JallaTia's TelegramDbConfig,
    /// reached through the loaded assembly named JallaTia (telegram cannot reference it).
    /// </summary>
    public static class ManageConfig
    {
        private static dynamic TelegramDbConfig()
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(y => y.GetName().Name.Equals("JallaTia"));
            if (assembly == null)
                throw new InvalidOperationException("JallaTia is not loaded");
            return assembly.CreateInstance("JallaTia.Classes.TelegramDbConfig");
        }

        public static void Save(string hash, string apiId, string number)
        {
            TelegramDbConfig().SaveConfig(hash, apiId, number);
        }

        /// <summary>The stored TelegramConfig (HashCode, ApiId, PhoneNumber), or null.</summary>
        public static dynamic Load()
        {
            return TelegramDbConfig().LoadConfig();
        }
    }
}
