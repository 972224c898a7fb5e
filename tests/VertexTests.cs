/*
 * Draws one triangle with BasicEffect into a 16 x 16 render target through Gl.Render and checks
 * that the pixel at its middle takes the colour given to every vertex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WindowsGame1
{
    public class VertexTests
    {
        [Fact]
        public void TriangleThroughItsDeclarationShowsTheVertexColour()
        {
            Color colour = new Color(200, 100, 50);
            VertexPositionNormalTexture[] triangle = new VertexPositionNormalTexture[3];
            // BasicEffect's world, view and projection start as identity, so these positions are
            // clip coordinates.
            triangle[0].Position = new Vector3(-1, -1, 0);
            triangle[1].Position = new Vector3(0, 1, 0);
            triangle[2].Position = new Vector3(1, -1, 0);
            for (int i = 0; i < 3; i++)
            {
                triangle[i].Color = colour;
                triangle[i].Normal = new Vector3(0.25f, 0.5f, 1);
            }
            BasicEffect effect = new BasicEffect(Gl.Device) { VertexColorEnabled = true, LightingEnabled = false };

            Color[] pixels = Gl.Render(16, 16, () =>
            {
                effect.CurrentTechnique.Passes[0].Apply();
                Gl.Device.DrawUserPrimitives(PrimitiveType.TriangleList, triangle, 0, 1, VertexPositionNormalTexture.VertexDeclaration);
            });

            // Index 8 * 16 + 8 is row 8, column 8, just off the centre and inside the triangle.
            Assert.Equal(colour, pixels[8 * 16 + 8]);
        }
    }
}
