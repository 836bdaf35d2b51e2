using Xunit;

// The phone stand-in has one screen, one dispatcher and one application: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
