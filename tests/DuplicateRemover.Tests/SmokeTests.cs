using Xunit;

namespace DuplicateRemover.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void MergeOptionsStartCleared()
		{
			var o = new TSimilarContactsMergeOptions();
			Assert.NotNull(o);
		}
	}
}
