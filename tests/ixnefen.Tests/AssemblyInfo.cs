using Xunit;

// ASRequestManager is a process-wide singleton and MessagingCenter is global, so tests run one at
// a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
