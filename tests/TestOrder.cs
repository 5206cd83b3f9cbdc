using Xunit;

// The tests share process-wide state (environment variables, the registry, ProgramLib's variables),
// so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
