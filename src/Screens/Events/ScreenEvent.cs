/*
 * Messages that screens push to an event stream. Back and about clicks carry no data, so each uses
 * one shared instance. A change of screen carries the target screen, and a play request carries a
 * world and one of its levels.
 */
using Assets.Code.Models;

namespace Assets.Code.Screens.Events {
  public abstract class ScreenEvent { }

  public sealed class ScreenEventBackClicked : ScreenEvent {
    public static readonly ScreenEventBackClicked default_ = new ScreenEventBackClicked();
  }

  public sealed class ScreenEventAboutButtonClick : ScreenEvent {
    public static readonly ScreenEventAboutButtonClick instance = new ScreenEventAboutButtonClick();
  }

  public sealed class ScreenEventChangeToScreen : ScreenEvent {
    public readonly IUsableScreen screen;
    public ScreenEventChangeToScreen(IUsableScreen screen) { this.screen = screen; }
  }

  public sealed class ScreenEventPlayLevel : ScreenEvent {
    public readonly WorldModel world;
    public readonly LevelId level;
    public ScreenEventPlayLevel(WorldModel world, LevelId level) { this.world = world; this.level = level; }
  }
}
