// Many tests open Windows Forms (message boxes, controls) on one X display: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
