using System;
using System.IO;

/// <summary>
/// Starts the tour as the engine would and plays the session script given as the argument, or
/// read from standard input.
/// </summary>
public static class Program {
  public static void Main(string[] args) {
    TextReader script = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
    Session session = new Session(TourScene.Build());
    string line;
    while ((line = script.ReadLine()) != null) {
      session.Run(line);
    }
  }
}
