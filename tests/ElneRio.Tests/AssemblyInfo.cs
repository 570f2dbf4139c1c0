// The services share the plug-in's log folder, session file and IoC, as in one AutoCAD session: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
