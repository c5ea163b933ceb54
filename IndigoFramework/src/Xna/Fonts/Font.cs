using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TextureFontLib;

namespace Indigo.Framework.Xna.Fonts
{
    /// <summary>
    /// A family of four TextureFont faces, measured and drawn at any size by scaling each face
    /// from its own point size.
    /// </summary>
    public class Font
    {
        private TextureFont[] faces;

        public Font(string name, TextureFont regular, TextureFont bold, TextureFont italic, TextureFont boldItalic)
        {
            this.faces = new TextureFont[] { regular, bold, italic, boldItalic };
        }

        private TextureFont Face(bool bold, bool italic)
        {
            return faces[(bold ? 1 : 0) + (italic ? 2 : 0)];
        }

        private static float Scale(TextureFont face, float size)
        {
            return size / face.FontInfo.PointSize;
        }

        /// <summary>
        /// The width of text in pixels at the given size.
        /// </summary>
        public int CalcWidth(string text, float size, bool bold, bool italic)
        {
            TextureFont face = Face(bold, italic);
            return Calc.Round(face.CalcWidth(text) * Scale(face, size));
        }

        /// <summary>
        /// The height of a line in pixels at the given size.
        /// </summary>
        public int GetLineSize(float size, bool bold = false, bool italic = false)
        {
            TextureFont face = Face(bold, italic);
            return Calc.Round(face.LineSize * Scale(face, size));
        }

        public void DrawString(SpriteBatch batch, string text, float size, int x, int y, Color color, bool bold, bool italic)
        {
            TextureFont face = Face(bold, italic);
            // Speed 0 draws the whole text at once.
            face.DrawString(batch, text, x, y, color, 0, 0, true, Scale(face, size));
        }

        /// <summary>
        /// The regular face's point size.
        /// </summary>
        public float DefaultSize
        {
            get { return faces[0].FontInfo.PointSize; }
        }
    }
}
