/*
 * Builds one shared MongoDB handle to the BackupDb database the first time the class is used,
 * connecting through the mongoConnection app setting.
 */
using MongoDB.Driver;
using System;
using System.Web.Configuration;

namespace JallaTia.Classes
{
    public static class Database
    {
        public static IMongoDatabase Current { get; private set; }

        static Database()
        {
            string cs = "";
            try
            {
                cs = WebConfigurationManager.AppSettings["mongoConnection"];
            }
            catch (Exception)
            {
                cs = "mongodb://localhost:27017";
            }

            // A failed read, a missing key or an empty value all fall back to the local default
            // server.
            if (String.IsNullOrEmpty(cs))
            {
                cs = "mongodb://localhost:27017";
            }
            var client = new MongoClient(cs);

            Current = client.GetDatabase("BackupDb");
        }

    }
}
