// AndroidHost (stand-in for the phone): starts the app and reads commands from standard input.
// Commands: screen, tap ID, longtap ID, tapoutside ID, type ID TEXT, ime ID, back, rotate, fullscreen, exitfullscreen, keyboard HEIGHT, js NAME JSON, link URL,
// push JSON, opennotification N, finger ok|fail, broadcast ACTION, restart, wait MS, quit.
// ID is a view's id name, or for tap and longtap the text it shows. What the app logs goes to standard error; what the screen shows goes to standard output.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var screen = Console.Out;
            Console.SetOut(Console.Error);
            using (var host = new Host(typeof(BrariFen.Mobile.Client.Droid.MainApplication).Assembly))
            {
                host.Start();
                screen.Write(host.Run("screen"));
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    screen.Write(host.Run(line));
                    screen.Flush();
                }
            }
            // A phone ends the process: threads the app left running end with it.
            Environment.Exit(0);
            return 0;
        }
    }
}
