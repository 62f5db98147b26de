/*
 * Appends diagnostic lines to text files in the service folder: EventService.txt or
 * EventServiceGoogle.txt, depending on the method. Both methods lock on the same static object, so
 * writes to either file from threads of this process do not interleave.
 */
using JallaTia.WpfClasses;
using System.IO;
using System.Text;

namespace JallaTia.Classes
{
    public class ServiceLogEvents
    {
        public static readonly object MessageLock = new object();

        public void WriteEvent(params string[] events)
        {
            // Create a file to write to.
            // Watch Service Track
            string filePath = Path.Combine(new WindowsService().GetServicePath(false), "EventService.txt");


            // Each argument becomes its own line, and WriteLine then adds one more line break, so
            // entries are separated by a blank line. Example: WriteEvent("a", "b") appends a, b
            // and an empty line.
            StringBuilder serviceExceptionString = new StringBuilder();

            foreach (string @event in events)
            {
                serviceExceptionString.AppendLine(@event);
            }

            lock (MessageLock)
            {
                // Opening with append set to true creates the file if it is missing and adds to
                // its end otherwise; leaving the using block closes it.
                using (StreamWriter sw = new StreamWriter(filePath, true))
                {
                    sw.WriteLine(serviceExceptionString.ToString());
                    sw.Flush();
                    sw.Close();
                }
            }
        }

        public void WriteEventGoogle(params string[] events)
        {
            // Create a file to write to.
            // Watch Service Track
            string filePath = Path.Combine(new WindowsService().GetServicePath(false), "EventServiceGoogle.txt");


            StringBuilder serviceExceptionString = new StringBuilder();

            foreach (string @event in events)
            {
                // Built the same way as WriteEvent, so entries in this file are also separated by
                // a blank line.
                serviceExceptionString.AppendLine(@event);
            }

            lock (MessageLock)
            {
                using (StreamWriter sw = new StreamWriter(filePath, true))
                {
                    sw.WriteLine(serviceExceptionString.ToString());
                    sw.Flush();
                    sw.Close();
                }
            }
        }
    }
}
