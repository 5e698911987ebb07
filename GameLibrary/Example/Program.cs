/*
 * Runs a small window with an info panel and a three-striped button. Releasing either mouse button
 * over the button prints four generated names to the console and logs and profiles the click
 * through InfoLogger. LoadContent registers the SpriteBatch service before it builds the controls,
 * because OwnerDrawnControl reads that service in its constructor. Update turns changes in mouse
 * state between frames into the button's hover, press and release checks, and Draw wraps the
 * window and the components in one Begin and End. After Run returns, Main prints the gathered log
 * and profile text.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLibrary;

namespace GameLibraryExample
{
    /// <summary>
    /// A short example of GameLibrary: an InfoWindow, and a Button with a tooltip that answers left
    /// and right clicks by printing NameGenerator names, logged through InfoLogger. The textures are
    /// made in code, so it needs no content.
    /// </summary>
    public class ExampleGame : Game
    {
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        private Button button;
        private InfoWindow window;
        private MouseState oldMouse;

        public ExampleGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 400;
            graphics.PreferredBackBufferHeight = 300;
            IsMouseVisible = true;
        }

        /// <summary>
        /// A texture of equal-width stripes, one per colour.
        /// </summary>
        private Texture2D MakeTexture(int width, int height, params Color[] stripes)
        {
            Texture2D texture = new Texture2D(GraphicsDevice, width, height);
            Color[] data = new Color[width * height];
            // Each pixel's colour depends only on its column: the column times the stripe count,
            // divided by the width, in integer arithmetic. For the 240-wide button with three
            // colours, columns 0 to 79 give stripe 0, 80 to 159 give stripe 1 and 160 to 239 give
            // stripe 2; column 100 gives 100 * 3 / 240 = 1. At least one colour must be passed.
            for (int i = 0; i < data.Length; i++)
                data[i] = stripes[(i % width) * stripes.Length / width];
            texture.SetData(data);
            return texture;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // the library's controls draw with the SpriteBatch the game registers
            Services.AddService(typeof(SpriteBatch), spriteBatch);

            // released, pressed and hovered frames side by side
            Sprite buttonSprite = new Sprite();
            buttonSprite.SpriteTexture = MakeTexture(240, 60, Color.SteelBlue, Color.Navy, Color.LightSkyBlue);
            button = new Button(this, 1, buttonSprite);
            button.AutoSetSpriteFrames();
            button.SetPosition(40, 40);

            Sprite tipSprite = new Sprite();
            tipSprite.SpriteTexture = MakeTexture(60, 20, Color.LightYellow);
            // The tooltip sprite has a single frame that covers the whole 60 by 20 texture.
            tipSprite.AddFrame(0, 0, 60, 20);
            button.SetToolTip(null, null, tipSprite, new Vector2(90, 20));

            // The names are printed when the button is released, not when it is pressed.
            button.OnButtonLeftReleaseEvent += () => PrintNames("left");
            button.OnButtonRightReleaseEvent += () => PrintNames("right");

            window = new InfoWindow(this, null, Color.White);
            window.Width = 320;
            window.Height = 120;
            window.SetPosition(40, 140);
            window.Show();

            InfoLogger.Profile();
        }

        private void PrintNames(string which)
        {
            InfoLogger.Log(which + " click");
            Console.WriteLine(which + " click: " + NameGenerator.GenerateFantasyName(false) + " and "
                + NameGenerator.GenerateFantasyName(true) + " of " + NameGenerator.GenerateProvinceName()
                + " in " + NameGenerator.GenerateKingdomName());
            InfoLogger.Profile(which + " click");
        }

        protected override void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();
            MouseState mouse = Mouse.GetState();
            button.CheckHovered(mouse.X, mouse.Y);
            // Comparing with the previous frame's state passes each press and each release to the
            // button once, rather than on every frame the mouse button is held.
            if (mouse.LeftButton == ButtonState.Pressed && oldMouse.LeftButton == ButtonState.Released)
                button.CheckLeftClicked(mouse.X, mouse.Y);
            if (mouse.LeftButton == ButtonState.Released && oldMouse.LeftButton == ButtonState.Pressed)
                button.CheckLeftReleased(mouse.X, mouse.Y);
            if (mouse.RightButton == ButtonState.Pressed && oldMouse.RightButton == ButtonState.Released)
                button.CheckRightClicked(mouse.X, mouse.Y);
            if (mouse.RightButton == ButtonState.Released && oldMouse.RightButton == ButtonState.Pressed)
                button.CheckRightReleased(mouse.X, mouse.Y);
            // oldMouse starts with both buttons Released, so a mouse button already held on the
            // first frame counts as a fresh press.
            oldMouse = mouse;
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkSlateGray);
            spriteBatch.Begin();
            window.Draw(spriteBatch);
            // base.Draw draws the game components, which use the shared batch without calling
            // Begin themselves, so this call must stay between Begin and End.
            base.Draw(gameTime);
            spriteBatch.End();
        }

        static void Main()
        {
            using (ExampleGame game = new ExampleGame())
                game.Run();
            Console.Write("Log:" + Environment.NewLine + InfoLogger.LogText);
            Console.Write("Profile:" + Environment.NewLine + InfoLogger.ProfileText);
        }
    }
}
