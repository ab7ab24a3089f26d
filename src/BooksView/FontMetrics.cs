/*
 * Measures character widths and line heights for one Font by laying out text in off-screen
 * TextBlocks at font size 2048 and dividing by 2048, so every result is a multiple of the font
 * size. The constructor measures a height for each of the four style combinations up front. Width
 * lookups then fill per-style caches lazily, with one measurement the first time a character is
 * asked for. MeasureText sums cached widths over a string and pairs the total with the matching
 * style's height, while the indexer and the range overload use only the normal cache.
 */
using Windows.UI.Text;
using Windows.Foundation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml;

namespace BooksView
{
    public class FontMetrics
    {
        /// <summary>
        /// A caller multiplies any result by its own font size; for example, a glyph measured 1126
        /// units wide at 2048 is cached as about 0.55, which is 11 pixels at size 20.
        /// </summary>
        const int EmSize = 2048;

        /// <summary>
        /// Holds one TextBlock per style combination, reused for every measurement in that style;
        /// each lookup overwrites its Text.
        /// </summary>
        TextBlock txtblk;
        TextBlock txtblk_i;     // italic
        TextBlock txtblk_b;     // bold
        TextBlock txtblk_i_b;   // italic and bold

        double height;
        double height_i;        // italic
        double height_b;        // bold
        double height_i_b;      // italic and bold

        public FontMetrics(Font font)
        {
            this.Font = font;

            // The normal block keeps the font's own weight but forces normal style; the bold
            // blocks below force bold whatever the font's weight.
            this.txtblk = new TextBlock
            {
                FontFamily = this.Font.FontFamily,
                FontStyle = FontStyle.Normal,
                FontWeight = this.Font.FontWeight,
                FontSize = EmSize
            };

            this.txtblk.TextTrimming = TextTrimming.None;
            // Each height is the sample text's measured height under a 2048 by 2048 constraint,
            // scaled like the widths to a fraction of the font size.
            this.txtblk.Text = " ."; this.txtblk.Measure(new Size(EmSize, EmSize));
            this.height = this.txtblk.ActualHeight / EmSize;

            this.txtblk_i = new TextBlock
            {
                FontFamily = this.Font.FontFamily,
                FontStyle = FontStyle.Italic,
                FontWeight = this.Font.FontWeight,
                FontSize = EmSize
            };

            this.txtblk_i.TextTrimming = TextTrimming.None;
            this.txtblk_i.Text = " ."; this.txtblk_i.Measure(new Size(EmSize, EmSize));
            this.height_i = this.txtblk_i.ActualHeight / EmSize;

            this.txtblk_b = new TextBlock
            {
                FontFamily = this.Font.FontFamily,
                FontStyle = FontStyle.Normal,
                FontWeight = FontWeights.Bold,
                FontSize = EmSize
            };

            this.txtblk_b.TextTrimming = TextTrimming.None;
            this.txtblk_b.Text = " ."; this.txtblk_b.Measure(new Size(EmSize, EmSize));
            this.height_b = this.txtblk_b.ActualHeight / EmSize;

            this.txtblk_i_b = new TextBlock
            {
                FontFamily = this.Font.FontFamily,
                FontStyle = FontStyle.Italic,
                FontWeight = FontWeights.Bold,
                FontSize = EmSize
            };

            this.txtblk_i_b.TextTrimming = TextTrimming.None;
            this.txtblk_i_b.Text = " ."; this.txtblk_i_b.Measure(new Size(EmSize, EmSize));
            this.height_i_b = this.txtblk_i_b.ActualHeight / EmSize;
        }

        public Font Font { get; protected set; }

