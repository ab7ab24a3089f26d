/*
 * Checks the stylesheet lookup of Container: the rules for several class names are merged with the
 * later rule winning, an unknown class gives an empty result, and Util.GetMatches is expected to
 * return null for a malformed pattern.
 */
using System.Collections.Generic;
using Galsabex.Utils.CSSParser;
using Xunit;

namespace BooksView.Tests
{
    public class ContainerTests
    {
        /// <summary>
        /// Traced for "note title": text-align is justify from p.note, then center from .title,
        /// then left from .note. "div .title" fails because "div " holds a space, and ".titles"
        /// names another class.
        /// </summary>
        const string Css =
            "/* .note { color: red; } */\n" +
            "p.note { text-align : justify ; font-style: italic }\n" +
            "h1, .title { font-weight: bold; text-align: center; }\n" +
            "p.other { font-weight: bold; }\n" +
            ".note { text-align: left; }\n" +
            "div .title, .titles { font-style: normal; }";

        [Fact]
        public void GetPropertiesMergesEveryRuleForEachClassName()
        {
            var container = new Container(Css);

            // The commented-out rule is no rule, the later .note overrides p.note, and a
            // descendant selector or a longer class name is not a selector for the class.
            var expected = new Dictionary<string, string>
            {
                { "text-align", "left" },
                { "font-style", "italic" },
                { "font-weight", "bold" },
            };
            Assert.Equal(expected, container.GetProperties("note title"));
        }

        [Fact]
        public void GetPropertiesOfUnknownClassIsEmpty()
        {
            var container = new Container(Css);

            Assert.Empty(container.GetProperties("missing"));
        }

        [Fact]
        public void GetMatchesWithInvalidPatternGivesNull()
        {
            // The pattern's unclosed group cannot compile, and the test expects null rather than
            // an exception.
            Assert.Null(Util.GetMatches("p { }", "(unclosed"));
        }
    }
}
