using Xunit;

// Boots share process-wide state (the console, HttpClient's proxy), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