        /// <summary>
        /// A two-level cache keyed by the high and low byte of the UTF-16 code unit: there is one
        /// row per high byte, each row is created on first use, and -1 marks a width not yet
        /// measured.
        /// </summary>
        double[][] charWidths = new double[256][];
        public double normal(char ch)
        {
            // For example, U+2014 gives hi 0x20 (32) and lo 0x14 (20), so every char maps to
            // exactly one slot and at most 256 rows of 256 doubles exist.
            int hi = (ch >> 8) & 0xff;
            int lo = (ch >> 00) & 0xff;

            if (this.charWidths[hi] == null)
            {
                this.charWidths[hi] = new double[256];

                // The row is filled with -1 because a new double array starts at 0, which would be
                // read as an already measured zero width.
                for (int i = 0; i < 256; i++)
                {
                    this.charWidths[hi][i] = -1;
                }
            }

            if (this.charWidths[hi][lo] == -1)
            {
                this.txtblk.Text = ch.ToString();
                this.txtblk.Measure(new Size(EmSize, EmSize));
                this.charWidths[hi][lo] = this.txtblk.ActualWidth / EmSize;

                // A space is re-measured as the width of " ." minus the width of ".", so the
                // cached value is the advance the space adds in front of a visible character
                // rather than its width laid out alone; this overwrites the first measurement.
                if (ch == ' ')
                {
                    this.txtblk.Text = " .";
                    this.txtblk.Measure(new Size(EmSize, EmSize));
                    double txtblkActualWidth = this.txtblk.ActualWidth;

                    this.txtblk.Text = ".";
                    this.txtblk.Measure(new Size(EmSize, EmSize));
                    this.charWidths[hi][lo] = (txtblkActualWidth - this.txtblk.ActualWidth) / EmSize;
               }
            }

            return this.charWidths[hi][lo];
        }

        /// <summary>
        /// Uses the same lazy scheme as normal, with its own cache and the italic TextBlock, so
        /// each character has separate entries per style.
        /// </summary>
        double[][] charWidths_i = new double[256][];
        public double italic(char ch)
        {
            int hi = (ch >> 8) & 0xff;
            int lo = (ch >> 00) & 0xff;

            if (this.charWidths_i[hi] == null)
            {
                this.charWidths_i[hi] = new double[256];

                for (int i = 0; i < 256; i++)
                {
                    this.charWidths_i[hi][i] = -1;
                }
            }

            if (this.charWidths_i[hi][lo] == -1)
            {
                this.txtblk_i.Text = ch.ToString();
                this.txtblk_i.Measure(new Size(EmSize, EmSize));
                this.charWidths_i[hi][lo] = this.txtblk_i.ActualWidth / EmSize;

                if (ch == ' ')
                {
                    this.txtblk_i.Text = " .";
                    this.txtblk_i.Measure(new Size(EmSize, EmSize));
                    double txtblkIActualWidth = this.txtblk_i.ActualWidth;

                    this.txtblk_i.Text = ".";
                    this.txtblk_i.Measure(new Size(EmSize, EmSize));
                    this.charWidths_i[hi][lo] = (txtblkIActualWidth - this.txtblk_i.ActualWidth) / EmSize;
               }
            }

            return this.charWidths_i[hi][lo];
        }

        double[][] charWidths_b = new double[256][];
        public double bold(char ch)
        {
            int hi = (ch >> 8) & 0xff;
            int lo = (ch >> 00) & 0xff;

            if (this.charWidths_b[hi] == null)
            {
                this.charWidths_b[hi] = new double[256];

                for (int i = 0; i < 256; i++)
                {
                    this.charWidths_b[hi][i] = -1;
                }
            }

            if (this.charWidths_b[hi][lo] == -1)
            {
                this.txtblk_b.Text = ch.ToString();
                this.txtblk_b.Measure(new Size(EmSize, EmSize));
                this.charWidths_b[hi][lo] = this.txtblk_b.ActualWidth / EmSize;

                if (ch == ' ')
                {
                    this.txtblk_b.Text = " .";
                    this.txtblk_b.Measure(new Size(EmSize, EmSize));
                    double txtblkBActualWidth = this.txtblk_b.ActualWidth;

                    this.txtblk_b.Text = ".";
                    this.txtblk_b.Measure(new Size(EmSize, EmSize));
                    this.charWidths_b[hi][lo] = (txtblkBActualWidth - this.txtblk_b.ActualWidth) / EmSize;
               }
            }

            return this.charWidths_b[hi][lo];
        }

