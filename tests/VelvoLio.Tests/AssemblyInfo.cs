using Xunit;

// The app is one process-wide world (singletons, the main loop, the stand-in sonde): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
