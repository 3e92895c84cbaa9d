public static class Defines {
  public const bool ALL_WORLDS_UNLOCKED =
#if ALL_WORLDS_UNLOCKED
    true;
#else
    false;
#endif
}
