// Stand-in for the radio device (not the real radio): serves StandInRadio on one end of a serial
// line, e.g. a pty pair made by socat, so the program opens the other end as its port.
//   RadioStandIn.exe --port /tmp/ttyRadioB [--password TEXT] [--file ID=PATH]...
//                    [--info ITEM=TEXT]... [--radio-id N]
// ITEM is a BaseInforItem number. A file written by the program replaces the file held for its id
// and is saved to the PATH given for that id. It reports no licence feature.
using System;
using System.Collections.Generic;
using System.IO;

namespace RadioStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string port = null;
            var paths = new Dictionary<ushort, string>();
            Stream output = null;
            var radio = new StandInRadio(bytes => { output.Write(bytes, 0, bytes.Length); output.Flush(); });

            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                string[] pair = value.Split(new[] { '=' }, 2);
                switch (args[i])
                {
                    case "--port": port = value; break;
                    case "--password": radio.Password = value; break;
                    case "--radio-id": radio.RadioId = uint.Parse(value); break;
                    case "--info": radio.Info[ushort.Parse(pair[0])] = pair[1]; break;
                    case "--file":
                        paths[ushort.Parse(pair[0])] = pair[1];
                        radio.Files[ushort.Parse(pair[0])] = File.ReadAllBytes(pair[1]);
                        break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            if (port == null)
            {
                Console.Error.WriteLine("usage: RadioStandIn --port PATH [--password TEXT] [--file ID=PATH]... [--info ITEM=TEXT]... [--radio-id N]");
                return 2;
            }
            radio.KeepAsDefaults();
            radio.FileWritten += (id, data) =>
            {
                if (paths.TryGetValue(id, out string path))
                    File.WriteAllBytes(path, data);
                Console.WriteLine("file " + id + " written, " + data.Length + " bytes");
            };

            using (var input = new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (output = new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                Console.WriteLine("radio stand-in on " + port);
                byte[] buffer = new byte[4096];
                int n;
                while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                    radio.Receive(buffer, n);
            }
            return 0;
        }
    }
}