        double[][] charWidths_i_b = new double[256][];
        /// <summary>
        /// Measures with the block that forces both italic style and bold weight.
        /// </summary>
        public double italic_bold(char ch)
        {
            int hi = (ch >> 8) & 0xff;
            int lo = (ch >> 00) & 0xff;

            if (this.charWidths_i_b[hi] == null)
            {
                this.charWidths_i_b[hi] = new double[256];

                for (int i = 0; i < 256; i++)
                {
                    this.charWidths_i_b[hi][i] = -1;
                }
            }

            if (this.charWidths_i_b[hi][lo] == -1)
            {
                this.txtblk_i_b.Text = ch.ToString();
                this.txtblk_i_b.Measure(new Size(EmSize, EmSize));
                this.charWidths_i_b[hi][lo] = this.txtblk_i_b.ActualWidth / EmSize;

                if (ch == ' ')
                {
                    this.txtblk_i_b.Text = " .";
                    this.txtblk_i_b.Measure(new Size(EmSize, EmSize));
                    double txtblkIBActualWidth = this.txtblk_i_b.ActualWidth;

                    this.txtblk_i_b.Text = ".";
                    this.txtblk_i_b.Measure(new Size(EmSize, EmSize));
                    this.charWidths_i_b[hi][lo] = (txtblkIBActualWidth - this.txtblk_i_b.ActualWidth) / EmSize;
               }
            }

            return this.charWidths_i_b[hi][lo];
        }

        /// <summary>
        /// Shares the normal cache; a space goes through normal(), so it gets the same correction.
        /// </summary>
        public double this[char ch]
        {
            get
            {
                if (ch == ' ')
                {
                    return this.normal(ch);
                }

                int hi = (ch >> 8) & 0xff;
                int lo = (ch >> 00) & 0xff;

                if (this.charWidths[hi] == null)
                {
                    this.charWidths[hi] = new double[256];

                    for (int i = 0; i < 256; i++)
                    {
                        this.charWidths[hi][i] = -1;
                    }
                }

                // Other characters follow the same -1 check as normal and write to the same cache,
                // so a width measured here is reused by normal and MeasureText, and the reverse.
                if (this.charWidths[hi][lo] == -1)
                {
                    this.txtblk.Text = ch.ToString();
                    this.txtblk.Measure(new Size(EmSize, EmSize));
                    this.charWidths[hi][lo] = this.txtblk.ActualWidth / EmSize;
                }

                return this.charWidths[hi][lo];
            }

        }

        /// <summary>
        /// Returns the tallest of the four style heights measured in the constructor, for sizing a
        /// line that may mix styles; starting from 0 means the result is never negative.
        /// </summary>
        public double GetMaxHeight()
        {
            double maxHeight = 0;
            double[] heights = new double[4] { this.height, this.height_i, this.height_b, this.height_i_b };

            for (int i = 0; i < 4; i++)
            {
                if (heights[i] > maxHeight) maxHeight = heights[i];
            }

            return maxHeight;
        }

        /// <summary>
        /// The bold and italic flags pick one of the four caches for every character, plus the
        /// matching height. Characters are measured one at a time, so no adjacent pair is measured
        /// together. Empty text yields width 0 with that style's height.
        /// </summary>
        public Size MeasureText(string text, StyleInfo style)
        {
            double width = 0;

            foreach (char ch in text)
            {
                if (style.BoldStyle)
                {
                    if (style.ItalicStyle)
                    {
                        width += italic_bold(ch);
                    }
                    else
                    {
                        width += bold(ch);
                    }
                }
                else if (style.ItalicStyle)
                {
                    width += italic(ch);
                }
                else
                {
                    width += normal(ch);
                }
            }

            if (style.BoldStyle)
            {
                if (style.ItalicStyle)
                {
                    return new Size(width, this.height_i_b);
                }
                else
                {
                    return new Size(width, this.height_b);
                }
            }
            else if (style.ItalicStyle)
            {
                return new Size(width, this.height_i);
            }
            else
            {
                return new Size(width, this.height);
            }
        }

        /// <summary>
        /// Always uses normal style through the indexer and covers text[startIndex] to
        /// text[startIndex + length - 1], so for "abc", 1, 2 the width is that of 'b' plus 'c'. A
        /// range past the end throws IndexOutOfRangeException, and length 0 gives width 0.
        /// </summary>
        public Size MeasureText(string text, int startIndex, int length)
        {
            double width = 0;

            for (int i = startIndex; i < startIndex + length; i++)
            {
                width += this[text[i]];
            }

            return new Size(width, this.height);
        }
    }
}
