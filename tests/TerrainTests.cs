using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WindowsGame1
{
    public class TerrainTests
    {
        static readonly Color[] Grounds = { new Color(240, 20, 20), new Color(200, 100, 40), new Color(20, 60, 220), new Color(30, 250, 90) };
        // The shipped effect, read once for every terrain the tests draw.
        static readonly Effect Effect = new Effect(Gl.Device, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Content", "effects.mgfxo")));

        // Draws an 8 x 8 terrain, seen from above, whose height map's red rises by redPerStep along
        // x and whose weight maps named in whiteMaps are white (the rest black); returns the middle pixel.
        static Color DrawMiddle(int redPerStep, params int[] whiteMaps)
        {
            Texture2D[] weightMaps = new Texture2D[4];
            for (int i = 0; i < 4; i++)
                weightMaps[i] = Map(8, x => Array.IndexOf(whiteMaps, i) >= 0 ? Color.White : Color.Black);
            Terrain terrain = new Terrain(Gl.Device, Effect, Map(8, x => new Color(redPerStep * x, 0, 0)),
                Map(1, x => Grounds[0]), Map(1, x => Grounds[1]), Map(1, x => Grounds[2]), Map(1, x => Grounds[3]),
                weightMaps[0], weightMaps[1], weightMaps[2], weightMaps[3]);

            Matrix view = Matrix.CreateLookAt(new Vector3(3.5f, 100, -3.5f), new Vector3(3.5f, 0, -3.5f), Vector3.Forward);
            Color[] pixels = Gl.Render(8, 8, () => terrain.draw_terrain(view, Matrix.CreateOrthographic(4, 4, 1, 200), Matrix.Identity));
            return pixels[4 * 8 + 4];
        }

        static Texture2D Map(int size, Func<int, Color> colourAtX)
        {
            Color[] pixels = new Color[size * size];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colourAtX(i % size);
            Texture2D map = new Texture2D(Gl.Device, size, size);
            map.SetData(pixels);
            return map;
        }

        [Fact]
        public void FlatTerrainShowsItsWeightedTextureLit()
        {
            Gl.AssertColour(Grounds[1].ToVector3() * Gl.Light(Vector3.Up), DrawMiddle(0, 1));
        }

        [Fact]
        public void WeightsAreNormalisedAndSlopesLitByTheirNormal()
        {
            float flat = Gl.Light(Vector3.Up);
            Gl.AssertColour((Grounds[0].ToVector3() + Grounds[2].ToVector3()) / 2 * flat, DrawMiddle(0, 0, 2));
            // Where all four weight maps are black, the four textures weigh the same.
            Gl.AssertColour((Grounds[0].ToVector3() + Grounds[1].ToVector3() + Grounds[2].ToVector3() + Grounds[3].ToVector3()) / 4 * flat, DrawMiddle(0));

            // Red rising by 5 a step raises the height by 1 a step: the normal leans back toward -x.
            float sloped = Gl.Light(Vector3.Normalize(new Vector3(-1, 1, 0)));
            Assert.True(sloped < flat);
            Gl.AssertColour(Grounds[3].ToVector3() * sloped, DrawMiddle(5, 3));
        }
    }
}
