using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.Test.CommandLineParsing;

namespace Melretro.BelreTor.AnalysisEngine
{
    /// <summary>
    /// The start: runs the command whose name is the first argument, with the options after it
    /// (<c>--name value</c>, or <c>--name</c> alone for a switch) set on the command's properties; a
    /// word without <c>--</c> sets the property the command names with [DefaultProperty] or, if that
    /// property is a list of strings, is added to it, so that it receives the words in order.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Environment.ExitCode = 0;
            List<Command> commands = typeof(Program).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Command)) && !t.IsAbstract)
                .Select(t => (Command)Activator.CreateInstance(t, true))
                .OrderBy(c => c.Name).ToList();
            Command command = args.Length == 0 ? null : commands.FirstOrDefault(c => string.Equals(c.Name, args[0], StringComparison.OrdinalIgnoreCase));
            if (command == null)
            {
                Console.Error.WriteLine(args.Length == 0 ? "No command given." : "Unknown command: " + args[0]);
                Console.Error.WriteLine("Commands: " + string.Join(", ", commands.Select(c => c.Name)));
                return 1;
            }
            try
            {
                SetOptions(command, args.Skip(1).ToList());
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            command.Execute();
            return Environment.ExitCode;
        }

        private static void SetOptions(Command command, List<string> args)
        {
            for (int i = 0; i < args.Count; i++)
            {
                bool named = args[i].StartsWith("--");
                string name = named ? args[i].Substring(2) : TypeDescriptor.GetDefaultProperty(command)?.Name;
                PropertyInfo option = name != null ? command.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) : null;
                if (option == null)
                {
                    throw new ArgumentException(string.Format("Unknown option for {0}: {1}", command.Name, args[i]));
                }
                if (named && option.PropertyType == typeof(bool))
                {
                    option.SetValue(command, true);
                }
                else if (!named && option.PropertyType == typeof(List<string>))
                {
                    ((List<string>)option.GetValue(command)).Add(args[i]);
                }
                else if (!named || i + 1 < args.Count)
                {
                    option.SetValue(command, TypeDescriptor.GetConverter(option.PropertyType).ConvertFromInvariantString(named ? args[++i] : args[i]));
                }
                else
                {
                    throw new ArgumentException("Missing value for " + args[i]);
                }
            }
        }
    }
}
