using System;
using System.IO;
using System.Xml.Serialization;

namespace ALDARIO.OnlineUpdateInfoFile.Example
{
    /// <summary>
    /// Reads the manifest whose path is the first argument, prints one line per component and
    /// writes the manifest back to standard output.
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Example <manifest.xml>");
                Environment.Exit(1);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(UpdateInfo));
            UpdateInfo info;
            using (FileStream stream = File.OpenRead(args[0]))
            {
                info = (UpdateInfo)serializer.Deserialize(stream);
            }

            foreach (UpdateComponent component in info.Components)
            {
                Console.WriteLine("{0}: {1}, valid: {2}", component.Name, component.Action, component.IsValid());
            }

            Console.WriteLine();
            serializer.Serialize(Console.Out, info);
            Console.WriteLine();
        }
    }
}
