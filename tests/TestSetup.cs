// The engine stand-in has one world (time, scenes, player prefs): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
