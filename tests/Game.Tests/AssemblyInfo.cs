using Xunit;

// The engine stand-in is global static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
