// ContentBuilder: a stand-in for MonoGame's content builder (MGCB), which can't run here (its audio
// importer needs tools that aren't served, its effect compiler needs Windows' HLSL compiler, and its
// image and font importers are native x64-only). PixelCrash.csproj runs it on every build whose
// Content/ changed. It turns each file of a source folder into what MonoGame 3.8.3 DesktopGL loads
// from the output Content/ folder:
//   *.png          copied as it is (MonoGame loads PNG itself)
//   *.wav          <name>.xnb, a SoundEffect (PCM)
//   *.spritefont   <name>.xnb, a SpriteFont
//   *.texturefont  "<name> Info.xnb", read by TextureFontLib.TextureFontReader, and "<name>.xnb", its glyph Texture2D
//   *.glsl         <name>.xnb, an Effect: MGFX v10 holding the GLSL pixel shader, whose float parameters are
//                  its "#define Name ps_uniforms_vec4[i].x" lines
// Font descriptions are key=value lines: ttf (file), size (pixels per em), chars (first-last code), and for a
// texture font also name, bold and italic. Glyphs are rasterized through StbTrueTypeSharp.
// Usage: ContentBuilder <source folder> <output Content folder>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using StbTrueTypeSharp;

namespace ContentBuilder
{
	static class Program
	{
		const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader";
		const int AtlasWidth = 256;

		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: ContentBuilder <source folder> <output Content folder>");
				return 1;
			}
			Directory.CreateDirectory(args[1]);
			foreach (string file in Directory.GetFiles(args[0]))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				string xnb = Path.Combine(args[1], name + ".xnb");
				switch (Path.GetExtension(file).ToLowerInvariant())
				{
					case ".png": File.Copy(file, Path.Combine(args[1], Path.GetFileName(file)), true); break;
					case ".wav": Sound(file, xnb); break;
					case ".spritefont": SpriteFont(Settings(file), xnb); break;
					case ".texturefont": TextureFont(Settings(file), Path.Combine(args[1], name + " Info.xnb"), xnb); break;
					case ".glsl": Effect(file, name, xnb); break;
				}
			}
			return 0;
		}

		/// <summary>Writes an uncompressed DesktopGL XNB: header, type readers, no shared resources, the primary object (reader 1).</summary>
		static void Xnb(string path, string[] readers, Action<BinaryWriter> payload)
		{
			var stream = new MemoryStream();
			var w = new BinaryWriter(stream);
			w.Write(Encoding.ASCII.GetBytes("XNBd"));
			w.Write((byte)5);
			w.Write((byte)0);
			w.Write(0);
			w.Write7BitEncodedInt(readers.Length);
			foreach (string reader in readers)
			{
				w.Write(reader);
				w.Write(0);
			}
			w.Write7BitEncodedInt(0);
			w.Write7BitEncodedInt(1);
			payload(w);
			w.Flush();
			byte[] bytes = stream.ToArray();
			BitConverter.GetBytes(bytes.Length).CopyTo(bytes, 6);
			File.WriteAllBytes(path, bytes);
		}

		/// <summary>Texture2D payload: Color format, one level, premultiplied white (a, a, a, a) from coverage bytes.</summary>
		static void Texture(BinaryWriter w, int height, byte[] coverage)
		{
			w.Write(0);
			w.Write(AtlasWidth);
			w.Write(height);
			w.Write(1);
			w.Write(coverage.Length * 4);
			foreach (byte a in coverage)
				w.Write(new[] { a, a, a, a });
		}

		/// <summary>SoundEffect: the WAV's format header, its data, loop start 0, loop length in frames, duration in ms.</summary>
		static void Sound(string file, string xnb)
		{
			byte[] wav = File.ReadAllBytes(file);
			byte[] fmt = null, data = null;
			for (int pos = 12; pos + 8 <= wav.Length; )
			{
				int size = BitConverter.ToInt32(wav, pos + 4);
				byte[] chunk = new byte[size];
				Array.Copy(wav, pos + 8, chunk, 0, size);
				string id = Encoding.ASCII.GetString(wav, pos, 4);
				if (id == "fmt ")
					fmt = chunk;
				else if (id == "data")
					data = chunk;
				pos += 8 + size + (size & 1);
			}
			int frames = data.Length / BitConverter.ToInt16(fmt, 12);
			Xnb(xnb, new[] { "Microsoft.Xna.Framework.Content.SoundEffectReader" }, w =>
			{
				w.Write(18);
				w.Write(fmt, 0, 16);
				w.Write((short)0);
				w.Write(data.Length);
				w.Write(data);
				w.Write(0);
				w.Write(frames);
				w.Write((int)(frames * 1000L / BitConverter.ToInt32(fmt, 4)));
			});
		}

		static Dictionary<string, string> Settings(string file)
		{
			var settings = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
			return settings;
		}

		/// <summary>One character: its bitmap box from the pen on the baseline, its advance, and its cell in the atlas.</summary>
		class Glyph
		{
			public char C;
			public int X0, Y0, W, H;
			public float Advance;
			public int CellX, CellY, CellW, CellH, OffsetX, OffsetY;
		}

		/// <summary>A face at size pixels per em: its glyphs, scale, ascent and line height in pixels.</summary>
		class Face
		{
			public StbTrueType.stbtt_fontinfo Font;
			public float Size, Scale;
			public int Ascent, LineSize;
			public List<Glyph> Glyphs = new List<Glyph>();

			public unsafe Face(Dictionary<string, string> settings)
			{
				Font = StbTrueType.CreateFont(File.ReadAllBytes(settings["ttf"]), 0);
				Size = float.Parse(settings["size"], CultureInfo.InvariantCulture);
				Scale = StbTrueType.stbtt_ScaleForMappingEmToPixels(Font, Size);
				int ascent, descent, lineGap;
				StbTrueType.stbtt_GetFontVMetrics(Font, &ascent, &descent, &lineGap);
				Ascent = (int)Math.Ceiling(ascent * Scale);
				LineSize = (int)Math.Ceiling((ascent - descent + lineGap) * Scale);
				string[] range = settings["chars"].Split('-');
				for (int c = int.Parse(range[0]); c <= int.Parse(range[1]); c++)
				{
					int advance, bearing, x0, y0, x1, y1;
					StbTrueType.stbtt_GetCodepointHMetrics(Font, c, &advance, &bearing);
					StbTrueType.stbtt_GetCodepointBitmapBox(Font, c, Scale, Scale, &x0, &y0, &x1, &y1);
					Glyphs.Add(new Glyph { C = (char)c, X0 = x0, Y0 = y0, W = x1 - x0, H = y1 - y0, Advance = advance * Scale });
				}
			}

			/// <summary>Packs the cells in rows with 1 pixel between them and draws each glyph at its offset in its cell.</summary>
			public unsafe byte[] Rasterize(out int height)
			{
				int x = 1, y = 1, rowHeight = 0;
				foreach (Glyph g in Glyphs)
				{
					if (x + g.CellW + 1 > AtlasWidth)
					{
						x = 1;
						y += rowHeight + 1;
						rowHeight = 0;
					}
					g.CellX = x;
					g.CellY = y;
					x += g.CellW + 1;
					rowHeight = Math.Max(rowHeight, g.CellH);
				}
				height = y + rowHeight + 1;
				byte[] atlas = new byte[AtlasWidth * height];
				fixed (byte* p = atlas)
					foreach (Glyph g in Glyphs)
						if (g.W > 0 && g.H > 0)
							StbTrueType.stbtt_MakeCodepointBitmap(Font, p + (g.CellY + g.OffsetY) * AtlasWidth + g.CellX + g.OffsetX, g.W, g.H, AtlasWidth, Scale, Scale, g.C);
				return atlas;
			}
		}

		/// <summary>SpriteFont: each glyph's own box in the atlas, placed by cropping (baseline) and kerning (bearing, width, rest of advance).</summary>
		static void SpriteFont(Dictionary<string, string> settings, string xnb)
		{
			var face = new Face(settings);
			foreach (Glyph g in face.Glyphs)
			{
				g.CellW = g.W;
				g.CellH = g.H;
			}
			int height;
			byte[] atlas = face.Rasterize(out height);
			List<Glyph> glyphs = face.Glyphs;
			Xnb(xnb, new[] {
				"Microsoft.Xna.Framework.Content.SpriteFontReader", Texture2DReader,
				"Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]",
				"Microsoft.Xna.Framework.Content.RectangleReader",
				"Microsoft.Xna.Framework.Content.ListReader`1[[System.Char, System.Private.CoreLib]]",
				"Microsoft.Xna.Framework.Content.CharReader",
				"Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Vector3, MonoGame.Framework]]",
				"Microsoft.Xna.Framework.Content.Vector3Reader" }, w =>
			{
				w.Write7BitEncodedInt(2);
				Texture(w, height, atlas);
				w.Write7BitEncodedInt(3);
				w.Write(glyphs.Count);
				foreach (Glyph g in glyphs)
					foreach (int i in new[] { g.CellX, g.CellY, g.W, g.H })
						w.Write(i);
				w.Write7BitEncodedInt(3);
				w.Write(glyphs.Count);
				foreach (Glyph g in glyphs)
					foreach (int i in new[] { 0, face.Ascent + g.Y0, (int)Math.Ceiling(g.Advance), face.LineSize })
						w.Write(i);
				w.Write7BitEncodedInt(5);
				w.Write(glyphs.Count);
				foreach (Glyph g in glyphs)
					w.Write(g.C);
				w.Write(face.LineSize);
				w.Write(0f);
				w.Write7BitEncodedInt(7);
				w.Write(glyphs.Count);
				foreach (Glyph g in glyphs)
					foreach (float f in new[] { g.X0, g.W, g.Advance - g.X0 - g.W })
						w.Write(f);
				w.Write(true);
				w.Write('?');
			});
		}

		/// <summary>
		/// TextureFont: each cell holds its glyph with the pen HSpace from the cell's left and the line's top VSpace
		/// from its top, as SpriteString draws a cell at (pen - HSpace, top - VSpace) and then advances the pen.
		/// </summary>
		static void TextureFont(Dictionary<string, string> settings, string infoXnb, string textureXnb)
		{
			var face = new Face(settings);
			int hSpace = 0, vSpace = 0;
			foreach (Glyph g in face.Glyphs)
			{
				hSpace = Math.Max(hSpace, -g.X0);
				vSpace = Math.Max(vSpace, -(face.Ascent + g.Y0));
			}
			foreach (Glyph g in face.Glyphs)
			{
				g.OffsetX = hSpace + g.X0;
				g.OffsetY = vSpace + face.Ascent + g.Y0;
				g.CellW = hSpace + Math.Max((int)Math.Round(g.Advance), g.X0 + g.W);
				g.CellH = vSpace + Math.Max(face.LineSize, face.Ascent + g.Y0 + g.H);
			}
			int height;
			byte[] atlas = face.Rasterize(out height);
			var data = new MemoryStream();
			var d = new BinaryWriter(data);
			string name = settings["name"];
			d.Write(1);
			d.Write(name.Length);
			d.Write(Encoding.ASCII.GetBytes(name));
			d.Write(bool.Parse(settings["bold"]));
			d.Write(bool.Parse(settings["italic"]));
			d.Write(face.Size);
			d.Write(face.LineSize);
			d.Write(hSpace);
			d.Write(vSpace);
			d.Write(face.Glyphs.Count);
			foreach (Glyph g in face.Glyphs)
				d.Write((byte)g.C);
			foreach (Glyph g in face.Glyphs)
				foreach (int i in new[] { g.CellX, g.CellY, g.CellW, g.CellH, (int)Math.Round(g.Advance) })
					d.Write(i);
			Xnb(infoXnb, new[] { "TextureFontLib.TextureFontReader, TextureFontLib" }, w =>
			{
				w.Write((int)data.Length);
				w.Write(data.ToArray());
			});
			Xnb(textureXnb, new[] { Texture2DReader }, w => Texture(w, height, atlas));
		}

		/// <summary>
		/// Effect as MGFX v10 for OpenGL: one pass with the pixel shader and no vertex shader (SpriteBatch's stays
		/// bound), sampler ps_s0 bound to the parameter "Texture", each float parameter in its register of the
		/// constant buffer ps_uniforms_vec4.
		/// </summary>
		static void Effect(string file, string name, string xnb)
		{
			string glsl = File.ReadAllText(file);
			var floats = new List<string>();
			var registers = new List<int>();
			foreach (Match m in Regex.Matches(glsl, @"#define\s+(\w+)\s+ps_uniforms_vec4\[(\d+)\]\.x"))
			{
				floats.Add(m.Groups[1].Value);
				registers.Add(int.Parse(m.Groups[2].Value));
			}
			var body = new MemoryStream();
			var w = new BinaryWriter(body);
			w.Write(floats.Count > 0 ? 1 : 0);
			if (floats.Count > 0)
			{
				w.Write("ps_uniforms_vec4");
				w.Write((short)((registers.Max() + 1) * 16));
				w.Write(floats.Count);
				for (int i = 0; i < floats.Count; i++)
				{
					w.Write(i);
					w.Write((ushort)(registers[i] * 16));
				}
			}
			byte[] code = Encoding.ASCII.GetBytes(glsl);
			w.Write(1);
			w.Write(false);
			w.Write(code.Length);
			w.Write(code);
			w.Write(new byte[] { 1, 0, 0, 0, 0 });
			w.Write("ps_s0");
			w.Write((byte)floats.Count);
			w.Write(floats.Count > 0 ? new byte[] { 1, 0, 0 } : new byte[] { 0, 0 });
			w.Write(floats.Count + 1);
			foreach (string f in floats)
			{
				Parameter(w, 0, 3, f, 1);
				w.Write(0f);
			}
			Parameter(w, 3, 7, "Texture", 0);
			w.Write(1);
			w.Write(name);
			w.Write(0);
			w.Write(1);
			w.Write("P0");
			w.Write(0);
			w.Write(-1);
			w.Write(0);
			w.Write(new byte[] { 0, 0, 0 });
			w.Flush();
			byte[] bytes = body.ToArray();
			// The device's effect cache is keyed by this number alone, so it is a hash of the body (FNV-1a).
			uint key = 2166136261;
			foreach (byte b in bytes)
				key = (key ^ b) * 16777619;
			Xnb(xnb, new[] { "Microsoft.Xna.Framework.Content.EffectReader" }, x =>
			{
				x.Write(bytes.Length + 14);
				x.Write(Encoding.ASCII.GetBytes("MGFX"));
				x.Write(new byte[] { 10, 0 });
				x.Write(key);
				x.Write(bytes);
				x.Write(Encoding.ASCII.GetBytes("MGFX"));
			});
		}

		/// <summary>An effect parameter with no annotations, elements or members; rows and columns both size.</summary>
		static void Parameter(BinaryWriter w, byte parameterClass, byte type, string name, byte size)
		{
			w.Write(parameterClass);
			w.Write(type);
			w.Write(name);
			w.Write("");
			w.Write(0);
			w.Write(size);
			w.Write(size);
			w.Write(0);
			w.Write(0);
		}
	}
}
