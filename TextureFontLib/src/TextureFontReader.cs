/*
 * Content-pipeline reader that takes a length-prefixed byte block from the content stream and
 * decodes it into a TextureFontInfo. ReadFont walks the bytes with a running offset, in a fixed
 * order, using BitConverter in the machine's byte order. The texture is not part of this data;
 * TextureFont pairs the decoded info with a texture separately.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace TextureFontLib
{
    public class TextureFontReader : ContentTypeReader<TextureFontInfo>
    {
        protected override TextureFontInfo Read(ContentReader input, TextureFontInfo existingInstance)
        {
            // The block is an int32 byte count followed by that many bytes of font data.
            int length = input.ReadInt32();
            byte[] data = input.ReadBytes(length);
            IGraphicsDeviceService service = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return ReadFont(data);
        }

        public TextureFontInfo ReadFont(byte[] data)
        {
            TextureFontInfo info = new TextureFontInfo();
            int pos = 0;
            // Layout: int32 version, int32 name length, one byte per name character, bold and
            // italic as one byte each, float point size, int32 line size, HSpace, VSpace and
            // character count, one byte per character, then one 20-byte record per character.
            info.Version = BitConverter.ToInt32(data, pos); pos += 4;
            info.NameLength = BitConverter.ToInt32(data, pos); pos += 4;
            char[] name = new char[info.NameLength];
            for (int i = 0; i < info.NameLength; i++)
            {
                // Each byte becomes one char, so only codes 0 to 255 can be represented.
                name[i] = (char)data[pos];
                pos++;
            }
            info.Name = new string(name);
            info.Bold = BitConverter.ToBoolean(data, pos); pos += 1;
            info.Italic = BitConverter.ToBoolean(data, pos); pos += 1;
            info.PointSize = BitConverter.ToSingle(data, pos); pos += 4;
            info.LineSize = BitConverter.ToInt32(data, pos); pos += 4;
            info.HSpace = BitConverter.ToInt32(data, pos); pos += 4;
            info.VSpace = BitConverter.ToInt32(data, pos); pos += 4;
            info.CharNum = BitConverter.ToInt32(data, pos); pos += 4;
            info.Characters = new char[info.CharNum];
            for (int i = 0; i < info.CharNum; i++)
            {
                info.Characters[i] = (char)data[pos];
                pos++;
            }

            info.Glyphs = new Dictionary<char, Glyph>();
            // Glyph records follow the order of Characters; a repeated character overwrites its
            // earlier entry but still consumes 20 bytes.
            foreach (char c in info.Characters)
            {
                int x = BitConverter.ToInt32(data, pos);
                int y = BitConverter.ToInt32(data, pos + 4);
                int width = BitConverter.ToInt32(data, pos + 8);
                int height = BitConverter.ToInt32(data, pos + 12);
                int advance = BitConverter.ToInt32(data, pos + 16);
                info.Glyphs[c] = new Glyph(x, y, width, height, advance);
                // Five int32 values make up each 20-byte record; data that ends early makes a read
                // past the end throw.
                pos += 20;
            }

            return info;
        }
    }
}
