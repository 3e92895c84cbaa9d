using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Models {
  /** Unlocks for good the worlds whose unlock delay has passed since the first start. */
  public static class WorldUnlocker {
    static DateTime firstStart {
      get {
        var pref = PrefVal.player.dateTime("first-start", DateTime.Now);
        pref.value = pref.value;
        return pref.value;
      }
    }

    public static void unlockWorldIfNeeded(ImmutableArray<WorldModel> worlds) {
      foreach (var t in needNotification(worlds).Where(t => t._1 <= DateTime.Now)) t._2.unlockPermanently();
    }

    /** Each still locked world with an unlock delay, with its unlock time. */
    public static IEnumerable<Tpl<DateTime, WorldModel>> needNotification(ImmutableArray<WorldModel> worlds) =>
      from world in worlds
      where !world.isUnlocked
      from delay in world.binding.unlockDelay
      select F.t(firstStart + delay, world);
  }
}
