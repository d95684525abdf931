using evrilix.ListLabel24;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	public class CoreTests
	{
		[Fact]
		public void ListLabelOpensAJobWhoseOptionsTheEngineKeepsAndClosesItOnDispose()
		{
			var ll = new ListLabel();
			Assert.True(ll.Core.Handle > 0);
			Assert.True(ll.AutoMultipage);  // set by Init, read back from the engine
			ll.PreviewZoom = 150;
			Assert.Equal(150, ll.PreviewZoom);
			Assert.Equal(LlLanguage.ENGLISH, ll.Language);

			ll.Dispose();
			Assert.Equal(-1, ll.Core.Handle);
		}
	}
}
