using Xunit;

public class BuildTests
{
	// The game's tables and constants come from the first commit's own files.
	[Fact]
	public void MonsterFileNameComesFromKeyConstants()
	{
		Assert.Equal("set1_022", $"set1_{gameSystem.KEY_DIR_8:D3}");
	}
}
