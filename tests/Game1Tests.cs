using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WindowsGame1
{
    public class Game1Tests
    {
        [Fact]
        public void AFrameShowsTheTerrainInTheMiddle()
        {
            // The placeholder weight maps are all white, so each ground texture weighs a quarter;
            // the flat placeholder terrain faces up, into the light.
            Vector3 expected = Vector3.Zero;
            for (int i = 0; i < 4; i++)
                using (Stream stream = TitleContainer.OpenStream("Content/texture" + i + ".png"))
                {
                    Color[] pixel = new Color[1];
                    Texture2D.FromStream(Gl.Device, stream).GetData(0, new Rectangle(0, 0, 1, 1), pixel, 0, 1);
                    expected += pixel[0].ToVector3() / 4;
                }
            expected *= Gl.Light(Vector3.Up);

            Gl.Game.RunOneFrame();
            PresentationParameters screen = Gl.Device.PresentationParameters;
            Color[] middle = new Color[1];
            Gl.Device.GetBackBufferData(new Rectangle(screen.BackBufferWidth / 2, screen.BackBufferHeight / 2, 1, 1), middle, 0, 1);

            Gl.AssertColour(expected, middle[0]);
        }
    }
}
