using Xunit;

namespace App.Tests
{
	public class BuildTests
	{
		[Fact]
		public void EngineStandInLoads()
		{
			Assert.NotNull(typeof(UnityEngine.MonoBehaviour).Assembly);
		}
	}
}
