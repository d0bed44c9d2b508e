/*
 * Logs one call from command-line arguments (name, method, integer duration, optional description)
 * with the client IP, then echoes the values logged.
 */
using System;

namespace SMSPanel.WebServiceQueue.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var ip = WebServiceHelper.GetClientIp();
            var description = args.Length > 3 ? args[3] : null;

            WebServiceHelper.Log(args[0], args[1], int.Parse(args[2]), ip, description);
            Console.WriteLine($"Logged {args[0]} {args[1]} {args[2]} \"{ip}\" {description}");
        }
    }
}
