// Replacement for the LORVARELLib library: Data (PrefVal on PlayerPrefs), Utilities (ITiming), DebugConsole, Concat of one item.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  /** A value kept in PlayerPrefs. */
  public class PrefVal<A> {
    readonly Func<A> read;
    readonly Action<A> write;
    public PrefVal(Func<A> read, Action<A> write) { this.read = read; this.write = write; }
    public A value { get => read(); set => write(value); }

    /** An RxRef that writes its changes to the prefs. */
    public RxRef<A> toRxRef() {
      var rx = new RxRef<A>(value);
      rx.subscribe(v => value = v);
      return rx;
    }
  }

  public class PrefVals {
    public PrefVal<int> integer(string key, int d) =>
      new PrefVal<int>(() => PlayerPrefs.GetInt(key, d), v => PlayerPrefs.SetInt(key, v));
    public PrefVal<float> flt(string key, float d) =>
      new PrefVal<float>(() => PlayerPrefs.GetFloat(key, d), v => PlayerPrefs.SetFloat(key, v));
    public PrefVal<bool> boolean(string key, bool d) =>
      new PrefVal<bool>(() => PlayerPrefs.GetInt(key, d ? 1 : 0) != 0, v => PlayerPrefs.SetInt(key, v ? 1 : 0));
    public PrefVal<DateTime> dateTime(string key, DateTime d) => new PrefVal<DateTime>(
      () => new DateTime(long.Parse(PlayerPrefs.GetString(key, d.Ticks.ToString()))),
      v => PlayerPrefs.SetString(key, v.Ticks.ToString())
    );
  }

  public static class PrefVal {
    public static readonly PrefVals player = new PrefVals();
  }
}

namespace com.beltelor.LORVARELLib.Utilities {
  public interface ITiming {
    void openScope(string name);
    void scopeIteration();
    void closeScope();
  }

  /** Measures each scope and logs its time and iterations when it closes. */
  public class Timing : ITiming {
    class Scope {
      public string name;
      public Stopwatch watch = Stopwatch.StartNew();
      public int iterations;
    }

    readonly Stack<Scope> scopes = new Stack<Scope>();
    public void openScope(string name) => scopes.Push(new Scope { name = name });
    public void scopeIteration() => scopes.Peek().iterations++;

    public void closeScope() {
      var s = scopes.Pop();
      Log.d.debug($"[timing] {s.name}: {s.watch.Elapsed.TotalMilliseconds:0.##} ms, {s.iterations} iterations");
    }
  }
}

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  /** Keeps the commands registered when shown; the host shows it and runs a command by name. */
  public class DConsole {
    public static readonly DConsole instance = new DConsole();
    public event Action<DConsole> onShow;
    readonly Dictionary<string, Action> commands = new Dictionary<string, Action>();

    public void show() {
      commands.Clear();
      onShow?.Invoke(this);
    }

    public void run(string group, string name) => commands[$"{group}/{name}"]();
    public Registrar registrarFor(string group) => new Registrar(this, group);

    public class Registrar {
      readonly DConsole console;
      readonly string group;
      public Registrar(DConsole console, string group) { this.console = console; this.group = group; }
      public void register(string name, Action run) => console.commands[$"{group}/{name}"] = run;
    }
  }
}

namespace com.beltelor.LORVARELLib.Extensions {
  public static partial class Exts {
    public static IEnumerable<A> Concat<A>(this IEnumerable<A> e, A a) => e.Append(a);
  }
}
