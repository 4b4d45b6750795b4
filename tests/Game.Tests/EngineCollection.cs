// Tests that drive the engine stand-in in this process share its statics, so they run one at a time.
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection
{
}
