using MelneTix.Core;
using Xunit;

namespace MelneTix.Tests.Core
{
    /// <summary>
    /// A comment goes to the server with its emoji encoded and comes back as it was typed.
    /// </summary>
    public class CommentEmojiTests
    {
        [Theory]
        [InlineData("Joined in 2024")]
        [InlineData("call 9876543210")]
        [InlineData("my face on the bed")]
        [InlineData("Well done 😀 see you 🤔 soon!")]
        [InlineData("नमस्ते, दुनिया")]
        public void AnEncodedCommentDecodesToTheTypedText(string text)
        {
            Assert.Equal(text, MelneTixHelper.DecodeEmoji(MelneTixHelper.EncodeEmoji(text)));
        }
    }
}
