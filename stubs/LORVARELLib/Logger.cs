// Replacement for the LORVARELLib library: Logger - scoped logs written to the console.
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Logger {
  public interface ILog {
    ILog withScope(string scope);
    bool isDebug();
    void debug(string message);
    void error(string message);
    void error(LogEntry entry);
  }

  public class LogEntry {
    public readonly string message;
    public readonly ImmutableArray<Tpl<string, string>> tags, extras;

    public LogEntry(string message, ImmutableArray<Tpl<string, string>> tags, ImmutableArray<Tpl<string, string>> extras) {
      this.message = message;
      this.tags = tags;
      this.extras = extras;
    }

    public override string ToString() =>
      message + string.Concat(tags.Concat(extras).Select(t => $" {t._1}={t._2}"));
  }

  public static class Log {
    class ConsoleLog : ILog {
      readonly string scope;
      public ConsoleLog(string scope) { this.scope = scope; }
      public ILog withScope(string newScope) => new ConsoleLog(scope == null ? newScope : $"{scope}|{newScope}");
      public bool isDebug() => false;
      public void debug(string message) => write("DEBUG", message);
      public void error(string message) => write("ERROR", message);
      public void error(LogEntry entry) => write("ERROR", entry.ToString());
      void write(string level, string message) =>
        Console.Out.WriteLine(scope == null ? $"[{level}] {message}" : $"[{level}|{scope}] {message}");
    }

    public static readonly ILog @default = new ConsoleLog(null);
    public static ILog d => @default;
  }
}
