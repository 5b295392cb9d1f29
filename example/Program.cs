using System;
using System.Threading;
using SelvaVel;

namespace Example
{
    /// <summary>
    /// Reads the tags in the reader's field for about a second, then lists each with its count.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            DOTR900 reader = DOTR900.Instance();
            reader.ReadTagEvent(tag => Console.WriteLine("read " + tag));

            reader.StartReading(continuous: true);
            if (!reader.isActive())
            {
                Console.WriteLine("No reader found.");
                return;
            }
            Thread.Sleep(1000);
            reader.StopReading();

            foreach (var tag in reader.Memory.Tags)
                Console.WriteLine(tag.Id + ": " + tag.Qtd);
        }
    }
}
