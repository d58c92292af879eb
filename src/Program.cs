/*
 * Runs the game inside a using block so it is disposed on exit, and on any exception writes the
 * message, source and stack trace to a log file in the working directory.
 */
using System;

namespace SacculusStrategy
{
  static class Program
  {
    static void Main(string[] args)
    {
      using (SacculusGame game = new SacculusGame())
      {
        try
        {
          game.Run();
        }
        catch (Exception e)
        {
          string file = "fatal_error.log";
          string spec = "An error has occured that prevents the game from running. You can try to start the game again - it may work.\n\nError: " + 
            e.Message + "\nSource: " + e.Source + "\nStack trace:\n" + e.StackTrace;
          // Each "\n" becomes the platform's line ending before writing.
          System.IO.File.WriteAllText(file, spec.Replace("\n", Environment.NewLine));
        }
      }
    }
  }

  class BetaSned { }
}
