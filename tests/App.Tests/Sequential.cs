using Xunit;

// The tests share the engine stand-in's static state and port 80: one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
