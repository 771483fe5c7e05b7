// Windows Forms under Mono: one form at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
