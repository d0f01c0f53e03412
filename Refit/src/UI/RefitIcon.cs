using UnityEngine;

namespace Refit.UI
{
    /// <summary>
    /// The 38x38 icon shown on the stock application launcher button. Drawn
    /// once at start as a pixel map: capital R, in Refit's glow colour, on a
    /// dark tile with rounded corners.
    /// </summary>
    internal static class RefitIcon
    {
        private const int Size = 38;
        /// <summary>
        /// The 5x7 glyph becomes 20x28 pixels inside the 38x38 tile.
        /// </summary>
        private const int Scale = 4; // each glyph pixel covers a 4x4 block

        // 5x7 pixel map of the capital R (read top to bottom)
        private static readonly string[] Glyph =
        {
            "####.",
            "#...#",
            "#...#",
            "####.",
            "#.#..",
            "#..#.",
            "#...#"
        };

        public static Texture2D Create()
        {
            var icon = new Texture2D(Size, Size, TextureFormat.ARGB32, false);
            Color transparent = new Color(0f, 0f, 0f, 0f);
            Color tile = new Color(0.12f, 0.13f, 0.16f, 0.9f);
            Color accent = new Color(1f, 0.55f, 0.1f, 1f);

            for (int y = 0; y < Size; y++)
            {
                for (int x = 0; x < Size; x++)
                {
                    icon.SetPixel(x, y, InsideRoundedTile(x, y) ? tile : transparent);
                }
            }

            int glyphWidth = Glyph[0].Length * Scale;
            int glyphHeight = Glyph.Length * Scale;
            // Centres the glyph: left = (38 - 20) / 2 = 9, top = (38 + 28) / 2 - 1 = 32, so rows
            // run from y 32 down to y 5.
            int left = (Size - glyphWidth) / 2;
            int top = (Size + glyphHeight) / 2 - 1; // texture rows count from the bottom
            for (int row = 0; row < Glyph.Length; row++)
            {
                for (int col = 0; col < Glyph[row].Length; col++)
                {
                    if (Glyph[row][col] != '#') continue;
                    for (int dy = 0; dy < Scale; dy++)
                    {
                        for (int dx = 0; dx < Scale; dx++)
                        {
                            // Rows are subtracted from top because y = 0 is the bottom row of the
                            // texture.
                            icon.SetPixel(left + col * Scale + dx, top - row * Scale - dy, accent);
                        }
                    }
                }
            }

            // No mipmaps, and the CPU copy is released, so the texture cannot be changed with
            // SetPixel after this.
            icon.Apply(false, true);
            return icon;
        }

        /// <summary>True inside the rounded-corner tile (6 px corner radius).</summary>
        private static bool InsideRoundedTile(int x, int y)
        {
            // Nearest point of the inner square 6..31; inside it the distance is 0, so only the
            // corners get cut.
            int cornerX = Mathf.Clamp(x, 6, Size - 7);
            int cornerY = Mathf.Clamp(y, 6, Size - 7);
            int dx = x - cornerX;
            int dy = y - cornerY;
            // Example: corner pixel (0,0) is 6 and 6 away, 36 + 36 = 72 > 36, so it stays
            // transparent.
            return dx * dx + dy * dy <= 6 * 6;
        }
    }
}
