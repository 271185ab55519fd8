using Xunit;

// Tests share the static Tracer, the Trace listeners and other process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
