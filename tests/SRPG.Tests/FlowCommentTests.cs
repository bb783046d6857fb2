/*
 * Checks that a flow note built from a position and text keeps both, and defaults to black text on
 * gray at font size 20.
 */
using UnityEngine;
using Xunit;

namespace SRPG.Tests
{
	public class FlowCommentTests
	{
		[Fact]
		public void ANoteKeepsItsPlaceAndTextInBlackOnGrayAtSize20()
		{
			EngineHost.Reset();
			FlowComment flow = new GameObject("Flow").AddComponent<FlowComment>();
			flow.Comments.Add(new FlowComment.Comment(new Vector2(10f, 20f), "start here"));

			FlowComment.Comment note = flow.Comments[0];
			Assert.Equal(new Vector2(10f, 20f), note.Position);
			Assert.Equal("start here", note.Text);
			Assert.Equal(Color.black, note.Color);
			Assert.Equal(Color.gray, note.Background);
			Assert.Equal(20, note.FontSize);
		}
	}
}
