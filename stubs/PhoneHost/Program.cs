// The phone stand-in's start: the app on a text screen a reader types at.
//   dotnet run --project stubs/PhoneHost -- [--service URL] [--data FOLDER] [--devotional ID]
using System;
using System.IO;
using BrilaTra.Support;

namespace PhoneHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            var service = Environment.GetEnvironmentVariable("BRILATRA_SERVICE_URL") ?? "http://127.0.0.1:5080";
            var data = Path.Combine(Path.GetTempPath(), "brilatra-phone");
            PageArgs start = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--service": service = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    case "--devotional": start = new PageArgs { DevotionId = args[i + 1] }; break;
                }
            }

            Phone.Init(service, data);
            Phone.Start(start);
            var screen = new Screen();
            while (!Phone.Closed)
            {
                Phone.Loop.RunUntilIdle(1100);
                if (Phone.Closed)
                    break;
                Console.WriteLine();
                Console.Write(screen.Draw());
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null || line.Trim() == "quit")
                    break;
                if (line.Trim() == "help" || line.Trim() == "")
                {
                    Console.WriteLine(Screen.Help);
                    continue;
                }
                var problem = screen.Run(line);
                if (problem != null)
                    Console.WriteLine(problem);
            }
            Console.WriteLine("(the app is closed)");
            return 0;
        }
    }
}
