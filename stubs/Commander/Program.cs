// Stand-in for the Commander, the controller process that starts the interface process and carries
// out what it asks for. This one opens both pipes, starts the program, prints each request and
// reports it back as done, and sends each line typed on its console to the program as it stands.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace Commander
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Commander <path of WindowTop.exe> <settings file> [language code]");
                return 1;
            }

            UTF8Encoding utf8 = new UTF8Encoding(false);
            // The program reads commands on the first pipe and writes its requests on the second.
            using (NamedPipeServerStream commandPipe = new NamedPipeServerStream("WINTOP_CSHARP_PROCESS_PIPE_LISTEN", PipeDirection.InOut))
            using (NamedPipeServerStream requestPipe = new NamedPipeServerStream("WINTOP_AUTOIT_PROCESS_PIPE_LISTEN", PipeDirection.InOut))
            {
                string languageCode = args.Length > 2 ? args[2] : "0";
                Process.Start(args[0], Process.GetCurrentProcess().Id + " " + languageCode + " \"" + args[1] + "\"");
                commandPipe.WaitForConnection();
                requestPipe.WaitForConnection();
                Console.WriteLine("Connected; type a command line such as 20|0| to send it");

                StreamWriter commands = new StreamWriter(commandPipe, utf8) { AutoFlush = true };
                StreamReader requests = new StreamReader(requestPipe, utf8);
                StreamWriter replies = new StreamWriter(requestPipe, utf8) { AutoFlush = true };

                new Thread(() =>
                {
                    string request;
                    while ((request = requests.ReadLine()) != null)
                    {
                        Console.WriteLine("Request: " + request);
                        string[] parts = request.Split(new[] { '|' }, 3);
                        if (parts.Length < 3)
                            continue;
                        // Reported back as made, so that the window's state follows the toolbar.
                        lock (commands)
                            commands.Write(parts[0] + "|0|" + parts[2] + "\n");
                        if (parts[1] == "1")
                            replies.Write("\n");
                    }
                }) { IsBackground = true }.Start();

                string typed;
                while ((typed = Console.ReadLine()) != null)
                {
                    lock (commands)
                        commands.Write(typed + "\n");
                }
            }
            return 0;
        }
    }
}
