using Xunit;

// The tests start and stop servers on loopback ports and capture Console: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
