/*
 * Runs a top-down vehicle combat game on XNA. It loads sprites, sounds and songs, builds a world
 * of player and computer-controlled objects, and each frame reads input, moves and collides
 * objects, drives the AI, fires and resolves munitions, and draws everything relative to the local
 * player's view. Objects live in shared lists (DrawingList, MovingList, DestroyedList,
 * MunitionsList, ExplosionList) that Update changes in a fixed order and Draw then renders. An
 * optional TCP link makes one instance a server and the other a client; text messages made of a
 * code character and space-separated fields keep object state, key commands, unit ownership and
 * pings in step, and a timer marks when Update should send. PlayerList holds the local player at
 * index 0 and the remote player at index 1 on both sides, and a Tab-opened console accepts
 * commands such as switch, ping, killall, host and join.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameLibrary;
using System.Timers;
using System.Net;

namespace BrasaNia
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Single-space separator for splitting a message or console line into fields; callers pass
        /// RemoveEmptyEntries, so runs of spaces produce no empty fields.
        /// </summary>
        static char[] strSpaceDelimiter = { ' ' };
        /// <summary>
        /// Start and end marker characters of a network message. Splitting on both turns a buffer
        /// like &lt;start&gt;A 1&lt;end&gt;&lt;start&gt;B 2&lt;end&gt; into the separate messages
        /// "A 1" and "B 2", and the empty pieces between markers are dropped.
        /// </summary>
        static char[] strMsgStartEndDelimiters = { (char)MsgCodes.START_MSG, (char)MsgCodes.END_MSG };

        // AUDIO
        AudioEngine audioEngine;
        /// <summary>
        /// Listener given to 3D sound cues; LoadSounds puts it at the origin, and PlaySound
        /// positions each sound relative to the local player's view.
        /// </summary>
        AudioListener audioListener = new AudioListener();
        WaveBank waveBank;
        SoundBank soundBank;
        /// <summary>
        /// Sounds that have been started or stopped. UpdateSounds scans this list every frame,
        /// drops entries that have no cue, and disposes and drops entries whose cue has stopped.
        /// </summary>
        public List<Sound> SoundList = new List<Sound>();
        /// <summary>
        /// Indexed by the Songs enum in PlaySong, so the load order in LoadSounds must match the
        /// enum order.
        /// </summary>
        public List<Song> SongList = new List<Song>();

        public GraphicsDeviceManager graphics;
        public SpriteBatch spriteBatch;
        public SpriteFont spriteFont1;
        public SpriteFont spriteFont2;
        public SpriteFont TextBoxFont1;
        Texture2D mouseSprite;

        /// <summary>
        /// Five debug lines drawn by DrawExtras under the fps counter, with null slots skipped.
        /// Slot 0 shows connection status, slot 2 shows unhandled network messages and slot 3 shows
        /// thread messages or errors.
        /// </summary>
        public string[] strDebugStrings = new string[5];
        /// <summary>
        /// Five info lines drawn in the right-hand column by DrawExtras; slot 0 holds the last
        /// measured ping.
        /// </summary>
        public string[] strInfoStrings = new string[5];

        /// <summary>
        /// Toggled by the fps console command. While it is off, neither Update nor DrawExtras
        /// touches the counter fields below.
        /// </summary>
        bool EnableFrameRateCounter = true;
        /// <summary>
        /// frameRate is the number of Draw calls counted in the last full second. frameCounter
        /// counts draws since then, and elapsedTime holds the game time left over past the last
        /// whole second.
        /// </summary>
        int frameRate;
        int frameCounter;
        TimeSpan elapsedTime = TimeSpan.Zero;

        /// <summary>
        /// Next object ID, handed out by CreateSpriteObj and by the HELLO handler. Network messages
        /// name objects by these IDs, and GetSpriteObjByID finds them.
        /// </summary>
        public int NextID;

        /// <summary>
        /// Null when not networked. Host and Join refuse to run while it is set, and a DISCONNECT
        /// received from the server stops it and sets it back to null.
        /// </summary>
        public Connection tcpConnection;

        /// <summary>
        /// Supplies FriendlyDamageMultiplier, which DoDamage applies when attacker and target share
        /// a faction.
        /// </summary>
        public Options GameOptions = new Options();

        public Color drawColor = Color.White;
        public List<Button> ButtonList = new List<Button>();
        public List<Sprite> ImageList = new List<Sprite>();
        public List<SpriteObj> DrawingList = new List<SpriteObj>(); // DrawingList contains references to all SpriteObj objects being drawn
        public List<SpriteObj> MovingList = new List<SpriteObj>(); // MovingList contains references to all SpriteObj objects being redrawn and moved
        public List<SpriteObj> DestroyedList = new List<SpriteObj>(); // DestroyedList contains references to all destroyed SpriteObj objects
        public List<Explosion> ExplosionList = new List<Explosion>();   // ExplosionList contains references to all SpriteObj objects being exploded
        public List<Munition> MunitionsList = new List<Munition>();  // MunitionList contains references to all Munition objects currently traveling
        public List<SoundEffect> SoundEffectList = new List<SoundEffect>(); // Cannot use tis soundeffect approach with Game Studio 4.0.  We need to use SoundCue and load a sound bank project to set the variables. Time limitations.. skip for now.
        public List<Texture2D> SmokeTextures = new List<Texture2D>();
        public List<Texture2D> DustTextures = new List<Texture2D>();
        public List<Texture2D> FlamethrowerTextures = new List<Texture2D>();

        /// <summary>
        /// Mouse position in window pixels, refreshed by UpdateInput. It is used for hit-testing
        /// controls, for aiming turrets from the screen centre and for drawing the pointer.
        /// </summary>
        Vector2 curMousePos = Vector2.Zero;

        /// <summary>
        /// Console text box, created hidden in CreateControls. While it has focus, UpdateInput
        /// skips the driving keys, so typing does not move the vehicle.
        /// </summary>
        public TextBox CmdLine;

        /// <summary>
        /// Local player, created once by LoadAll and kept across resets. Its Selected object is the
        /// unit the camera follows and the keys drive; null means the player has no unit, which
        /// DrawPlayerDeath shows as a death.
        /// </summary>
        public Player thisPlayer;
        /// <summary>
        /// Index 0 is the local player; index 1, when present, is the remote player, which the
        /// message handlers and ProcessKeyCmd read directly.
        /// </summary>
        public System.Collections.ArrayList PlayerList = new System.Collections.ArrayList();

        /// <summary>
        /// Screen centre in pixels, set in Initialize. World positions are drawn at position minus
        /// viewing position plus this centre, so the viewed point appears in the middle of the
        /// screen.
        /// </summary>
        public Vector2 centerPos = Vector2.Zero;

        /// <summary>
        /// Times in milliseconds (DateTime ticks divided by 10000) of the last timed network update
        /// and of the last ping request. A PING reply subtracts the request time from the current
        /// time to get the round trip.
        /// </summary>
        private long m_nLastUpdateTime;
        private long m_nLastPingRequestTime;
        /// <summary>
        /// Milliseconds between ping requests, checked at each timed update. The ping console
        /// command sets it within MinPingUpdateInterval and MaxPingUpdateInterval, 1000 to 10000.
        /// </summary>
        private int PingUpdateInterval = 5000;

        /// <summary>
        /// Fires every 50 ms once a connection is established (see StartUpdateTimer); its handler
        /// only sets m_bTimedUpdateDue.
        /// </summary>
        private System.Timers.Timer UpdateTimer;
        /// <summary>
        /// Set on the timer's thread and cleared in Update, hence volatile so that Update sees the
        /// write. Several timer ticks between two frames collapse into a single send.
        /// </summary>
        private volatile bool m_bTimedUpdateDue;
        private static int MaxPingUpdateInterval = 10*1000;
        private static int MinPingUpdateInterval = 1 * 1000;

        /// <summary>
        /// Delegate types that RcvClientMessage, RcvServerMessage and RcvThreadMessage wrap their
        /// handlers in. Invoking one runs the handler at once on the calling thread.
        /// </summary>
        delegate void DoRcvClientMessageDelegate(string message);
        delegate void DoRcvServerMessageDelegate(string message);
        delegate void DoThreadMessageDelegate(string message);


        /// <summary>
        /// Shared random source for the song choice, explosion images, spawn rotations and hit
        /// sounds.
        /// </summary>
        public static Random random = new Random();

        /// <summary>
        /// Sets an 800 by 600 back buffer and hides the system cursor, because Draw paints its own
        /// pointer. The fixed step is 1000 / 70 = 14 ms in integer division, which is about 71
        /// updates per second.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            // set window size
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;

            // hide windows cursor
            IsMouseVisible = false;

            // no idea why but this affected how long it took KeyDown event to fire for CmdLine
            // work around key is in TextBox.cs, CheckInterval.. 
            IsFixedTimeStep = true;
            TargetElapsedTime = new TimeSpan(0, 0, 0, 0, 1000 / 70); // 14ms per frame
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Half the viewport, for example 400 by 300 with the 800 by 600 back buffer.
            // Everything in the world is drawn relative to this point.
            centerPos.X = GraphicsDevice.Viewport.Width / 2;
            centerPos.Y = GraphicsDevice.Viewport.Height / 2;

            // Character and virtual-key events feed the console text box, and the text box reports
            // keys such as Enter back through ProcessControlKeydown.
            KeyGrabber.InboundCharEvent += ProcessKeyboardRealtime;
            KeyGrabber.InboundVKEvent += ProcessKeyboardVKCodesRealtime;
            TextBox.PostKeyPressToGameEvent += ProcessControlKeydown;

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);


            // PreLoadAll has to come first: LoadAll creates objects that take their sprites from
            // ImageList and their sounds from the sound bank, and PreLoadAll is what loads both.
            PreLoadAll();
            LoadAll();

            // Random.Next excludes its upper bound, so this picks a song index from 0 to MAX_SONGS
            // - 1.
            PlaySong((Songs)random.Next(0, (int)Songs.MAX_SONGS));
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Adds the frame's game time. Once more than a second has built up, it takes one
            // second off and publishes the number of draws counted in that second; for example,
            // 1.01 s accumulated leaves 0.01 s and frameRate becomes that draw count.
            if (EnableFrameRateCounter)
            {
                elapsedTime += gameTime.ElapsedGameTime;

                if (elapsedTime > TimeSpan.FromSeconds(1))
                {
                    elapsedTime -= TimeSpan.FromSeconds(1);
                    frameRate = frameCounter;
                    frameCounter = 0;
                }
            }

            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            // Particle engines are advanced here for every drawn object before movement, so
            // emitters sit at the positions left by the previous frame's movement.
            foreach (SpriteObj theObj in DrawingList)
            {
                if (theObj.HasGuns)
                {
                    foreach (Turret Gun in theObj.Guns)
                    {
                        if (Gun.MunitionParticleEngine != null)
                        {
                            // Munition particles keep updating while the engine still generates or
                            // still has live particles, so a flame trail fades out after firing
                            // stops instead of freezing.
                            if (Gun.MunitionParticleEngine.GenerationInterval > 0
                                || Gun.MunitionParticleEngine.ParticleCount > 0)
                            {
                                Gun.MunitionParticleEngine.Update();
                            }
                        }

                        // Reload step. The timer grows by FiringRate each frame, scaled by
                        // EnemyFiringRateMultiplier for computer units. DoFire resets it to 0
                        // after a shot, and Turret decides from it when ReadyToFire is true again.
                        if (!Gun.ReadyToFire)
                        {
                            // computer controlled guns reload slower
                            if (!theObj.PlayerControlled)
                                Gun.ReadyToFireTimer += Gun.FiringRate * GameConstants.EnemyFiringRateMultiplier;
                            else
                                Gun.ReadyToFireTimer += Gun.FiringRate;
                        }
                    }
                }

                // Smoke only updates while it is generating; UpdateSmoking, called from DoDamage,
                // is what raises GenerationInterval above zero.
                if (theObj.SmokeParticleEngine != null && theObj.SmokeParticleEngine.GenerationInterval > 0)
                {
                    theObj.SmokeParticleEngine.EmitterCenterLocation.X = theObj.CenterPosition.X;
                    theObj.SmokeParticleEngine.EmitterCenterLocation.Y = theObj.CenterPosition.Y;
                    theObj.SmokeParticleEngine.Update();
                }

                // Dust follows the same rule as munition particles: it keeps updating until the
                // last particle is gone, even after UpdateDust sets the interval to zero.
                if (theObj.DustParticleEngine != null)
                {
                    if (theObj.DustParticleEngine.GenerationInterval > 0
                        || theObj.DustParticleEngine.ParticleCount > 0)
                    {
                        theObj.DustParticleEngine.EmitterCenterLocation.X = theObj.CenterPosition.X;
                        theObj.DustParticleEngine.EmitterCenterLocation.Y = theObj.CenterPosition.Y;
                        theObj.DustParticleEngine.Update();
                    }
                }
            }

            // Incoming messages are handled before input and movement, so remote key and state
            // changes apply in this same frame.
            if (tcpConnection != null)
                tcpConnection.ProcessMessages();
            // The timed send runs here, on the game thread. The flag is cleared first, so a tick
            // that arrives during the send schedules the next one.
            if (m_bTimedUpdateDue)
            {
                m_bTimedUpdateDue = false;
                OnTimedUpdateEvent(this, null);
            }
            // Order matters. UpdateInput sets the command states that UpdateBasedOnCommandState
            // turns into velocity, UpdateMovement then moves by that velocity, and UpdateAI steers
            // and fires computer units. Munitions, including shots fired this frame, move
            // afterwards, and their kills reach DestroyedList before UpdateDestroyed ages it.
            UpdateInput();
            UpdateBasedOnCommandState();
            UpdateMovement();
            UpdateAI();
            UpdateExplosions();
            UpdateMunitions();
            UpdateDestroyed();
            UpdateSounds();

            base.Update(gameTime);
        }

        /// <summary>
        /// Ages each destroyed object by one per Update call and drops it once the count reaches
        /// 15000, about 210 seconds at the 14 ms step. Until then, SendUpdates keeps sending
        /// DESTROY_OBJ for it. The loop runs from the end so that removing an entry does not skip
        /// the next one.
        /// </summary>
        protected void UpdateDestroyed()
        {
            for (int i = DestroyedList.Count; i > 0; i--)
            {
                SpriteObj theObj = DestroyedList[i - 1];
                theObj.DestroyedTime += 1;
                if (theObj.DestroyedTime >= 15000)
                {
                    DestroyedList.Remove(theObj);
                }
            }
        }

        /// <summary>
        /// Tiles the BACKGROUND_3 frame across the screen so that it scrolls with the view. The
        /// grid starts one tile above and to the left of the screen and runs one tile past the
        /// right and bottom edges; every tile is shifted back by the viewing position reduced to
        /// less than one tile.
        /// </summary>
        protected void DrawTerrain()
        {
            Vector2 TilePos = Vector2.Zero;
            Sprite Terrain = GetSprite(Images.BACKGROUND_3);
            int nTileWidth = Terrain.GetFrameWidth(0);
            int nTileHeight = Terrain.GetFrameHeight(0);

            // start one tile up and left of the screen
            TilePos.X -= nTileWidth;
            TilePos.Y -= nTileHeight;

            int nOffsetX = (int)thisPlayer.ViewingX;
            int nOffsetY = (int)thisPlayer.ViewingY;

            // Reduces the offset to its remainder within a tile. For a 500-wide tile and ViewingX
            // 1234, 1234 / 500 * 500 = 1000, leaving 234, so tiles draw at -734, -234, 266 and so
            // on. Integer division keeps the sign, so ViewingX -1234 leaves -234.
            if (Math.Abs(nOffsetX) > nTileWidth)
                nOffsetX -= nOffsetX / nTileWidth * nTileWidth;
            if (Math.Abs(nOffsetY) > nTileHeight)
                nOffsetY -= nOffsetY / nTileHeight * nTileHeight;

            // The loop bounds go one tile beyond the back buffer, so a shifted grid still covers
            // the right and bottom edges. With offset 234, the last column starts at 1000 - 234 =
            // 766 and reaches 1266.
            while (TilePos.Y < graphics.PreferredBackBufferHeight + nTileHeight)
            {
                while (TilePos.X < graphics.PreferredBackBufferWidth + nTileWidth)
                {
                    Vector2 DrawPos = TilePos;
                    DrawPos.X -= nOffsetX;
                    DrawPos.Y -= nOffsetY;

                    // Tiles that lie wholly off screen are skipped rather than drawn.
                    if (GameUtils.IsVisibleOnScreen(DrawPos, nTileWidth, nTileHeight, graphics))
                    {
                        spriteBatch.Draw(Terrain.SpriteTexture, DrawPos, Terrain.GetFrameDims(0), drawColor);
                    }

                    TilePos.X += nTileWidth;
                }

                // Rewinds to the first column, one tile left of the screen, for the next row.
                TilePos.X = nTileWidth * -1;
                TilePos.Y += nTileHeight;
            }
        }

        /// <summary>
        /// Shows the death text whenever the local player has no selected unit. The text starts 140
        /// px left of and 20 px above the centre of the 800 by 600 buffer, at (260, 280).
        /// </summary>
        protected void DrawPlayerDeath()
        {
            if (thisPlayer.Selected == null)
            {
                string strDeath = "YOU DIED";
                int x = graphics.PreferredBackBufferWidth / 2 - 140;
                int y = graphics.PreferredBackBufferHeight / 2 - 20;
                spriteBatch.DrawString(spriteFont2, strDeath, new Vector2(x, y), Color.DarkRed);
            }
        }

        protected void DrawExtras()
        {
            int x = 82;
            int y = 22;
            int nLineHeight = 20;

            if (EnableFrameRateCounter)
            {
                frameCounter++;
                string fps = string.Format("fps: {0}", frameRate);
                spriteBatch.DrawString(spriteFont1, fps, new Vector2(x, y), Color.White);
                y += nLineHeight;
            }

            Color textColor = Color.Azure;

            foreach (string strDebug in strDebugStrings)
            {
                if (strDebug != null)
                {
                    spriteBatch.DrawString(spriteFont1, strDebug, new Vector2(x, y), textColor);
                    y += nLineHeight;
                }
            }

            x = 650;
            y = 22;

            foreach (string strInfo in strInfoStrings)
            {
                if (strInfo != null)
                {
                    spriteBatch.DrawString(spriteFont1, strInfo, new Vector2(x, y), textColor);
                    y += nLineHeight;
                }
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // A single deferred, alpha-blended batch covers the whole frame, so items appear in
            // call order: terrain, objects, explosions, munitions, death text, overlay text and
            // finally the pointer on top.
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            DrawTerrain();

            foreach (SpriteObj theObj in DrawingList)
            {
                theObj.Draw(this);
            }

            DrawExplosions();
            DrawMunitions();
            DrawPlayerDeath();
            DrawExtras();

            base.Draw(gameTime);

            // draw the mouse pointer last so it stays on top
            spriteBatch.Draw(mouseSprite, curMousePos, Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// Plays one of the songs loaded by LoadSounds at 0.75 volume; SongNum must index an entry
        /// of SongList.
        /// </summary>
        private void PlaySong(Songs SongNum)
        {
            MediaPlayer.Volume = 0.75f;   // need to use IsMuted for mute
            MediaPlayer.Play(SongList[(int)SongNum]);
        }

        /// <summary>
        /// Picks the engine loop for the unit's type, with driving_1 as the fallback, and gives the
        /// unit a fresh Sound that has no cue. PlaySound(Sound, Sounds, Vector2) fetches the cue
        /// from the sound bank the first time the unit moves.
        /// </summary>
        private void SetMovingSound(SpriteObj theObj)
        {
            theObj.MovingSoundNum = Sounds.driving_1;
            if (theObj.ObjType == ObjTypes.HoverTank)
                theObj.MovingSoundNum = Sounds.hover_2;
            else if (theObj.ObjType == ObjTypes.Jeep)
                theObj.MovingSoundNum = Sounds.driving_3;
            else
                theObj.MovingSoundNum = Sounds.driving_1;

            theObj.MovingSound = new Sound();
        }

        /// <summary>
        /// Maps a munition type to its firing sound; any type not listed uses gunfire_3.
        /// </summary>
        private Sounds GetSoundNumForMunitionType(ObjTypes MunitionObjType)
        {
            switch (MunitionObjType)
            {
                case ObjTypes.Tank_Munition_1: return Sounds.cannonfire_1;
                case ObjTypes.Gun_Munition_1: return Sounds.gunfire_3;
                case ObjTypes.Gun_Munition_2: return Sounds.gunfire_4;
                default: return Sounds.gunfire_3;
            }
        }

        /// <summary>
        /// Plays a 3d sound based on a specific given Sound object named s
        /// </summary>
        /// <param name="s"></param>
        /// <param name="SoundOriginPos"></param>
        private void PlaySound(Sound s, Vector2 SoundOriginPos)
        {
            // Converts the world origin of the sound into a position relative to the local
            // player's view, the same way objects are placed on screen, before starting it.
            s.Position = GameUtils.GetDrawPosition(SoundOriginPos.X, SoundOriginPos.Y, (int)thisPlayer.ViewingX,
               (int)thisPlayer.ViewingY, Vector2.Zero);
            s.Play();

            // Moving the sound to the end of SoundList, removing it first, keeps a sound that is
            // replayed every frame from being listed twice.
            SoundList.Remove(s);
            SoundList.Add(s);
        }

        /// <summary>
        /// Plays a 3d sound effect
        /// </summary>
        /// <param name="SoundNum"></param>
        /// <param name="SoundOriginPos"></param>
        private void PlaySound(Sounds SoundNum, Vector2 SoundOriginPos)
        {
            // The two-argument form always plays a 3D sound.
            PlaySound(SoundNum, SoundOriginPos, true);
        }

        /// <summary>
        /// Plays a sound effect
        /// </summary>
        /// <param name="SoundNum"></param>
        /// <param name="SoundOriginPos"></param>
        /// <param name="bApply3d"></param>
        private void PlaySound(Sounds SoundNum, Vector2 SoundOriginPos, bool bApply3d)
        {
            Sound s = null;
            // A 3D sound is built with the shared listener; a flat one is built without it. The
            // cue is looked up by the enum member's name, so each Sounds member must match a cue
            // name in the sound bank.
            if (bApply3d)
            {
                s = new Sound(soundBank.GetCue(SoundNum.ToString()), audioListener);
            }
            else
            {
                s = new Sound(soundBank.GetCue(SoundNum.ToString()));
            }

            PlaySound(s, SoundOriginPos);
        }

        /// <summary>
        /// Plays a 3d sound based on a derivative sound object
        /// </summary>
        /// <param name="s"></param>
        /// <param name="SoundNum"></param>
        /// <param name="SoundOriginPos"></param>
        private void PlaySound(Sound s, Sounds SoundNum, Vector2 SoundOriginPos)
        {
            // Used for looping movement sounds that are requested every frame. A Sound that
            // already has a cue is left alone, so the loop is not restarted, while one without a
            // cue gets a new cue and starts. With no Sound object at all, a one-shot 3D sound
            // plays instead.
            if (s != null)
            {
                if (s.cue == null)
                {
                    s.SetCue(soundBank.GetCue(SoundNum.ToString()));
                    PlaySound(s, SoundOriginPos);
                }
            }
            else
            {
                PlaySound(SoundNum, SoundOriginPos);
            }
        }

        /// <summary>
        /// Stops a sound if it is still playing, turns down loops
        /// </summary>
        /// <param name="s"></param>
        private void StopSound(Sound s)
        {
            // Re-lists the sound when Stop reports success, so that UpdateSounds can dispose it
            // once its cue has stopped; a null sound is ignored.
            if (s != null && s.Stop())
            {
                SoundList.Remove(s);
                SoundList.Add(s);
            }
        }

        private void UpdateSounds()
        {
            // AudioEngine.Update is the per-frame pump the XACT engine needs. It runs before the
            // list is checked for stopped cues.
            audioEngine.Update();
            
            // Walks backwards so that removals do not skip any entry. Entries without a cue are
            // only dropped; entries whose cue has stopped are disposed and then dropped.
            for (int i = SoundList.Count - 1; i >= 0; i--)
            {
                Sound s = SoundList[i];
                if(s.cue == null)
                {
                    SoundList.Remove(s);
                }
                else if (s.cue != null && s.cue.IsStopped)
                {
                    s.Dispose();
                    SoundList.Remove(s);
                }
            }
        }
        

        /// <summary>
        /// Builds the Reset, Host and Join buttons stacked down the left edge, each one
        /// reset-button frame height below the last (y = 10, 10 + h, 10 + 2h), and wires their
        /// release events. It also creates the hidden console text box 50 px above the bottom, at y
        /// 550 on the 600 px buffer.
        /// </summary>
        private void CreateControls()
        {
            Button b = new Button(this, (int)ControlIds.ButtonReset, GetSprite(Images.BUTTON_RESET));
            b.SetPosition(10, 10);
            b.Visible = true;
            ButtonList.Add(b);
            b.OnButtonLeftReleaseEvent += this.DoButtonReset;
            
            b = new Button(this, (int)ControlIds.ButtonHost, GetSprite(Images.BUTTON_HOST));
            b.SetPosition(10, 10 + GetSprite(Images.BUTTON_RESET).GetFrameHeight(0));
            b.Visible = true;
            ButtonList.Add(b);
            b.OnButtonLeftReleaseEvent += this.DoButtonHost;
            
            b = new Button(this, (int)ControlIds.ButtonJoin, GetSprite(Images.BUTTON_JOIN));
            b.SetPosition(10, 10 + (GetSprite(Images.BUTTON_RESET).GetFrameHeight(0)*2));
            b.Visible = true;
            ButtonList.Add(b);
            b.OnButtonLeftReleaseEvent += this.DoButtonJoin;

            Texture2D textbox = Content.Load<Texture2D>(@"Graphics\Interface\textbox_1");
            Texture2D cursor = Content.Load<Texture2D>(@"Graphics\Interface\text_cursor");
            CmdLine = new TextBox(this, (int)ControlIds.TextBoxCommandLine, TextBoxFont1, textbox, cursor);
            CmdLine.Position = new Vector2(5, graphics.PreferredBackBufferHeight - 50);
            CmdLine.Hide();
            CmdLine.SetTextOffset(5, 4);
        }

        private void HideButtons()
        {
            foreach (Button button in ButtonList)
                button.Visible = false;
        }

        /// <summary>
        /// Shows only the first button with the given ID.
        /// </summary>
        private void RestoreButton(ControlIds buttonId)
        {
            foreach(Button button in ButtonList)
            {
                if (button.Id == (int)buttonId)
                {
                    button.Visible = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Shows every button whose ID is in the list; other buttons keep their current visibility.
        /// </summary>
        private void RestoreButtons(ControlIds[] restoreList)
        {
            List<ControlIds> btnIds = new List<ControlIds>(restoreList);

            foreach( Button button in ButtonList)
            {
                if (btnIds.Contains((ControlIds)button.Id))
                    button.Visible = true;
            }
        }

        /// <summary>
        /// Returns the first button with the ID, or null.
        /// </summary>
        public Button GetButtonById(ControlIds buttonId)
        {
            foreach (Button button in ButtonList)
            {
                if (button.Id == (int)buttonId)
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>
        /// Every button image holds three 69 by 70 frames side by side, at x 1, 72 and 144, added
        /// as frames 0, 1 and 2.
        /// </summary>
        private void SetGenericButtonSpriteFrames(Sprite NewSprite)
        {
            int spritex;
            int spritey;
            int frameWidth;
            int frameHeight;

            spritex = 0 + 1;
            spritey = 0 + 1;
            frameWidth = 69;
            frameHeight = 70;


            NewSprite.AddFrame(spritex, spritey, frameWidth, frameHeight); // active
            NewSprite.AddFrame(72, spritey, frameWidth, frameHeight); // hover
            NewSprite.AddFrame(144, spritey, frameWidth, frameHeight);

        }

        /// <summary>
        /// Indexes ImageList by enum value. This works because LoadImages inserts each sprite at
        /// the index of its enum value, in ascending order.
        /// </summary>
        public Sprite GetSprite(Images ImageNum)
        {
            return ImageList[(int)ImageNum];
        }

        /// <summary>
        /// Loads one texture and cuts it into frames, then inserts the sprite at the index equal to
        /// its Images value. Frames are numbered in the order AddFrame is called, so adding,
        /// removing or reordering a call shifts every later frame number that other code uses.
        /// </summary>
        private void LoadOneSprite(Images ImageNum)
        {
            Sprite sprite = new Sprite();

            switch (ImageNum)
            {
                case Images.GAME_SPRITE:
                    {
                        sprite.Load(Content, @"Graphics\Game_Sprite");

                        sprite.AddFrame(0, 1, 29, 51); // Frame 0 - player base

                        // Frame 1 - hover tank base
                        sprite.AddFrame(56, 1, 12, 61);
                        sprite.AddFrame(69, 1, 12, 61);
                        sprite.AddFrame(82, 1, 12, 61);
                        sprite.AddFrame(95, 1, 12, 61);
                        sprite.AddFrame(108, 1, 12, 61);
                        sprite.AddFrame(121, 1, 12, 61);
                        sprite.AddFrame(134, 1, 12, 61);
                        sprite.AddFrame(147, 1, 12, 61);

                        // Frame 9
                        sprite.AddFrame(0, 62, 83, 76); // battletank base

                        sprite.AddFrame(84, 63, 18, 26); // bullet
                        sprite.AddFrame(103, 63, 27, 32); // missle 1
                        sprite.AddFrame(131, 63, 27, 32); // missle 2

                        sprite.AddFrame(2, 53, 5, 5); // explosion 1
                        sprite.AddFrame(8, 53, 3, 3); // explosion 2
                        sprite.AddFrame(12, 53, 4, 4); // explosion 3

                        sprite.AddFrame(84, 96, 37, 37); // FatBottom base

                        sprite.AddFrame(122, 97, 20, 41); // player filled

                        sprite.AddFrame(30, 1, 25, 59);   // hover player filled
                        sprite.AddFrame(160, 1, 25, 59);   // hover tank
                        sprite.AddFrame(186, 1, 25, 59);
                        sprite.AddFrame(212, 1, 25, 59);
                        sprite.AddFrame(238, 1, 25, 59);
                        sprite.AddFrame(264, 1, 25, 59);
                        sprite.AddFrame(290, 1, 25, 59);
                        sprite.AddFrame(316, 1, 25, 59);

                        sprite.AddFrame(143, 100, 22, 42); // tank gun small base
                        sprite.AddFrame(166, 100, 22, 42);
                        sprite.AddFrame(189, 100, 22, 42);
                        sprite.AddFrame(212, 100, 22, 42);
                        sprite.AddFrame(235, 100, 22, 42);
                        sprite.AddFrame(258, 100, 22, 42);
                        sprite.AddFrame(281, 100, 22, 42);
                        sprite.AddFrame(304, 100, 22, 42);
                        sprite.AddFrame(327, 100, 22, 42);

                        sprite.AddFrame(159, 61, 42, 38); // tank gun gigantic base
                        sprite.AddFrame(202, 61, 42, 38);
                        sprite.AddFrame(245, 61, 42, 38);
                        sprite.AddFrame(288, 61, 42, 38);
                        sprite.AddFrame(331, 61, 42, 38);

                        sprite.AddFrame(1, 140, 34, 26);
                        sprite.AddFrame(36, 140, 34, 26);
                        sprite.AddFrame(71, 140, 34, 26);
                        sprite.AddFrame(106, 140, 34, 26);

                        sprite.AddFrame(141, 143, 12, 39);
                        sprite.AddFrame(154, 143, 12, 39);
                        sprite.AddFrame(167, 143, 12, 39);
                        sprite.AddFrame(180, 143, 12, 39);
                        sprite.AddFrame(193, 143, 12, 39);

                        sprite.AddFrame(1, 167, 67, 56); // tank gun double
                        // Thirteen 13 by 56 frames in a row with one pixel between them. The
                        // increment is 14, so x runs 206, 220, 234 and so on up to 206 + 14 * 12 =
                        // 374.
                        int x = 206;
                        int y = 143;
                        int width = 13;
                        int height = 56;
                        int increment = width + 1;
                        sprite.AddFrame(x, y, width, height);
                        sprite.AddFrame(x + increment, y, width, height);
                        sprite.AddFrame(x + (increment * 2), y, width, height);
                        sprite.AddFrame(x + (increment * 3), y, width, height);
                        sprite.AddFrame(x + (increment * 4), y, width, height);
                        sprite.AddFrame(x + (increment * 5), y, width, height);
                        sprite.AddFrame(x + (increment * 6), y, width, height);
                        sprite.AddFrame(x + (increment * 7), y, width, height);
                        sprite.AddFrame(x + (increment * 8), y, width, height);
                        sprite.AddFrame(x + (increment * 9), y, width, height);
                        sprite.AddFrame(x + (increment * 10), y, width, height);
                        sprite.AddFrame(x + (increment * 11), y, width, height);
                        sprite.AddFrame(x + (increment * 12), y, width, height);

                        sprite.AddFrame(69, 183, 83, 27); // yellow hover base
                        sprite.AddFrame(69, 211, 59, 11); // yellow hover engine
                        sprite.AddFrame(129, 211, 22, 22); // yellow hover wheel

                        sprite.AddFrame(1, 225, 37, 52); // jeep base
                        sprite.AddFrame(39, 225, 37, 52); // jeep fill

                        sprite.AddFrame(77, 225, 14, 28); // rocket 1

                        sprite.AddFrame(92, 234, 68, 68); // Viper base
                        sprite.AddFrame(153, 200, 18, 18); // viper cockpit glass

                        // Turrets
                        sprite.AddFrame(172, 200, 18, 18);
                        sprite.AddFrame(191, 200, 18, 18);
                        sprite.AddFrame(210, 200, 18, 18);
                        sprite.AddFrame(229, 200, 18, 18);
                        sprite.AddFrame(248, 200, 18, 18);

                        sprite.AddFrame(1, 278, 76, 100);

                        // Cannon Blast, long black
                        x = 1;
                        y = 379;
                        width = 21;
                        height = 110;
                        increment = width + 1;
                        // Ten 21 by 110 frames with an increment of 22: x = 1, 23, 45 and so on up
                        // to 1 + 22 * 9 = 199.
                        sprite.AddFrame(x, y, width, height);
                        sprite.AddFrame(x + (increment), y, width, height);
                        sprite.AddFrame(x + (increment * 2), y, width, height);
                        sprite.AddFrame(x + (increment * 3), y, width, height);
                        sprite.AddFrame(x + (increment * 4), y, width, height);
                        sprite.AddFrame(x + (increment * 5), y, width, height);
                        sprite.AddFrame(x + (increment * 6), y, width, height);
                        sprite.AddFrame(x + (increment * 7), y, width, height);
                        sprite.AddFrame(x + (increment * 8), y, width, height);
                        sprite.AddFrame(x + (increment * 9), y, width, height);


                        sprite.AddFrame(161, 219, 8, 18); // gun blast
                        sprite.AddFrame(170, 219, 7, 26); // gun tracer

                        // Turret objects 
                        x = 178;
                        y = 219;
                        width = 59;
                        height = 41;
                        increment = width + 1;
                        // Five 59 by 41 frames 60 px apart, from x = 178 to 178 + 60 * 4 = 418.
                        sprite.AddFrame(x, y, width, height);
                        sprite.AddFrame(x + (increment), y, width, height);
                        sprite.AddFrame(x + (increment * 2), y, width, height);
                        sprite.AddFrame(x + (increment * 3), y, width, height);
                        sprite.AddFrame(x + (increment * 4), y, width, height);

                        sprite.AddFrame(78, 303, 45, 49);
                        sprite.AddFrame(124, 303, 45, 49);

                        sprite.AddFrame(224, 261, 53, 198); // Big Boy Base (vertical)
                        sprite.AddFrame(170, 261, 53, 99); // Big Boy base (Horizontal)

                        // Nine 53 by 99 frames 54 px apart, starting at x 278, with the last at
                        // 278 + 54 * 8 = 710.
                        x = 278;
                        y = 261;
                        width = 53;
                        height = 99;
                        increment = width + 1;
                        sprite.AddFrame(x, y, width, height);
                        sprite.AddFrame(x + (increment), y, width, height);
                        sprite.AddFrame(x + (increment * 2), y, width, height);
                        sprite.AddFrame(x + (increment * 3), y, width, height);
                        sprite.AddFrame(x + (increment * 4), y, width, height);
                        sprite.AddFrame(x + (increment * 5), y, width, height);
                        sprite.AddFrame(x + (increment * 6), y, width, height);
                        sprite.AddFrame(x + (increment * 7), y, width, height);
                        sprite.AddFrame(x + (increment * 8), y, width, height);
                    }
                    break;

                case Images.BUTTON_RESET:
                    sprite.Load(Content, @"Graphics\Interface\button_Reset");
                    SetGenericButtonSpriteFrames(sprite);
                    break;
                case Images.BUTTON_HOST:
                    sprite.Load(Content, @"Graphics\Interface\button_Host");
                    SetGenericButtonSpriteFrames(sprite);
                    break;
                case Images.BUTTON_JOIN:
                    sprite.Load(Content, @"Graphics\Interface\button_Join");
                    SetGenericButtonSpriteFrames(sprite);
                    break;
                // The eleven explosion images are set up by Explosion itself. CreateExplosion
                // picks among them by offset from EXPLOSION0, so they must stay consecutive in the
                // enum.
                case Images.EXPLOSION0:
                case Images.EXPLOSION1:
                case Images.EXPLOSION2:
                case Images.EXPLOSION3:
                case Images.EXPLOSION4:
                case Images.EXPLOSION5:
                case Images.EXPLOSION6:
                case Images.EXPLOSION7:
                case Images.EXPLOSION8:
                case Images.EXPLOSION9:
                case Images.EXPLOSION10:
                    Explosion.SetupExplosionSprite(this, ImageNum, sprite);
                    break;
                case Images.BACKGROUND_1:
                    sprite.Load(Content, @"Graphics\backgrounddetailed1");
                    sprite.AddFrame(0, 0, 500, 500); // main scene
                    break;
                case Images.BACKGROUND_2:
                    sprite.Load(Content, @"Graphics\backgrounddetailed2");
                    sprite.AddFrame(0, 0, 500, 500); // main scene
                    break;
                case Images.BACKGROUND_3:
                    sprite.Load(Content, @"Graphics\backgrounddetailed3");
                    sprite.AddFrame(0, 0, 500, 500); // main scene
                    break;

                case Images.BACKGROUND_SCIFI_1:
                    sprite.Load(Content, @"Graphics\background_scifi1");
                    sprite.AddFrame(0, 0, 600, 600); // main scene
                    break;
                case Images.BACKGROUND_SCIFI_2:
                    sprite.Load(Content, @"Graphics\background_scifi2");
                    sprite.AddFrame(0, 0, 600, 600); // main scene
                    break;
                case Images.BACKGROUND_SCIFI_3:
                    sprite.Load(Content, @"Graphics\background_scifi3");
                    sprite.AddFrame(0, 0, 600, 600); // main scene
                    break;
                case Images.BACKGROUND_TEST:
                    sprite.Load(Content, @"Graphics\plan-large");
                    sprite.AddFrame(0, 0, 1800, 1220); // main scene
                    break;

                case Images.WATER1:
                    {
                        const int nBGDim = 128;
                        sprite.Load(Content, @"Graphics\water1");
                        int X = 0;
                        int Y = 0;
                        // Both loops step by 2 from 0 to below 4, so each runs twice. That gives
                        // four 128 by 128 frames at (0,0), (128,0), (0,128) and (128,128),
                        // followed by a 600 by 600 frame as index 4.
                        for (int nRow = 0; nRow < 4; nRow += 2)
                        {
                            X = 0;
                            for (int nCol = 0; nCol < 4; nCol += 2)
                            {
                                sprite.AddFrame(X, Y, nBGDim, nBGDim);
                                X += nBGDim;
                            }
                            Y += nBGDim;
                        }

                        sprite.AddFrame(0, 0, 600, 600); // main scene
                    }
                    break;
                case Images.BOULDERS:
                    {
                        // 64 boulders, 32 x 32
                        const int nDim = 32;
                        sprite.Load(Content, @"Graphics\boulders");
                        // X goes 0, 32, and so on up to 2016, giving the 64 boulder frames in a
                        // single row.
                        for (int X = 0; X < (nDim * 64); X += nDim)
                        {
                            sprite.AddFrame(X, 0, nDim, nDim);
                        }
                    }
                    break;
                case Images.TREE3:
                    sprite.Load(Content, @"Graphics\tree3");
                    sprite.AddFrame(0, 0, 58, 58); // tree3
                    break;

                // A value without a case returns before Insert. List.Insert throws when the index
                // is past Count, so every value LoadImages visits must have a case for the later
                // inserts to land at their enum index.
                default:
                    sprite = null;
                    return;
            }

            // Inserting at the enum index is the same as appending while LoadImages visits values
            // in ascending order starting at GAME_SPRITE, which must therefore be 0.
            ImageList.Insert((int)ImageNum, sprite);
        }

        public SoundEffect GetSoundEffect(Sounds SoundNum)
        {
            return SoundEffectList[(int)SoundNum];
        }

        /// <summary>
        /// Linear search of DrawingList. Objects that are only on DestroyedList or MunitionsList
        /// are not found, and an unknown ID returns null.
        /// </summary>
        public SpriteObj GetSpriteObjByID(int nID)
        {
            foreach (SpriteObj o in DrawingList)
            {
                if (o.ID == nID)
                {
                    return o;
                }
            }
            return null;
        }

        #region mouse related

        /// <summary>
        /// Lets each button update its hover state from the current mouse position.
        /// </summary>
        public void CheckButtonsHovered()
        {
            foreach (Button b in ButtonList)
                b.CheckHovered((int)curMousePos.X, (int)curMousePos.Y);
        }

        /// <summary>
        /// Returns true as soon as a button or the console box claims the left click, so
        /// CheckMouseInput does not also treat it as a fire click. Buttons are tried before the
        /// console box.
        /// </summary>
        public bool CheckControlClicks()
        {
            foreach (Button b in ButtonList)
                if (b.CheckLeftClicked((int)curMousePos.X, (int)curMousePos.Y))
                {
                    return true;
                }

            if (CmdLine.CheckClicked((int)curMousePos.X, (int)curMousePos.Y))
                return true;

            return false;
        }

        /// <summary>
        /// Release counterpart for buttons only. A true result keeps the release from reaching the
        /// fire-release handler.
        /// </summary>
        private bool CheckControlReleases()
        {
            foreach (Button b in ButtonList)
            {
                if (b.CheckLeftReleased((int)curMousePos.X, (int)curMousePos.Y))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

    #region control handling

        /// <summary>
        /// Entry point for messages from a client on the hosting side; the delegate calls
        /// HandleClientMessage directly on the calling thread.
        /// </summary>
        public void RcvClientMessage(string message)
        {
            DoRcvClientMessageDelegate d = new DoRcvClientMessageDelegate(this.HandleClientMessage);
            d(message);
        }

        /// <summary>
        /// Entry point for messages from the server on the joining side, handled the same way
        /// through HandleServerMessage.
        /// </summary>
        public void RcvServerMessage(string message)
        {
            DoRcvServerMessageDelegate d = new DoRcvServerMessageDelegate(this.HandleServerMessage);
            d(message);
        }

        /// <summary>
        /// Entry point for connection status messages, passed on to HandleThreadMessage.
        /// </summary>
        public void RcvThreadMessage(string message)
        {
            DoThreadMessageDelegate d = new DoThreadMessageDelegate(this.HandleThreadMessage);
            d(message);
        }

        /// <summary>
        /// Takes the console text, clears and hides the box, then lowercases the text and splits it
        /// on spaces before dispatching. Commands are therefore case-insensitive, and extra spaces
        /// are ignored.
        /// </summary>
        private void DoEnterCmdLine()
        {
            string cmd = CmdLine.Text;
            CmdLine.Clear();
            CmdLine.Hide();
            

            cmd = cmd.ToLower();
            String[] parts = cmd.Split(strSpaceDelimiter, StringSplitOptions.RemoveEmptyEntries);
            HandleConsoleCommand(parts);
        }

        /// <summary>
        /// Clears the drawn objects, moving objects, explosions and munitions, rebuilds the world
        /// with LoadAll and starts a random song. The player list is kept, so LoadAll reuses the
        /// local player and, when a client is connected, gives the client a new battle tank.
        /// </summary>
        private void DoButtonReset()
        {
            DrawingList.Clear();
            MovingList.Clear();
            this.ExplosionList.Clear();
            MunitionsList.Clear();
            LoadAll();

            PlaySong((Songs)random.Next(0, (int)Songs.MAX_SONGS));
        }

        private void DoButtonHost()
        {
            Host();
        }

        private void DoButtonJoin(IPEndPoint serverEndPoint)
        {
            Join(serverEndPoint);
        }

        /// <summary>
        /// The Join button passes no endpoint, so Join uses the Connection constructor that takes
        /// none.
        /// </summary>
        private void DoButtonJoin()
        {
            DoButtonJoin(null);
        }

    #endregion control handling

    #region connections

        /// <summary>
        /// True only while a connection exists and was created as a TCP or UDP server. With no
        /// connection, both IsServer and IsClient are false; Kill and DoDamage rely on this to
        /// behave as single-player.
        /// </summary>
        public bool IsServer
        {
            get
            {
                if (tcpConnection == null) return false;
                if (tcpConnection.Purpose == Connection.Purposes.TcpServer 
                    || tcpConnection.Purpose == Connection.Purposes.UdpServer) return true;
                return false;
            }
        }

        public bool IsClient
        {
            get
            {
                if (tcpConnection == null) return false;
                if (tcpConnection.Purpose == Connection.Purposes.TcpClient 
                    || tcpConnection.Purpose == Connection.Purposes.UdpClient) return true;
                return false;
            }
        }

        /// <summary>
        /// Starts hosting unless a connection already exists; the server connection reports client
        /// messages to RcvClientMessage, and only the Reset button stays visible. Nothing more
        /// happens until a client's HELLO arrives and InterpretOneClientMessage sets the client up.
        /// </summary>
        public bool Host()
        {
            if (tcpConnection != null)
                return false;

            tcpConnection = new Connection(Connection.Purposes.TcpServer, this.RcvClientMessage, this.RcvThreadMessage);

            strDebugStrings[0] = "Hosting";

            HideButtons();
            RestoreButton(ControlIds.ButtonReset);

            return true;
        }

        public bool Join()
        {
            return Join(null);
        }

        /// <summary>
        /// Refuses when already connected. Otherwise it deletes every local object, because a
        /// client's world is rebuilt from the server's UPDATE_OBJ messages, and then connects with
        /// server messages going to RcvServerMessage. A null endpoint uses the Connection
        /// constructor that takes none.
        /// </summary>
        public bool Join(IPEndPoint serverEndPoint)
        {
            if (tcpConnection != null)
                return false;

            DeleteAllSpriteObjs();

            if (serverEndPoint == null)
            {
                tcpConnection = new Connection(Connection.Purposes.TcpClient, this.RcvServerMessage, this.RcvThreadMessage);
            }
            else
            {
                tcpConnection = new Connection(Connection.Purposes.TcpClient, this.RcvServerMessage, this.RcvThreadMessage, serverEndPoint);
            }


            strDebugStrings[0] = "Joining";

            HideButtons();

            return true;
        }

        /// <summary>
        /// Replaces any earlier timer, so repeated HELLO or WELCOME messages leave only one timer
        /// running. The 50 ms interval allows up to 20 timed sends a second.
        /// </summary>
        private void StartUpdateTimer()
        {
            if (UpdateTimer != null)
                UpdateTimer.Dispose();
            UpdateTimer = new System.Timers.Timer();
            // the timer only marks the update as due; Update runs it on the game's thread, where
            // the object lists are changed
            UpdateTimer.Elapsed += (source, e) => m_bTimedUpdateDue = true;
            UpdateTimer.Interval = 50;
            UpdateTimer.Enabled = true;
        }

        //Specify what you want to happen after the Elapsed event is raised.
        private void OnTimedUpdateEvent(object source, ElapsedEventArgs e)
        {
            // Ticks divided by 10000 gives milliseconds. Every call sends state, and a ping
            // request goes out once PingUpdateInterval has passed since the last one; with the
            // default 5000 and 50 ms ticks, that is about every hundredth call.
            m_nLastUpdateTime = DateTime.Now.Ticks / 10000;
            SendUpdates();

            if (m_nLastUpdateTime - m_nLastPingRequestTime >= PingUpdateInterval)
            {
                SendPingRequest();
                m_nLastPingRequestTime = m_nLastUpdateTime;
            }
        }

    #endregion connections

    #region Threaded Messaging

        /// <summary>
        /// Splits a buffer into single messages at the start and end markers and handles each one
        /// in order.
        /// </summary>
        private void HandleThreadMessage(string message)
        {
            string[] multipleMessages = message.Split(strMsgStartEndDelimiters, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < multipleMessages.Length; i++)
            {
                InterpretOneThreadMessage(multipleMessages[i]);
            }
        }

        private void InterpretOneThreadMessage(string message)
        {
            string[] parts = message.Split(strSpaceDelimiter, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return;
            // The first character of the first field is the message code; the cast to byte keeps
            // its low eight bits before it becomes a ThreadMsgCodes value. PING status is ignored,
            // and anything else is shown in debug slot 3.
            ThreadMsgCodes code = (ThreadMsgCodes)(byte)parts[0][0];

            switch (code)
            {
                case ThreadMsgCodes.PING:
                    break;
                default:
                    strDebugStrings[3] = message;
                    break;
            }
        }

    #endregion

    #region message handling
        
        /// <summary>
        /// Same splitting as HandleThreadMessage, for messages coming from a client.
        /// </summary>
        private void HandleClientMessage(string message)
        {
            string[] multipleMessages = message.Split(strMsgStartEndDelimiters, StringSplitOptions.RemoveEmptyEntries);
            for(int i = 0; i < multipleMessages.Length; i++)
            {
                InterpretOneClientMessage(multipleMessages[i]);
            }
        }

        private void InterpretOneClientMessage(string message)
        {
            string[] parts = message.Split(strSpaceDelimiter, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return;
            // Same code extraction: the low byte of the first character becomes the MsgCodes
            // value, and the remaining fields are space-separated arguments.
            MsgCodes code = (MsgCodes)(byte)parts[0][0];

            // A new client has connected. The server replies WELCOME, moves its own unit back to
            // the origin, creates a battle tank for the client at (200, 0) and a Player for it at
            // PlayerList index 1, and gives the tank a faction unique to its ID.
            if (code == MsgCodes.HELLO)
            {
                strDebugStrings[0] = "Client Joined";
                tcpConnection.SendData(MsgCodes.WELCOME);
                if (thisPlayer.Selected != null)
                {
                    thisPlayer.Selected.X = 0;
                    thisPlayer.Selected.Y = 0;
                }

                // Create second mostly 
                Vehicle clientObj = new Vehicle(ObjTypes.BattleTank, GetSprite(Images.GAME_SPRITE), NextID);
                NextID++;
                clientObj.X = 200;
                clientObj.Y = 0;
                this.DrawingList.Add(clientObj);
                this.MovingList.Add(clientObj);

                // Create client player
                Player clientPlayer = new Player();
                clientPlayer.ID = 1;
                PlayerList.Add(clientPlayer);
                clientPlayer.Selected = clientObj;
                clientObj.SelectedBy = clientPlayer;
                clientObj.Faction = clientObj.ID + GameConstants.PlayerFactionStart;

                
                // Order matters on the client. The full state and an UPDATE_OBJ for the new tank
                // go out, in order, before YOUR_UNIT_ID, so the tank already exists there when the
                // client looks it up by ID. SERVER_UNIT_ID then tells the client which unit the
                // host drives.
                SendUpdates();
                SendUpdateObj(clientObj);
                SendYourUnitIDAndFaction(clientObj);
                if (thisPlayer.Selected != null)
                    SendServerUnitIDAndFaction(thisPlayer.Selected);
                // Periodic state sending starts only once a client has joined.
                StartUpdateTimer();
                
                return;
            }
            
            // Every other message needs the client player at index 1; without it, the message is
            // reported and dropped.
            if(PlayerList.Count <= 1)
            {
                strDebugStrings[3] = "Received client msg with no client player!";
                return;
            }

            // Key press and release codes go to the client's unit first. Only codes that
            // ProcessKeyCmd does not handle reach the switch below.
            if (ProcessKeyCmd(code, parts)) return;

            Player clientPlayer2 = PlayerList[1] as Player;

            switch (code)
            {
                // A ping request is answered with a PING whose argument is always 0; the requester
                // measures the round trip from its own request time.
                case MsgCodes.PING_REQUEST:
                    SendPing(0);
                    break;
                case MsgCodes.PING:
                    {
                        // Round trip in milliseconds. A reply arriving at 12,345,678 ms for a
                        // request sent at 12,345,600 ms shows Ping: 78.
                        long nPingTime = DateTime.Now.Ticks / 10000 - m_nLastPingRequestTime;
                        strInfoStrings[0] = "Ping: " + nPingTime.ToString();
                    }
                    break;
                // The client has left. Its unit is removed from every list and its player dropped,
                // while this side's connection object stays in place.
                case MsgCodes.DISCONNECT:
                    if (clientPlayer2.Selected != null)
                    {
                        DeleteSpriteObj(clientPlayer2.Selected); 
                    }
                    PlayerList.Remove(clientPlayer2);
                    break;
                case MsgCodes.UPDATE_OBJ:
                    ProcessUpdateObj(parts);
                    break;
                case MsgCodes.UPDATE_OBJ2:
                    ProcessUpdateObj2(parts);
                    break;
                case MsgCodes.CMD_STATE:
                    ProcessUpdateCmdState(parts);
                    break;
                default:
                    strDebugStrings[2] = message;
                    break;
            }
        }

        private void HandleServerMessage(string message)
        {
            string[] multipleMessages = message.Split(strMsgStartEndDelimiters, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < multipleMessages.Length; i++)
            {
                InterpretOneServerMessage(multipleMessages[i]);
            }
        }

        /// <summary>
        /// Reads the field at index as an int. A missing field or unparsable text gives false with
        /// a value of 0, so callers can chain these calls and drop a short or malformed message.
        /// </summary>
        private static bool TryGetInt(string[] parts, int index, out int value)
        {
            value = 0;
            return index < parts.Length && int.TryParse(parts[index], out value);
        }

        /// <summary>
        /// Parses as double and narrows to float. The current culture applies here, as it does to
        /// the string.Format calls that build these fields.
        /// </summary>
        private static bool TryGetFloat(string[] parts, int index, out float value)
        {
            value = 0;
            double d;
            if (index >= parts.Length || !double.TryParse(parts[index], out d))
                return false;
            value = (float)d;
            return true;
        }

        /// <summary>
        /// Accepts True or False in any letter case, which matches how string.Format writes the
        /// bools in SendUpdateCmdState.
        /// </summary>
        private static bool TryGetBool(string[] parts, int index, out bool value)
        {
            value = false;
            return index < parts.Length && bool.TryParse(parts[index], out value);
        }

        /// <summary>
        /// Applies an UPDATE_OBJ message with the fields code, ID, type, X, Y and health. An
        /// unknown ID with a defined ObjTypes value creates a Vehicle under that ID on the drawn
        /// and moving lists, which is how a joining client builds its world. A missing or
        /// unparsable field drops the whole message.
        /// </summary>
        private void ProcessUpdateObj(string[] parts)
        {
            int objID, nType, nHealth;
            float fX, fY;
            if (!TryGetInt(parts, 1, out objID) || !TryGetInt(parts, 2, out nType)
                || !TryGetFloat(parts, 3, out fX) || !TryGetFloat(parts, 4, out fY)
                || !TryGetInt(parts, 5, out nHealth))
                return;

            SpriteObj theObj = GetSpriteObjByID(objID);
            if (theObj == null)
            {
                ObjTypes type = (ObjTypes)nType;
                // An undefined type number is ignored, so no object of an unknown type is created.
                if (!Enum.IsDefined(typeof(ObjTypes), type))
                    return;
                Vehicle theVehicle = new Vehicle(type, GetSprite(Images.GAME_SPRITE), objID);
                DrawingList.Add(theVehicle);
                this.MovingList.Add(theVehicle);

                theObj = theVehicle;
            }
            theObj.X = fX;
            theObj.Y = fY;
            theObj.Health = nHealth;
        }

        /// <summary>
        /// Applies rotation and speed to an existing object, plus the main gun angle when a fifth
        /// field is present and the object has a main gun; unknown IDs are ignored.
        /// </summary>
        private void ProcessUpdateObj2(string[] parts)
        {
            int objID;
            float fRotation, fSpeed;
            if (!TryGetInt(parts, 1, out objID) || !TryGetFloat(parts, 2, out fRotation)
                || !TryGetFloat(parts, 3, out fSpeed))
                return;

            SpriteObj theObj = GetSpriteObjByID(objID);
            if (theObj == null)
                return;

            theObj.RotationAngle = fRotation;
            theObj.VelocitySpeed = fSpeed;
            float fGunAngle;
            if(theObj.MainGun != null && TryGetFloat(parts, 4, out fGunAngle))
                theObj.MainGun.Angle = fGunAngle;
        }

        /// <summary>
        /// Copies the five movement and fire flags onto an existing object's command state, reading
        /// them in the field order that SendUpdateCmdState writes.
        /// </summary>
        private void ProcessUpdateCmdState(string[] parts)
        {
            int objID;
            bool bIncrease, bDecrease, bLeft, bRight, bFire;
            if (!TryGetInt(parts, 1, out objID)
                || !TryGetBool(parts, 2, out bIncrease) || !TryGetBool(parts, 3, out bDecrease)
                || !TryGetBool(parts, 4, out bLeft) || !TryGetBool(parts, 5, out bRight)
                || !TryGetBool(parts, 6, out bFire))
                return;

            SpriteObj theObj = GetSpriteObjByID(objID);
            if (theObj == null)
                return;

            theObj.CmdState.IncreaseSpeed = bIncrease;
            theObj.CmdState.DecreaseSpeed = bDecrease;
            theObj.CmdState.RotateLeft = bLeft;
            theObj.CmdState.RotateRight = bRight;
            theObj.CmdState.FireGun = bFire;
        }

        private void InterpretOneServerMessage(string message)
        {
            string[] parts = message.Split(strSpaceDelimiter, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return;
            MsgCodes code = (MsgCodes)(byte)parts[0][0];

            // The server has accepted the join. A Player for the host is added at index 1 with no
            // unit yet, and SERVER_UNIT_ID later fills in its Selected. Periodic sending starts
            // here on the client side.
            if (code == MsgCodes.WELCOME)
            {
                // Create a player.
                Player clientPlayer = new Player();
                clientPlayer.ID = 1;
                PlayerList.Add(clientPlayer);

                strDebugStrings[0] = "Joined";

                StartUpdateTimer();

                return;
            }

            // On the client, index 1 is the host's player, so key codes sent by the host drive the
            // host's unit as seen here.
            if (ProcessKeyCmd(code, parts)) return;


            switch (code)
            {
                case MsgCodes.PING_REQUEST:
                    SendPing(0);
                    break;
                case MsgCodes.PING:
                    long nPingTime = DateTime.Now.Ticks / 10000 - m_nLastPingRequestTime;
                    strInfoStrings[0] = "Ping: " + nPingTime.ToString();
                    break;
                case MsgCodes.UPDATE_OBJ:
                    ProcessUpdateObj(parts);
                    break;
                case MsgCodes.UPDATE_OBJ2:
                    ProcessUpdateObj2(parts);
                    break;
                // The server repeats DESTROY_OBJ while the object sits on its destroyed list.
                // After the first one, the lookup returns null and Kill returns early, so the
                // repeats do nothing.
                case MsgCodes.DESTROY_OBJ:
                    {
                        int objectId;
                        if (!TryGetInt(parts, 1, out objectId))
                            break;
                        SpriteObj theObj = GetSpriteObjByID(objectId);
                        Kill(theObj, null);
                    }
                    break;
                case MsgCodes.CMD_STATE:
                    ProcessUpdateCmdState(parts);
                    break;
                // Sets the faction of an existing object; unknown IDs or bad fields are ignored.
                case MsgCodes.UNIT_FACTION:
                    int clientObjID;
                    int newClientFaction;
                    if (!TryGetInt(parts, 1, out clientObjID) || !TryGetInt(parts, 2, out newClientFaction))
                        break;
                    SpriteObj clientObj = GetSpriteObjByID(clientObjID);
                    if (clientObj == null)
                        break;
                    clientObj.Faction = newClientFaction;
                    break;
                // Makes the named object the local player's unit, applies its faction, attaches
                // the engine sound and centres the camera on it. The object must already exist
                // from an earlier UPDATE_OBJ.
                case MsgCodes.YOUR_UNIT_ID:
                    int youObjID;
                    int newYourFaction;
                    if (!TryGetInt(parts, 1, out youObjID) || !TryGetInt(parts, 2, out newYourFaction))
                        break;
                    SpriteObj youObj = GetSpriteObjByID(youObjID);
                    if (youObj == null)
                        break;
                    thisPlayer.Selected = youObj;
                    youObj.Faction = newYourFaction;
                    SetMovingSound(youObj);
                    SetViewingPosition(thisPlayer);
                    break;
                // Links the host's unit to the host's player at index 1; ProcessKeyCmd then drives
                // that unit from the host's key messages.
                case MsgCodes.SERVER_UNIT_ID:
                    int clientObjID2;
                    int newClientFaction2;
                    if (!TryGetInt(parts, 1, out clientObjID2) || !TryGetInt(parts, 2, out newClientFaction2))
                        break;
                    if (PlayerList.Count <= 1)
                        break;
                    SpriteObj clientObj2 = GetSpriteObjByID(clientObjID2);
                    if (clientObj2 == null)
                        break;
                    Player theClient = PlayerList[1] as Player;
                    theClient.Selected = clientObj2;
                    clientObj2.Faction = newClientFaction2;
                    break;
                // The server has closed the session. The host's unit and player are removed, the
                // Reset, Join and Host buttons come back, and the connection is stopped and
                // cleared so that Host or Join can run again.
                case MsgCodes.DISCONNECT:
                    {
                        if (PlayerList.Count > 1)
                        {
                            Player theClient2 = PlayerList[1] as Player;
                            if (theClient2.Selected != null)
                            {
                                DeleteSpriteObj(theClient2.Selected);
                            }
                            PlayerList.Remove(theClient2);
                        }
                        ControlIds[] idlist = { ControlIds.ButtonReset, ControlIds.ButtonJoin, ControlIds.ButtonHost };
                        RestoreButtons(idlist);
                        tcpConnection.Stop();
                        tcpConnection = null;
                        strDebugStrings[0] = "Disconnected";
                        break;
                    }
                default:
                    strDebugStrings[2] = message;
                    break;
            }
        }

        /// <summary>
        /// Interpret Key Command messages from only the client
        /// </summary>
        /// <param name="code"></param>
        /// <param name="parts"></param>
        /// <returns></returns>
        private bool ProcessKeyCmd(MsgCodes code, string[] parts)
        {
            // Applies a remote key code to the unit of the player at index 1 and returns true when
            // the code was one of these. It returns false when there is no remote player or unit,
            // so the caller can treat the code as some other message.
            if (PlayerList.Count <= 1)
                return false;
            Player player = PlayerList[1] as Player;
            if (player == null || player.Selected == null)
                return false;

            switch (code)
            {
                case MsgCodes.LEFT_PRESSED:
                    player.Selected.CmdState.RotateLeft = true;
                    break;
                case MsgCodes.LEFT_RELEASED:
                    player.Selected.CmdState.RotateLeft = false;
                    break;
                case MsgCodes.RIGHT_PRESSED:
                    player.Selected.CmdState.RotateRight = true;
                    break;
                case MsgCodes.RIGHT_RELEASED:
                    player.Selected.CmdState.RotateRight = false;
                    break;
                case MsgCodes.UP_PRESSED:
                    player.Selected.CmdState.IncreaseSpeed = true;
                    break;
                case MsgCodes.UP_RELEASED:
                    player.Selected.CmdState.IncreaseSpeed = false;
                    break;
                case MsgCodes.DOWN_PRESSED:
                    player.Selected.CmdState.DecreaseSpeed = true;
                    break;
                case MsgCodes.DOWN_RELEASED:
                    player.Selected.CmdState.DecreaseSpeed = false;
                    break;
                case MsgCodes.FIRE_PRESSED:
                    player.Selected.CmdState.FireGun = true;
                    break;
                case MsgCodes.FIRE_RELEASED:
                    player.Selected.CmdState.FireGun = false;
                    break;
                case MsgCodes.SPACE_PRESSED:
                    player.Selected.CmdState.Brake = true;
                    break;
                case MsgCodes.SPACE_RELEASED:
                    player.Selected.CmdState.Brake = false;
                    break;
                // The turret angle arrives as a whole number from SendTurretAngle and is stored on
                // the main gun only.
                case MsgCodes.TURRET_ANGLE:
                    {
                        float val;
                        if (TryGetFloat(parts, 1, out val) && player.Selected.MainGun != null)
                            player.Selected.MainGun.Angle = val;
                    }
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Pass Key commands being pressed or released to the client
        /// </summary>
        /// <param name="key"></param>
        /// <param name="Pressed"></param>
        private void SendKeyCmd(Keys key, bool Pressed)
        {
            // Only W, A, S and D are forwarded, as UP, LEFT, DOWN and RIGHT press or release
            // codes; Space and any other key return without sending.
            if (tcpConnection != null)
            {
                MsgCodes c = MsgCodes.NONE;

                switch (key)
                {
                    case Keys.W:
                        if (Pressed)
                            c = MsgCodes.UP_PRESSED;
                        else
                            c = MsgCodes.UP_RELEASED;
                        break;
                    case Keys.A:
                        if (Pressed)
                            c = MsgCodes.LEFT_PRESSED;
                        else
                            c = MsgCodes.LEFT_RELEASED;
                        break;
                    case Keys.S:
                        if (Pressed)
                            c = MsgCodes.DOWN_PRESSED;
                        else
                            c = MsgCodes.DOWN_RELEASED;
                        break;
                    case Keys.D:
                        if (Pressed)
                            c = MsgCodes.RIGHT_PRESSED;
                        else
                            c = MsgCodes.RIGHT_RELEASED;
                        break;
                    default:
                        return;
                }

                if (tcpConnection != null)
                {
                    tcpConnection.SendData(c);
                }
            }
        }

        /// <summary>
        /// Left mouse release and press are forwarded as the bare codes FIRE_RELEASED and
        /// FIRE_PRESSED; without a connection, nothing is sent.
        /// </summary>
        private void SendMouseUp()
        {
            if (tcpConnection != null)
            {
                tcpConnection.SendData(MsgCodes.FIRE_RELEASED);
            }
        }

        private void SendMouseDown()
        {
            if (tcpConnection != null)
            {
                tcpConnection.SendData(MsgCodes.FIRE_PRESSED);
            }
        }

        /// <summary>
        /// Builds "&lt;code&gt; &lt;angle&gt;", for example "&lt;code&gt; 135", where the angle is
        /// the integer part of the gun angle.
        /// </summary>
        private void SendTurretAngle(int nNewAngle)
        {
            if (tcpConnection == null) return;

            string s = "";

            // add code
            s += (char)MsgCodes.TURRET_ANGLE;
            s += ' ';
            s += nNewAngle.ToString();

            tcpConnection.SendData(s);
        }

        /// <summary>
        /// Builds "&lt;code&gt; &lt;id&gt; &lt;faction&gt;"; the receiver's UNIT_FACTION case reads
        /// the two numbers.
        /// </summary>
        private void SendUnitFaction(SpriteObj theObj)
        {
            if (tcpConnection == null) return;

            string str = "";

            // add code
            str += (char)MsgCodes.UNIT_FACTION;
            str += ' ';
            str += theObj.ID.ToString();
            str += ' ';
            str += theObj.Faction.ToString();

            tcpConnection.SendData(str);
        }

        /// <summary>
        /// Same layout as SendUnitFaction with the YOUR_UNIT_ID code; the receiver takes the object
        /// as its own unit.
        /// </summary>
        private void SendYourUnitIDAndFaction(SpriteObj theObj)
        {
            if (tcpConnection == null) return;

            string str = "";

            // add code
            str += (char)MsgCodes.YOUR_UNIT_ID;
            str += ' ';
            str += theObj.ID.ToString();
            str += ' ';
            str += theObj.Faction.ToString();

            tcpConnection.SendData(str);
        }

        /// <summary>
        /// Same layout with SERVER_UNIT_ID; the receiver assigns the object to its player at index
        /// 1.
        /// </summary>
        private void SendServerUnitIDAndFaction(SpriteObj theObj)
        {
            if (tcpConnection == null) return;

            string str = "";

            // add code
            str += (char)MsgCodes.SERVER_UNIT_ID;
            str += ' ';
            str += theObj.ID.ToString();
            str += ' ';
            str += theObj.Faction.ToString();

            tcpConnection.SendData(str);
        }

        /// <summary>
        /// Builds "&lt;code&gt; &lt;time&gt;"; receivers act on the code alone.
        /// </summary>
        private void SendPing(int nPingTime)
        {
            if (tcpConnection == null) return;

            string str = "";

            // add code
            str += (char)MsgCodes.PING;
            str += ' ';
            str += nPingTime.ToString();

            tcpConnection.SendData(str);
        }

        /// <summary>
        /// A request is the code alone, and the other side answers it with SendPing.
        /// </summary>
        private void SendPingRequest()
        {
            if (tcpConnection == null) return;

            string str = "";

            // add code
            str += (char)MsgCodes.PING_REQUEST;

            tcpConnection.SendData(str);
        }

        private void SendDestroyObj(SpriteObj o)
        {
            string str = "";

            // add code
            str += (char)MsgCodes.DESTROY_OBJ;
            str += ' ';
            str += o.ID.ToString();

            tcpConnection.SendData(str);
        }

        /// <summary>
        /// Writes "&lt;code&gt; &lt;id&gt; &lt;type&gt; &lt;x&gt; &lt;y&gt; &lt;health&gt;". {0:0}
        /// rounds the coordinates to whole numbers, so an object with ID 5, type 3, X 120.4, Y
        /// -39.6 and health 100 sends "&lt;code&gt; 5 3 120 -40 100". ProcessUpdateObj reads these
        /// fields by position.
        /// </summary>
        private void SendUpdateObj(SpriteObj o)
        {
            string str = "";

            // add code
            str += (char)MsgCodes.UPDATE_OBJ;
            str += ' ';
            str += o.ID.ToString();
            str += ' ';
            str += string.Format("{0}", (int)o.ObjType);
            str += ' ';
            str += string.Format("{0:0}", o.X);
            str += ' ';
            str += string.Format("{0:0}", o.Y);
            str += ' ';
            str += string.Format("{0}", o.Health);
        

            tcpConnection.SendData(str);
        }

        /// <summary>
        /// Writes "&lt;code&gt; &lt;id&gt; &lt;rotation&gt; &lt;speed&gt;" with two decimals, plus
        /// the main gun angle when there is a main gun; a rotation of 45.678 is sent as 45.68.
        /// </summary>
        private void SendUpdateObj2(SpriteObj o)
        {
            
            string str = "";
            
            // add code
            str += (char)MsgCodes.UPDATE_OBJ2;
            str += ' ';
            str += o.ID.ToString();
            str += ' ';
            str += string.Format("{0:0.00}", o.RotationAngle);
            str += ' ';
            str += string.Format("{0:0.00}", o.VelocitySpeed);
            if (o.MainGun != null)
            {
                str += ' ';
                str += string.Format("{0:0.00}", o.MainGun.Angle);
            }
            tcpConnection.SendData(str);
        }

        private void SendDestroyed(SpriteObj o)
        {
            string str = "";

            // add code
            str += (char)MsgCodes.DESTROY_OBJ;
            str += ' ';
            str += o.ID.ToString();

            tcpConnection.SendData(str);
        }

        /// <summary>
        /// Writes the five flags as True or False in the order increase, decrease, left, right,
        /// fire, for example "&lt;code&gt; 7 True False False True False".
        /// </summary>
        private void SendUpdateCmdState(SpriteObj o)
        {
            string str = "";
            
            // add code
            str += (char)MsgCodes.CMD_STATE;
            str += ' ';
            str += o.ID.ToString();
            str += ' ';
            str += string.Format("{0}", o.CmdState.IncreaseSpeed);
            str += ' ';
            str += string.Format("{0}", o.CmdState.DecreaseSpeed);
            str += ' ';
            str += string.Format("{0}", o.CmdState.RotateLeft);
            str += ' ';
            str += string.Format("{0}", o.CmdState.RotateRight);
            str += ' ';
            str += string.Format("{0}", o.CmdState.FireGun);

            tcpConnection.SendData(str);
        }
        /// <summary>
        /// Called from the timed path and whenever units change hands. The server sends position,
        /// motion and command state for every moving object whose SelectedBy is null, and repeats
        /// DESTROY_OBJ for each object on its destroyed list. Both sides then send their own unit's
        /// state, which the other side applies by ID.
        /// </summary>
        private void SendUpdates()
        {
            if (tcpConnection == null) return;

            if (IsServer)
            {
                foreach (SpriteObj o in this.MovingList)
                {
                    if (o.SelectedBy == null)
                    {
                        SendUpdateObj(o);
                        SendUpdateObj2(o);
                        SendUpdateCmdState(o);
                    }
                }

                foreach (SpriteObj o in this.DestroyedList)
                {
                    SendDestroyed(o);
                }
            }

            // applies for both clients and server 
            if (thisPlayer.Selected != null)
            {
                SendUpdateObj(thisPlayer.Selected);
                SendUpdateObj2(thisPlayer.Selected);
                SendUpdateCmdState(thisPlayer.Selected);
            }
        }
    #endregion message handling

    #region Explosions
    
        /// <summary>
        /// Passes zeros, which leave the explosion's own default scale and speed untouched.
        /// </summary>
        private void CreateExplosion(Vector2 ExPosition)
        {
            CreateExplosion(ExPosition, 0, 0);
        }

        /// <summary>
        /// Picks one of the eleven explosion images at random and applies any non-zero scale and
        /// speed. It then shifts the position back by half the scaled size so the explosion is
        /// centred on ExPosition; for a 40 by 40 image at scale 1.5, the top-left corner moves 30
        /// px left and up.
        /// </summary>
        private void CreateExplosion(Vector2 ExPosition, float fScaleFactor, float fExplosionSpeed)
        {
            int nExp = random.Next(0, 11); // IMAGE_EXPLOSION0 (4) .. IMAGE_EXPLOSION10 (14)
            Images img = (Images)(nExp + (int)Images.EXPLOSION0);
            Explosion Exp = new Explosion(img, GetSprite(img));
            if(fScaleFactor != 0)
                Exp.ScaleFactor = fScaleFactor;
            if (fExplosionSpeed != 0)
                Exp.ExplosionSpeed = fExplosionSpeed;
            
            Exp.Position = ExPosition;
            Exp.Position.X -= (Exp.SizeX / 2) * Exp.ScaleFactor;
            Exp.Position.Y -= (Exp.SizeY / 2) * Exp.ScaleFactor;
            this.ExplosionList.Add(Exp);
        }

        /// <summary>
        /// Converts world to screen coordinates by adding the screen centre and subtracting the
        /// viewing position. An explosion at (500, 200), seen from (450, 250) with centre (400,
        /// 300), draws at (450, 250).
        /// </summary>
        private void DrawExplosions()
        {
            Vector2 ObjPos;
            
            foreach (Explosion Exp in ExplosionList)
            {
                ObjPos = Exp.Position;

                ObjPos.X += centerPos.X;
                ObjPos.Y += centerPos.Y;

                ObjPos.X -= (int)thisPlayer.ViewingX;
                ObjPos.Y -= (int)thisPlayer.ViewingY;

                // draw picture - only if at least partially within main game screen
                if (GameUtils.IsVisibleOnScreen(ObjPos, Exp.SizeX, Exp.SizeY, graphics))
                {
                    spriteBatch.Draw(Exp.thisSprite.SpriteTexture,
                        ObjPos, Exp.thisSprite.GetFrameDims((int)Exp.Frame), drawColor, 0, Vector2.Zero,
                        Exp.ScaleFactor, SpriteEffects.None, 0f);
                }
            }
        }

        /// <summary>
        /// Advances every explosion by one step and drops those that mark themselves finished,
        /// walking backwards so removals skip nothing.
        /// </summary>
        private void UpdateExplosions()
        {
            Explosion Exp;
            for (int i = ExplosionList.Count - 1; i >= 0; i--)
            {
                Exp = ExplosionList[i];
                Exp.Explode();
                if (Exp.MarkForRemoval)
                {
                    ExplosionList.Remove(Exp);
                    Exp = null;
                }
            }
        }

    #endregion Explosions

    #region sprites

        /// <summary>
        /// Visits every Images value in ascending order; LoadOneSprite's insert-by-index relies on
        /// that order.
        /// </summary>
        private void LoadImages()
        {
            for (Images sprNum = Images.GAME_SPRITE; sprNum < Images.MAX_IMAGES; sprNum++)
            {
                LoadOneSprite(sprNum);
            }
        }

        /// <summary>
        /// Each particle system gets a texture list holding one texture, and SetupParticleSystem
        /// hands these lists to the engines.
        /// </summary>
        private void LoadParticles()
        {
            SmokeTextures.Add(this.Content.Load<Texture2D>(@"Graphics\Particles\smoke01"));

            DustTextures.Add(this.Content.Load<Texture2D>(@"Graphics\Particles\dust01"));

            FlamethrowerTextures.Add(this.Content.Load<Texture2D>(@"Graphics\Particles\ember01"));
        }

    #endregion sprites

    #region loading

        /// <summary>
        /// Sets up the XACT engine with its wave and sound banks, from which PlaySound fetches cues
        /// by name. It also loads the five songs in the order PlaySong indexes them, so
        /// Songs.MAX_SONGS must not exceed five.
        /// </summary>
        private void LoadSounds()
        {
            audioEngine = new AudioEngine(@"Content\Audio\ScrapforceAudio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");

            // load songs
            Song s = Content.Load<Song>(@"Audio\Mp3s\destination");
            SongList.Add(s);
            s = Content.Load<Song>(@"Audio\Mp3s\iron-man");
            SongList.Add(s);
            s = Content.Load<Song>(@"Audio\Mp3s\techno-dog");
            SongList.Add(s);
            s = Content.Load<Song>(@"Audio\Mp3s\fast-track");
            SongList.Add(s);
            s = Content.Load<Song>(@"Audio\Mp3s\power-juice");
            SongList.Add(s);

            // listener plane
            audioListener.Position = Vector3.Zero;
        }


        /// <summary>
        /// Loads particle textures, audio, the pointer, fonts and images before CreateControls
        /// runs, because the buttons take their images and the console its font from what was just
        /// loaded. The sprite batch is also registered as a game service.
        /// </summary>
        private void PreLoadAll()
        {
            LoadParticles();
            LoadSounds();
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Services.AddService(typeof(SpriteBatch), spriteBatch);

            // load the mouse sprite
            mouseSprite = Content.Load<Texture2D>(@"Graphics\Interface\pointer");

            // Load the sprite font
            spriteFont1 = Content.Load<SpriteFont>(@"Font\SpriteFont1");
            spriteFont2 = Content.Load<SpriteFont>(@"Font\SpriteFont2");
            TextBoxFont1 = Content.Load<SpriteFont>(@"Font\TextBoxFont1");

            LoadImages();
            CreateControls();
        }

        private void PlaceObj(SpriteObj theObj)
        {
            random.Next(1, 360);
        }

        /// <summary>
        /// Sets the position and then runs the one-argument PlaceObj.
        /// </summary>
        private void PlaceObj(SpriteObj theObj, int X, int Y)
        {
            theObj.SetPosition(X, Y);
            PlaceObj(theObj);
        }

        /// <summary>
        /// Registers a new object for drawing and movement and prepares it: particle engines, a
        /// smoke emitter sized to the object, a flame engine for each flamethrower, and then either
        /// player control or AI, each with a faction.
        /// </summary>
        private void SetupNewObj(Player p, SpriteObj NewObj)
        {
            DrawingList.Add(NewObj);
            MovingList.Add(NewObj);

            // Boulders return here, so they get no particle engines, faction, PlayerControlled
            // setting or AI.
            if (NewObj.ObjType == ObjTypes.Boulder) return;

            SetupParticleSystem(ref NewObj.SmokeParticleEngine, ParticleSystems.Smoke);
            SetupParticleSystem(ref NewObj.DustParticleEngine, ParticleSystems.Dust);

            // The smoke emitter radius is half the smaller side, so an 83 by 76 object gets 38.
            int nRadius = NewObj.SizeX / 2;
            if (NewObj.SizeY < NewObj.SizeX)
                nRadius = NewObj.SizeY / 2;
            NewObj.SmokeParticleEngine.MakeEmitterCircle(nRadius);

            foreach (Turret Gun in NewObj.Guns)
            {
                switch (Gun.GunType)
                {
                    case GunTypes.Flamethrower:
                        {
                            SetupParticleSystem(ref Gun.MunitionParticleEngine, ParticleSystems.Flamethrower);
                        }
                        break;
                }
            }

            // A player's unit gets a faction equal to its ID plus PlayerFactionStart, so each
            // player unit has its own faction. Fences and cross beams get faction 0 and every
            // other computer object faction 1, so computer units share a faction and DoDamage
            // applies the friendly multiplier between them.
            if (p != null)
            {
                NewObj.Faction = NewObj.ID + GameConstants.PlayerFactionStart;
                p.Selected = NewObj;
                NewObj.PlayerControlled = true;
            }
            else
            {
                if (NewObj.ObjType == ObjTypes.Fence || NewObj.ObjType == ObjTypes.XBeam)
                {
                    NewObj.Faction = 0;
                }
                else
                {
                    NewObj.Faction = 1;
                }
                NewObj.PlayerControlled = false;
                NewObj.AI = new AI_Info();
            }
        }

        private SpriteObj CreateSpriteObj(ObjTypes type)
        {
            return CreateSpriteObj(null, type);
        }

        /// <summary>
        /// Vehicle types become Vehicle objects on the game sprite, boulders use the boulder sheet,
        /// and everything else is a plain SpriteObj on the game sprite. The object takes the
        /// current NextID, which is then advanced, before SetupNewObj registers it.
        /// </summary>
        private SpriteObj CreateSpriteObj(Player p, ObjTypes type)
        {
            SpriteObj NewObj = null;

            switch (type)
            {
                case ObjTypes.BattleTank:
                case ObjTypes.FatBottom:
                case ObjTypes.BabyCrawler:
                case ObjTypes.ArmorPup:
                case ObjTypes.Jeep:
                case ObjTypes.BigBoy:
                case ObjTypes.Viper:
                case ObjTypes.CommRover:
                    NewObj = new Vehicle(type, GetSprite(Images.GAME_SPRITE), NextID);
                    break;
                case ObjTypes.Boulder:
                    NewObj = new SpriteObj(type, GetSprite(Images.BOULDERS), NextID);
                    break;
                default:
                    NewObj = new SpriteObj(type, GetSprite(Images.GAME_SPRITE), NextID);
                    break;
            }


            NextID++;
            SetupNewObj(p, NewObj);
            return NewObj;
        }

        /// <summary>
        /// Builds the world. It places the local player's hover tank at the origin with its engine
        /// sound and the camera on it, a battle tank at (200, 0) for a connected client, fifteen
        /// assorted computer units, three fences and two columns of cross beams. Only the first
        /// call creates the local player.
        /// </summary>
        private void LoadAll()
        {
            if (thisPlayer == null)
            {
                thisPlayer = new Player();
                PlayerList.Add(thisPlayer);
            }

            SpriteObj NewObj = null;

            // Create the player
            NewObj = CreateSpriteObj(thisPlayer, ObjTypes.HoverTank);
            SetMovingSound(NewObj);

            PlaceObj(NewObj, 0, 0);
            SetViewingPosition(thisPlayer);


            // Create a second battle tank for the client
            if(PlayerList.Count > 1)
            {
                // After a reset with a client connected, the client gets a new tank, and the same
                // message sequence as in the HELLO handler tells the client about the tank, its
                // own unit and the host's unit.
                NewObj = CreateSpriteObj(PlayerList[1] as Player, ObjTypes.BattleTank);
                PlaceObj(NewObj, 200, 0);
                SendUpdates();
                SendUpdateObj(NewObj);
                SendYourUnitIDAndFaction(NewObj);
                SendServerUnitIDAndFaction(thisPlayer.Selected);
            }

            // Create a lot of other stuff
            int x = -100;
            // Layout trace. nGen 0 to 2 put FatBottoms at x -100, 0 and 100; 3 and 4 put
            // TurretPlatforms at 200 and 300; then come a BabyCrawler at 400, an ArmorPup at 500,
            // Artillery at 600 and a Barrier at 700, all at y -100. Next are a BigBoy at (800,
            // -300), a Viper at (-200, -100) that leaves x unchanged, a CommRover at 1000, a
            // BabyCrawler at 1100, and BigBoys at (1200, -300) and (1400, -500).
            int y = -100;
            for (int nGen = 0; nGen < 15; nGen++)
            {
                if (nGen == 14)
                {
                    NewObj = CreateSpriteObj(ObjTypes.BigBoy);
                    NewObj.DeleteAllTurrets();
                    NewObj.AddTurret(GameSpriteFrames.EVIL_TURRET_DOUBLE_CANNON);
                    PlaceObj(NewObj, x, y - 400);
                    x += 200;
                }
                else if (nGen == 13)
                {
                    NewObj = CreateSpriteObj(ObjTypes.BigBoy);
                    NewObj.DeleteAllTurrets();
                    NewObj.AddTurret(GameSpriteFrames.EVIL_TURRET_THE_BUTCHER);
                    PlaceObj(NewObj, x, y - 200);
                    x += 200;
                }
                else if (nGen == 12)
                {
                    NewObj = CreateSpriteObj(ObjTypes.BabyCrawler);
                    NewObj.ChangeTurret(NewObj.MainGun, GameSpriteFrames.EVIL_TURRET_BLADE_1);
                    PlaceObj(NewObj, x, y);
                    x += 100;
                }
                else if (nGen == 11)
                {
                    NewObj = CreateSpriteObj(ObjTypes.CommRover);
                    PlaceObj(NewObj, x, y);
                    x += 100;
                }
                else if (nGen == 10)
                {
                    NewObj = CreateSpriteObj(ObjTypes.Viper);
                    PlaceObj(NewObj, -200, y);
                }
                else if (nGen == 9)
                {
                    NewObj = CreateSpriteObj(ObjTypes.BigBoy);
                    PlaceObj(NewObj, x, y - 200);
                    x += 200;
                }
                else if (nGen == 8)
                {
                    NewObj = CreateSpriteObj(ObjTypes.Barrier);
                    // Barriers, artillery and turret platforms get a random rotation of 1 to 359
                    // degrees, since Random.Next excludes 360.
                    NewObj.RotationAngle = random.Next(1, 360);
                    PlaceObj(NewObj, x, y);
                    x += 100;
                }
                else if (nGen == 7)
                {
                    NewObj = CreateSpriteObj(ObjTypes.Artillery);
                    NewObj.RotationAngle = random.Next(1, 360);
                    PlaceObj(NewObj, x, y);
                    x += 100;
                }
                else if (nGen == 6)
                {
                    NewObj = CreateSpriteObj(ObjTypes.ArmorPup);
                    PlaceObj(NewObj, x, y);
                    x += 100;
                }
                else if (nGen == 5)
                {
                    NewObj = CreateSpriteObj(ObjTypes.BabyCrawler);
                    PlaceObj(NewObj, x, y);
                    x += 100;
                }
                else if (nGen == 3 || nGen == 4)
                {
                    NewObj = CreateSpriteObj(ObjTypes.TurretPlatform);
                    NewObj.ChangeTurret(NewObj.MainGun, GameSpriteFrames.EVIL_TURRET_BLADE_1);
                    NewObj.RotationAngle = random.Next(1, 360);
                    PlaceObj(NewObj, x, y);
                    x += 100;

                    if (nGen == 4)
                        NewObj.ChangeTurret(NewObj.MainGun, GameSpriteFrames.EVIL_TURRET_BLADE_1);
                }
                else
                {
                    NewObj = CreateSpriteObj(ObjTypes.FatBottom);
                    if (nGen == 1)
                        NewObj.ChangeTurret(NewObj.MainGun, GameSpriteFrames.EVIL_TURRET_GUN_2);
                    if (nGen == 2)
                        NewObj.ChangeTurret(NewObj.MainGun, GameSpriteFrames.EVIL_TURRET_BLADE_1);

                    PlaceObj(NewObj, x, y);
                    x += 100;
                }
            }

            // Three fences run diagonally from (100, -200), each one fence width plus 15 px to the
            // right of and 15 px higher than the last.
            x = 100;
            y = -200;
            for (int nGen2 = 0; nGen2 < 3; nGen2++)
            {
                NewObj = CreateSpriteObj(ObjTypes.Fence);
                PlaceObj(NewObj, x, y);
                x += NewObj.SizeX + 15;
                y -= 15;
            }

            // Ten cross beams stacked downward from (100, 200) with a one-pixel gap between them;
            // the next loop builds a second column at x 200.
            x = 100;
            y = 200;
            for (int nGen3 = 0; nGen3 < 10; nGen3++)
            {
                NewObj = CreateSpriteObj(ObjTypes.XBeam);
                PlaceObj(NewObj, x, y);
                y += NewObj.SizeY + 1;
            }

            x = 200;
            y = 200;
            for (int nGen4 = 0; nGen4 < 10; nGen4++)
            {
                NewObj = CreateSpriteObj(ObjTypes.XBeam);
                PlaceObj(NewObj, x, y);
                y += NewObj.SizeY + 1;
            }
        }

        /// <summary>
        /// Clears the selection of any player whose unit this is, but only when the object records
        /// a selecting player.
        /// </summary>
        public void DeSelectSpriteObj(SpriteObj theObj)
        {
            if (theObj.SelectedBy != null)
            {
                foreach(Player p in PlayerList)
                {
                    if (theObj == p.Selected)
                    {
                        p.Selected = null;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the object from the drawn, moving and destroyed lists and from any player
        /// selection; munitions and explosions are not touched.
        /// </summary>
        public void DeleteSpriteObj(SpriteObj theObj)
        {
            DrawingList.Remove(theObj);
            MovingList.Remove(theObj);
            DestroyedList.Remove(theObj);

            DeSelectSpriteObj(theObj);
        }

        /// <summary>
        /// Breaks every link between players and units, on both sides, and empties the object
        /// lists. Join calls it so the client starts from the server's objects alone.
        /// </summary>
        public void DeleteAllSpriteObjs()
        {
            foreach (Player p in PlayerList)
            {
                if(p.Selected != null)
                {
                    p.Selected.SelectedBy = null;
                    p.Selected = null;
                }
            }
            DrawingList.Clear();
            MovingList.Clear();
            DestroyedList.Clear();
        }

    #endregion loading

    #region input

        /// <summary>
        /// Scroll wheel total at the last whole notch; CheckMouseScroll measures the change against
        /// it.
        /// </summary>
        int LastScrollWheelValue { get; set; }

        /// <summary>
        /// Receives characters from KeyGrabber as they are typed. Tab toggles the console, and
        /// every other character is passed to the text box.
        /// </summary>
        private void ProcessKeyboardRealtime(char inboundCharacter)
        {
            //**************************************************
            // Instant character processing
            //**************************************************
            if (inboundCharacter == '\t')
            {
                // toggle visibility on tab key
                if (CmdLine.Visible)
                    CmdLine.Hide();
                else
                    CmdLine.Show();
                return;
            }

            CmdLine.ProcessCharacterInput(inboundCharacter);
        }

        private void ProcessKeyboardVKCodesRealtime(int VK_Code)
        {
            CmdLine.ProcessVKInput(VK_Code);
        }

        /// <summary>
        /// The console reports each key it handles; Enter arrives as a carriage return and submits
        /// the command.
        /// </summary>
        public void ProcessControlKeydown(TextBox Control, char key)
        {
            if (Control.Id == (int)ControlIds.TextBoxCommandLine)
            {
                if (key == '\r')
                {
                    DoEnterCmdLine();
                }
            }
        }

        /// <summary>
        /// Edge test that is true only on the first frame a key is down after being up. For it to
        /// fire once per press, OldKeyboardState must be saved after each frame's checks.
        /// </summary>
        private bool KeyPressed(KeyboardState CurrentState, KeyboardState OldState, Keys key)
        {
            if (CurrentState.IsKeyDown(key) && OldState.IsKeyUp(key)) // key is currently being pressed, and was not last time we checked
            {
                return true;
            }
            return false;
        }

        private bool KeyPressed(Keys key)
        {
            return KeyPressed(thisPlayer.CurrentKeyboardState, thisPlayer.OldKeyboardState, key);
        }

        /// <summary>
        /// Edge test for the frame in which a held key comes up.
        /// </summary>
        private bool KeyReleased(KeyboardState CurrentState, KeyboardState OldState, Keys key)
        {
            if (CurrentState.IsKeyUp(key) && OldState.IsKeyDown(key)) // key is currently released, and was pressed last time we checked
            {
                return true;
            }
            return false;
        }

        private bool KeyReleased(Keys key)
        {
            return KeyReleased(thisPlayer.CurrentKeyboardState, thisPlayer.OldKeyboardState, key);
        }

        /// <summary>
        /// Decides whether the engine sound should play. A jeep counts only forward or reverse,
        /// while other units also count turning.
        /// </summary>
        private bool MoveCommanded(SpriteObj theObj)
        {
            if (theObj.ObjType == ObjTypes.Jeep)
            {
                if (theObj.CmdState.DecreaseSpeed || theObj.CmdState.IncreaseSpeed)
                    return true;
            }
            else
            {
                if (theObj.CmdState.RotateRight || theObj.CmdState.RotateLeft || theObj.CmdState.DecreaseSpeed || theObj.CmdState.IncreaseSpeed)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Hover tanks move along screen axes instead of turning. D and A push velocity right and
        /// left, S pushes it down and W up, each capped at MaxSpeed. Braking replaces all four and
        /// slows velocity toward zero by BrakeRate.
        /// </summary>
        private void UpdateHoverTankBaseOnCommandState(SpriteObj theObj)
        {
            if (theObj.CmdState.Brake)
            {
                theObj.TendVelocityToZero(theObj.BrakeRate);
            }
            else
            {
                if (theObj.CmdState.RotateRight == true)
                {
                    theObj.BoundedAddVelocityX(theObj.AccelerationRate, theObj.MaxSpeed);
                }
                if (theObj.CmdState.RotateLeft == true)
                {
                    theObj.BoundedAddVelocityX(theObj.AccelerationRate * -1, theObj.MaxSpeed);
                }
                if (theObj.CmdState.DecreaseSpeed == true)
                {
                    theObj.BoundedAddVelocityY(theObj.AccelerationRate, theObj.MaxSpeed);
                }
                if (theObj.CmdState.IncreaseSpeed == true)
                {
                    theObj.BoundedAddVelocityY(theObj.AccelerationRate * -1, theObj.MaxSpeed);
                }
            }
        }

        /// <summary>
        /// Turns each moving object's command flags into motion once per frame: rotation, track
        /// animation, braking or acceleration, the engine sound and firing. The flags come from
        /// local keys, remote key messages and CMD_STATE messages.
        /// </summary>
        private void UpdateBasedOnCommandState()
        {
            foreach (SpriteObj theObj in MovingList)
            {
                if (theObj.ObjType == ObjTypes.HoverTank)
                {
                    UpdateHoverTankBaseOnCommandState(theObj);
                }
                else
                {
                    // wheeled vehicles cannot turn while standing still
                    bool bSkipRotation = false;
                    // A wheeled vehicle standing still cannot turn. The flag set here also blocks
                    // the left turn below, so holding both keys at a standstill does neither.
                    if (theObj.CmdState.RotateRight == true)
                    {
                        if (theObj.GetType() == typeof(Vehicle))
                        {
                            Vehicle theVehicle = (Vehicle)theObj;
                            if (theVehicle.VehicleType == VehicleTypes.Wheeled
                                && theVehicle.VelocitySpeed == 0)
                            {
                                bSkipRotation = true;
                            }
                            else
                            {
                                // Turning right animates the left track forward, and turning left
                                // animates the right track.
                                theVehicle.IncreaseLTrackState();
                            }
                        }
                        if (!bSkipRotation)
                            DoRotateRight(theObj);
                    }
                    if (!bSkipRotation && theObj.CmdState.RotateLeft == true)
                    {
                        if (theObj.GetType() == typeof(Vehicle))
                        {
                            Vehicle theVehicle = (Vehicle)theObj;
                            if (theVehicle.VehicleType == VehicleTypes.Wheeled
                                && theVehicle.VelocitySpeed == 0)
                            {
                                bSkipRotation = true;
                            }
                            else
                            {
                                theVehicle.IncreaseRTrackState();
                            }
                        }
                        if (!bSkipRotation)
                            DoRotateLeft(theObj);
                    }

                    // Braking overrides both speed keys.
                    if (theObj.CmdState.Brake == true)
                    {
                        theObj.TendVelocityToZero(theObj.BrakeRate);
                    }
                    else
                    {
                        if (theObj.CmdState.DecreaseSpeed == true)
                        {
                            if (theObj.GetType() == typeof(Vehicle))
                            {
                                Vehicle theVehicle = (Vehicle)theObj;
                                theVehicle.DecreaseLTrackState();
                                theVehicle.DecreaseRTrackState();
                            }
                            theObj.BoundedDecreaseVelocity();
                        }
                        if (theObj.CmdState.IncreaseSpeed == true)
                        {
                            // A player unit's engine sound is started here as well as by the
                            // MoveCommanded check below; PlaySound leaves a loop that is already
                            // playing alone.
                            if (theObj.PlayerControlled)
                                PlaySound(theObj.MovingSound, theObj.MovingSoundNum, theObj.CenterPosition);
                            if (theObj.GetType() == typeof(Vehicle))
                            {
                                Vehicle theVehicle = (Vehicle)theObj;
                                theVehicle.IncreaseLTrackState();
                                theVehicle.IncreaseRTrackState();
                            }
                            theObj.BoundedIncreaseVelocity();
                        }
                    }
                }


                // This check runs for every object, so a unit whose movement keys are all up has
                // its engine loop stopped.
                if (MoveCommanded(theObj))
                {
                    PlaySound(theObj.MovingSound, theObj.MovingSoundNum, theObj.CenterPosition);
                }
                else
                {
                    StopSound(theObj.MovingSound);
                }

                // The fire flag is set by the mouse, by FIRE_PRESSED or by CMD_STATE; DoFire only
                // shoots guns that have reloaded.
                if (theObj.CmdState.FireGun == true)
                {
                    DoFire(theObj);
                }
            }
        }

        private void HandleKeyIsDown(Keys key, Player thePlayer)
        {

        }
        private void HandleKeyIsUp(Keys key, Player thePlayer)
        {

        }

        /// <summary>
        /// Sets the matching command flag on the player's unit when a key goes down, and
        /// HandleKeyReleased clears it. A player without a unit changes nothing.
        /// </summary>
        private void HandleKeyPressed(Keys key, Player thePlayer)
        {
            switch (key)
            {
                case Keys.D:
                    if (thePlayer.Selected == null)
                        return;
                    thePlayer.Selected.CmdState.RotateRight = true;
                    break;
                case Keys.A:
                    if (thisPlayer.Selected == null)
                        return;
                    thePlayer.Selected.CmdState.RotateLeft = true;
                    break;
                case Keys.S:
                    if (thePlayer.Selected == null)
                        return;
                    thePlayer.Selected.CmdState.DecreaseSpeed = true;
                    break;
                case Keys.W:
                    if (thePlayer.Selected == null)
                        return;
                    thePlayer.Selected.CmdState.IncreaseSpeed = true;
                    break;
                case Keys.Space:
                    if (thePlayer.Selected != null)
                    {
                        thePlayer.Selected.CmdState.Brake = true;
                    }
                    break;
            }
        }

        private void HandleKeyReleased(Keys key, Player thePlayer)
        {
            switch (key)
            {
                case Keys.D:
                    if (thePlayer.Selected == null)
                        return;
                    thePlayer.Selected.CmdState.RotateRight = false;
                    break;
                case Keys.A:
                    if (thisPlayer.Selected == null)
                        return;
                    thePlayer.Selected.CmdState.RotateLeft = false;
                    break;
                case Keys.S:
                    if (thePlayer.Selected == null)
                        return;
                    thePlayer.Selected.CmdState.DecreaseSpeed = false;
                    break;
                case Keys.W:
                    if (thePlayer.Selected == null)
                        return;
                    thePlayer.Selected.CmdState.IncreaseSpeed = false;
                    break;
                case Keys.Space:
                    if (thePlayer.Selected != null)
                    {
                        thePlayer.Selected.CmdState.Brake = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// A key that went down this frame cannot also have come up, so the release test runs only
        /// when no press was found.
        /// </summary>
        private void CheckKeyPressedOrReleased(Keys key, Player thePlayer)
        {
            if (!CheckKeyPressed(key, thePlayer))
                CheckKeyReleased(key, thePlayer);
        }

        /// <summary>
        /// On a fresh press, the key is first forwarded to the other side and then applied locally.
        /// </summary>
        private bool CheckKeyPressed(Keys key, Player thePlayer)
        {
            if (KeyPressed(thePlayer.CurrentKeyboardState, thePlayer.OldKeyboardState, key))
            {
                SendKeyCmd(key, true);
                HandleKeyPressed(key, thePlayer);
                return true;
            }
            return false;
        }
        private bool CheckKeyReleased(Keys key, Player thePlayer)
        {
            if (KeyReleased(thePlayer.CurrentKeyboardState, thePlayer.OldKeyboardState, key))
            {
                SendKeyCmd(key, false);
                HandleKeyReleased(key, thePlayer);
                return true;
            }
            return false;
        }

        private void CheckKeyIsDownOrUp(Keys key, Player thePlayer)
        {
            if (thePlayer.CurrentKeyboardState.IsKeyDown(key))
            {
                HandleKeyIsDown(key, thePlayer);
            }
            else
            {
                HandleKeyIsUp(key, thePlayer);
            }
        }

        /// <summary>
        /// Returns true when the console claims the keyboard, either because Tab toggled it this
        /// frame or because it has focus, so the movement keys are ignored.
        /// </summary>
        private bool CheckInterfaceKeys()
        {
            if (KeyPressed(Keys.Tab))
            {
                if (!CmdLine.Visible)
                {
                    CmdLine.Show();
                    CmdLine.HasFocus = true;
                }
                else
                    CmdLine.Hide();

                return true;

            }
            else if (CmdLine.HasFocus)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the interface keys for the local player only, then the held-key and edge checks for
        /// Space, W, A, S and D, and finally saves the keyboard state. The save must come last so
        /// that KeyPressed and KeyReleased compare against the previous frame.
        /// </summary>
        private void CheckActionKeys(Player thePlayer)
        {
            bool bInputHandled = false;

            if (thePlayer == thisPlayer)
            {
                bInputHandled = CheckInterfaceKeys();
            }

            if (!bInputHandled)
            {

                // real time key event handling
                CheckKeyIsDownOrUp(Keys.Space, thePlayer);
                CheckKeyIsDownOrUp(Keys.W, thePlayer);
                CheckKeyIsDownOrUp(Keys.A, thePlayer);
                CheckKeyIsDownOrUp(Keys.S, thePlayer);
                CheckKeyIsDownOrUp(Keys.D, thePlayer);


                // single event handling - when key is first pressed
                CheckKeyPressedOrReleased(Keys.Space, thePlayer);
                CheckKeyPressedOrReleased(Keys.W, thePlayer);
                CheckKeyPressedOrReleased(Keys.A, thePlayer);
                CheckKeyPressedOrReleased(Keys.S, thePlayer);
                CheckKeyPressedOrReleased(Keys.D, thePlayer);
            }

            thePlayer.OldKeyboardState = thePlayer.CurrentKeyboardState;
        }

        /// <summary>
        /// The bounds include the right and bottom edges, so x 800 or y 600 still counts as inside.
        /// </summary>
        private bool IsMouseInsideGame(MouseState ms)
        {
            if (ms.X < 0 || ms.X > graphics.PreferredBackBufferWidth || ms.Y < 0 || ms.Y > graphics.PreferredBackBufferHeight)
            {
                return false;
            }
            return true;
        }

        private void HandleMouseWheel(int nNotches)
        {

        }

        /// <summary>
        /// Converts the wheel change into whole notches by integer division, negative when
        /// scrolling the other way. LastScrollWheelValue moves only when at least one notch is
        /// found, so smaller changes add up across frames until they make a notch.
        /// </summary>
        private void CheckMouseScroll(MouseState ms)
        {
            int nNotches = 0;
            if (ms.ScrollWheelValue > LastScrollWheelValue)
            {
                int nDiff = ms.ScrollWheelValue - LastScrollWheelValue;
                nNotches = nDiff / GameConstants.MouseWheelNotchValue;
            }
            else
            {
                int nDiff = LastScrollWheelValue - ms.ScrollWheelValue;
                nNotches = nDiff / GameConstants.MouseWheelNotchValue;
                nNotches *= -1;
            }

            if (nNotches != 0)
            {
                HandleMouseWheel(nNotches);
                LastScrollWheelValue = ms.ScrollWheelValue;
            }
        }

        /// <summary>
        /// For a held left button, a control click is tried first for the local player; otherwise a
        /// press that started this frame begins firing, and the held handler runs. A released
        /// button mirrors this with releases. The mouse state is saved at the end so the next frame
        /// can tell new presses.
        /// </summary>
        private void CheckMouseInput(Player thePlayer)
        {
            MouseState currentMouseState = thePlayer.CurrentMouseState;
            MouseState oldMouseState = thePlayer.OldMouseState;

            if (currentMouseState.LeftButton == ButtonState.Pressed)
            {
                bool bInputHandled = false;
                
                if (thePlayer == thisPlayer)
                {
                    bInputHandled = CheckControlClicks();
                }
                
                if (!bInputHandled)
                {
                    if (oldMouseState.LeftButton == ButtonState.Released)
                        OnLeftMouseSingleClick(thePlayer);

                    OnLeftMouseIsDown(thePlayer);
                }          
            }
            else if (currentMouseState.LeftButton == ButtonState.Released)
            {
                bool bInputHandled = false;
                
                if (thePlayer == thisPlayer)
                {
                    bInputHandled = CheckControlReleases();
                }

                if (!bInputHandled)
                {
                    if (oldMouseState.LeftButton == ButtonState.Pressed)
                        OnLeftMouseSingleRelease(thePlayer);

                    OnLeftMouseIsUp(thePlayer);
                }
            }

            thePlayer.OldMouseState = thePlayer.CurrentMouseState;
        }

        /// <summary>
        /// Starts firing on the player's unit and tells the other side; nothing happens without a
        /// unit.
        /// </summary>
        private void OnLeftMouseSingleClick(Player p)
        {
            if (p.Selected != null)
            {
                SendMouseDown();
                p.Selected.CmdState.FireGun = true;
            }
        }

        private void OnLeftMouseSingleRelease(Player p)
        {
            if (p.Selected != null)
            {
                SendMouseUp();
                p.Selected.CmdState.FireGun = false;
            }
        }
        private void OnLeftMouseIsDown(Player p)
        {

        }

        private void OnLeftMouseIsUp(Player p)
        {

        }

        /// <summary>
        /// Reads the mouse and keyboard for the local player and routes them to console toggling
        /// and submission, driving keys, scrolling, button hover, turret aiming and mouse buttons.
        /// While the window is inactive or the pointer is outside the 800 by 600 area, only the
        /// pointer position is updated.
        /// </summary>
        private void UpdateInput()
        {
            thisPlayer.CurrentMouseState = Mouse.GetState();
            thisPlayer.CurrentKeyboardState = Keyboard.GetState();

            curMousePos.X = thisPlayer.CurrentMouseState.X;
            curMousePos.Y = thisPlayer.CurrentMouseState.Y;

            // process input only if game is active and the mouse is inside the game area
            if (!IsActive || !IsMouseInsideGame(thisPlayer.CurrentMouseState))
                return;

            // Tab toggles the console, and focus is given only when showing it.
            if (KeyPressed(Keys.Tab))
            {
                if (!CmdLine.Visible)
                {
                    CmdLine.Show();
                    CmdLine.HasFocus = true;
                }
                else
                    CmdLine.Hide();
            }

            // While the console has focus, Enter submits the command and the driving keys are not
            // read.
            if (!CmdLine.HasFocus)
                CheckActionKeys(thisPlayer);
            else
            {
                // player cannot move around here
                if (KeyPressed(Keys.Enter))
                {
                    DoEnterCmdLine();
                }
            }

            CheckMouseScroll(thisPlayer.CurrentMouseState);
            CheckButtonsHovered();


            if (thisPlayer.Selected != null && IsActive)
            {
                // Every gun points from the screen centre, where the view's centre lands, toward
                // the pointer. A new angle is sent only when its whole-degree value changes, which
                // limits TURRET_ANGLE traffic.
                for (int i = 0; i < thisPlayer.Selected.Guns.Count; i++)
                {
                    Turret gun = thisPlayer.Selected.Guns[i];
                    int oldAngle = (int)gun.Angle;
                    gun.Angle = GameUtils.CalculateAngle(centerPos, curMousePos); // angle
                    if (oldAngle != (int)gun.Angle)
                    {
                        SendTurretAngle((int)gun.Angle);
                    }
                }
            }
           
          

            // process mouse action if game is active
            if (IsActive)
                CheckMouseInput(thisPlayer);
        }

    #endregion input

    #region moving & updating
        /// <summary>
        /// Process objects that are moving
        /// MovingList is a list of the objects in DrawingList that are actually moving
        /// </summary>
        protected void UpdateMovement()
        {
            // Moves every object on MovingList by its velocity, then adjusts sliding, friction, AI
            // collision avoidance and the camera.
            foreach (SpriteObj theObj in MovingList)
            {
                // Objects with a constant motion cycle advance it every frame, whether or not they
                // are moving.
                if (theObj.MaxConstantMotionState > 0)
                    theObj.IncreaseConstantMotionState();

                // update dust
                UpdateDust(theObj);

                // A stopped object is no longer sliding; only moving objects reach the collision
                // handling below.
                if (theObj.VelocitySpeed == 0)
                {
                    theObj.Sliding = false;
                }
                else
                {
                    CollisionTypes nCollisionDetected = DoMove(theObj, theObj.VelocityAngle, theObj.VelocitySpeed);

                    // active collision prevention
                    if (theObj.AI != null)
                    {
                        // An AI unit that hits something while already on an avoidance waypoint
                        // drops that waypoint. Otherwise it gets a new avoidance waypoint
                        // BackOffDistance behind its facing after a forward hit, or ahead of its
                        // facing after a reverse hit.
                        if (nCollisionDetected == CollisionTypes.Forward || nCollisionDetected == CollisionTypes.Backward)
                        {
                            Waypoint CurWaypoint = theObj.AI.CurrentWaypoint;
                            if (CurWaypoint != null && CurWaypoint.WaypointType == WaypointTypes.CollisionAvoidance)
                            {
                                theObj.AI.DeleteWaypoint(CurWaypoint);
                            }
                            else
                            {
                                Vector2 CollisionPosition = Vector2.Zero;
                                if (nCollisionDetected == CollisionTypes.Forward)
                                {
                                    CollisionPosition = GameUtils.CalculateNewPosition(theObj.CenterPosition, theObj.RotationAngle + 180, theObj.AI.BackOffDistance);
                                    theObj.AI.AddCollisionWaypoint(CollisionPosition, true);
                                }
                                else if (nCollisionDetected == CollisionTypes.Backward)
                                {
                                    CollisionPosition = GameUtils.CalculateNewPosition(theObj.CenterPosition, theObj.RotationAngle, theObj.AI.BackOffDistance);
                                    theObj.AI.AddCollisionWaypoint(CollisionPosition, false);
                                }
                            }
                        }
                    }

                    // temporary because the front of the tank points right now, while the rotation angles are based on facing up
                    if (theObj.ObjType == ObjTypes.HoverTank)
                    {
                        // The hover tank's body turns toward its main gun, which follows the
                        // pointer.
                        if (theObj.MainGun != null)
                        {
                            RotateVehicleTowardsAngle(theObj, theObj.MainGun.Angle);
                        }
                    }

                    // With neither speed key held, the difference stays at 1000, so friction
                    // applies every frame while coasting and sliding never ends through the check
                    // below.
                    float fFacingDiff = 1000f; // base larger than any actual number so the logic below will not fail
                    if (theObj.CmdState.IncreaseSpeed)
                        fFacingDiff = Math.Abs(GameUtils.CalculateAngleDiffInDegrees(theObj.RotationAngle, theObj.VelocityAngle));
                    else if (theObj.CmdState.DecreaseSpeed)
                        fFacingDiff = Math.Abs(GameUtils.CalculateAngleDiffInDegrees(theObj.RotationAngle + 180f, theObj.VelocityAngle));

                    // Friction scaled by traction slows the object whenever its facing, or its
                    // reversed facing while backing, is more than FacingThresholdAngle away from
                    // its velocity.
                    if (fFacingDiff > GameConstants.FacingThresholdAngle)
                    {
                        theObj.TendVelocityToZero(GameConstants.Friction * theObj.Traction);
                    }

                    // Sliding ends once speed is back within MaxSpeed and the facing lines up with
                    // the velocity to within one degree.
                    if (theObj.Sliding && theObj.VelocitySpeed <= theObj.MaxSpeed && fFacingDiff <= 1)
                    {
                        theObj.Sliding = false;
                    }

                    // The camera follows the local unit after it moves.
                    if (theObj == thisPlayer.Selected)
                    {
                        SetViewingPosition(thisPlayer);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the view on the centre of the local player's unit, its position plus half its size;
        /// a 40 by 60 unit at (100, 200) is viewed at (120, 230). The result is stored on p, but
        /// the unit read is always thisPlayer's, and with no unit the view stays where it was.
        /// </summary>
        protected void SetViewingPosition(Player p)
        {
            if (thisPlayer.Selected != null)
            {
                p.ViewingPosition = thisPlayer.Selected.Position;
                p.ViewingPosition.X += thisPlayer.Selected.SizeX/2;
                p.ViewingPosition.Y += thisPlayer.Selected.SizeY/2;
            }
        }

        /// <summary>
        /// Facing forward means the facing is within FacingThresholdAngle of the velocity
        /// direction; IsFacingBackward tests the reversed facing the same way.
        /// </summary>
        public bool IsFacingForward(SpriteObj theObj)
        {
            if (Math.Abs(GameUtils.CalculateAngleDiffInDegrees(theObj.RotationAngle, theObj.VelocityAngle)) > GameConstants.FacingThresholdAngle)
                return false;
            return true;
        }

        public bool IsFacingBackward(SpriteObj theObj)
        {
            if (Math.Abs(GameUtils.CalculateAngleDiffInDegrees(theObj.RotationAngle + 180f, theObj.VelocityAngle)) > GameConstants.FacingThresholdAngle)
                return false;
            return true;
        }

        /// <summary>
        /// Steps from the object's position along its facing by VelocitySpeed per step and returns
        /// the last position before the boxes first overlap. With speed 3, if the first overlap is
        /// 6 px along, it returns the point 3 px along. An overlap at the start returns the start,
        /// and no overlap within nSteps returns the unchanged position.
        /// </summary>
        public Vector2 FindCollidedPosition(SpriteObj theObj, SpriteObj CollidedWith, int nSteps)
        {
            Vector2 P_a = theObj.Position;
            Vector2 P_a_last = P_a;

            for (int i = 0; i < nSteps; i++)
            {
                if (CheckIfRectanglesCollide(P_a, theObj.RotationOrigin, theObj.SizeX, theObj.SizeY,
                    theObj.RotationAngle, CollidedWith.Position, CollidedWith.RotationOrigin, CollidedWith.SizeX,
                    CollidedWith.SizeY, CollidedWith.RotationAngle))
                {
                    return P_a_last;
                }
                P_a_last = P_a;
                P_a = GameUtils.CalculateNewPosition(P_a, theObj.RotationAngle, theObj.VelocitySpeed);
            }

            return theObj.Position;
        }

        protected bool CheckIfRectanglesCollide(Vector2 Position1, Vector2 RotationOrigin1, int SizeX1, int SizeY1, float RotationAngleDegrees1, 
            Vector2 Position2, Vector2 RotationOrigin2, int SizeX2, int SizeY2, float RotationAngleDegrees2)
        {
            return CheckIfRectanglesCollide(Position1,RotationOrigin1, SizeX1, SizeY1, RotationAngleDegrees1,
            Position2,  RotationOrigin2, SizeX2, SizeY2, RotationAngleDegrees2, 0);
        }

        /// <summary>
        /// Builds axis-aligned boxes from position and size, lengthens the first box's height by
        /// nVelocityProjection1, and lets RectCollision test the two boxes rotated about their
        /// origins. CheckCollisionsWithProjection passes the munition's speed as this projection.
        /// </summary>
        protected bool CheckIfRectanglesCollide(Vector2 Position1, Vector2 RotationOrigin1, int SizeX1, int SizeY1, float RotationAngleDegrees1,
            Vector2 Position2, Vector2 RotationOrigin2, int SizeX2, int SizeY2, float RotationAngleDegrees2, int nVelocityProjection1)
        {
            Rectangle R1Box = new Rectangle((int)Position1.X, (int)Position1.Y, SizeX1, SizeY1);
            Rectangle R2Box = new Rectangle((int)Position2.X, (int)Position2.Y, SizeX2, SizeY2);

            float Angle1Radians = MathHelper.ToRadians(RotationAngleDegrees1);
            float Angle2Radians = MathHelper.ToRadians(RotationAngleDegrees2); 

            R1Box.Height += nVelocityProjection1;

            if (RectCollision.Check(R1Box, RotationOrigin1, Angle1Radians, R2Box, RotationOrigin2, Angle2Radians))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the first drawn object a shot will hit in the coming step, skipping the shot
        /// itself and its shooter's ID. A sphere centred on the projected position, with a radius
        /// equal to the step length, screens candidates before the box test. The shot's
        /// RotationAngle is set to the travel angle at the first sphere hit, and the box test and
        /// FindCollidedPosition then use it.
        /// </summary>
        protected SpriteObj CheckCollisionsWithProjection(SpriteObj theObj, int ExcludedId, float Angle, int Speed)
        {
            BoundingSphere Sphere = new BoundingSphere();
            Vector2 P_a_last;

            foreach (SpriteObj p in DrawingList)
            {
                if (theObj != p && ExcludedId != p.ID)
                {
                    P_a_last = GameUtils.CalculateNewPosition(theObj.Position, Angle, Speed);
                    Sphere.Center.X = P_a_last.X;
                    Sphere.Center.Y = P_a_last.Y;
                    Sphere.Center.Z = 0;
                    Sphere.Radius = GameUtils.CalculateDistance(theObj.Position, P_a_last); // extend sphere to include animated movement of item
                    if (Sphere.Intersects(p.Sphere))
                    {
                        theObj.RotationAngle = Angle;
                        if (CheckIfRectanglesCollide(
                            theObj.Position, theObj.RotationOrigin, theObj.SizeX, theObj.SizeY, theObj.RotationAngle,
                            p.Position, p.RotationOrigin, p.SizeX, p.SizeY, p.RotationAngle, Speed))
                        {
                            return p;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first drawn object, in list order, that overlaps theObj, using a cheap
        /// bounding-sphere test first and then the rotated box test. StartFrom resumes the search
        /// just after that object, which DoMove uses to skip hits it is moving away from. A
        /// StartFrom that is not in the list gives -1 + 1, so the search restarts from the
        /// beginning.
        /// </summary>
        protected SpriteObj CheckCollisions(SpriteObj theObj, SpriteObj StartFrom)
        {
            // default to start at the beginning
            int nSearchPosition = 0;
            if (StartFrom != null)
            {
                // always start checking after the specified object
                nSearchPosition = this.DrawingList.IndexOf(StartFrom) + 1;
            }

            SpriteObj theObj2 = null;
            for (;nSearchPosition < DrawingList.Count; nSearchPosition++)
            {
                theObj2 = this.DrawingList[nSearchPosition];

                // do not detect the object as intersecting itself
                // if the sphere collides, then check the more expensive bounding box collision
                if (theObj != theObj2 
                    && theObj.Sphere.Intersects(theObj2.Sphere)
                    && CheckIfRectanglesCollide(theObj.Position, theObj.RotationOrigin, theObj.SizeX, theObj.SizeY, theObj.RotationAngle,
                theObj2.Position, theObj2.RotationOrigin, theObj2.SizeX, theObj2.SizeY, theObj2.RotationAngle))
                {
                    return theObj2;
                }
            }
            
            return null;
        }

        protected SpriteObj CheckCollisions(SpriteObj theObj)
        {
            return CheckCollisions(theObj, null);
        }

        /// <summary>
        /// A jeep that is sliding without throttle turns 1.3 times faster, for example 5.2 degrees
        /// instead of 4.
        /// </summary>
        protected bool DoRotateLeft(SpriteObj theObj)
        {
            float fDegreesOfRotation = theObj.RotationTurnSpeed;
            if (theObj.ObjType == ObjTypes.Jeep)
            {
                if (!theObj.CmdState.IncreaseSpeed && theObj.Sliding)
                {
                    fDegreesOfRotation *= 1.3f;
                }
            }
            return DoRotateLeft(theObj, fDegreesOfRotation);
        }

        protected bool DoRotateRight(SpriteObj theObj)
        {
            float fDegreesOfRotation = theObj.RotationTurnSpeed;
            if (theObj.ObjType == ObjTypes.Jeep)
            {
                if (!theObj.CmdState.IncreaseSpeed && theObj.Sliding)
                {
                    fDegreesOfRotation *= 1.3f;
                }
            }
            return DoRotateRight(theObj, fDegreesOfRotation);
        }

        /// <summary>
        /// Remembers the angle so that DoFinishRotate can undo the turn if it causes an overlap.
        /// </summary>
        protected bool DoRotateLeft(SpriteObj theObj, float fRotationSpeed)
        {
            float fOldRotationAngle = theObj.RotationAngle;
            theObj.RotateLeft(fRotationSpeed);
            return DoFinishRotate(theObj, fOldRotationAngle);
        }

        protected bool DoRotateRight(SpriteObj theObj, float fRotationSpeed)
        {
            float fOldRotationAngle = theObj.RotationAngle;
            theObj.RotateRight(fRotationSpeed);
            return DoFinishRotate(theObj, fOldRotationAngle);
        }

        /// <summary>
        /// Decides how velocity follows a turn, and an object at or above SlideSpeed starts
        /// sliding. Without sliding, velocity snaps to the facing, or to the reversed facing when
        /// the two were 90 degrees or more apart, so reversing stays reversing. While sliding, it
        /// swings toward that direction by a third of the turn speed per call, which produces the
        /// drift.
        /// </summary>
        protected void UpdateVelocityAngleOnRotate(SpriteObj theObj)
        {
            if (theObj.VelocitySpeed >= theObj.SlideSpeed)
            {
                theObj.Sliding = true;
            }

            if (!theObj.Sliding)
            {
                // not sliding = not drifting
                float diff = Math.Abs(GameUtils.CalculateAngleDiffInDegrees(theObj.RotationAngle, theObj.VelocityAngle));
                if (diff < 90)
                {
                    theObj.VelocityAngle = theObj.RotationAngle;
                }
                else
                {
                    theObj.VelocityAngle = theObj.RotationAngle + 180;
                }

                theObj.UpdateVelocityVector();
            }
            else
            {
                // if sliding, transition velocity angle over to new direction over time
                float diff = Math.Abs(GameUtils.CalculateAngleDiffInDegrees(theObj.RotationAngle, theObj.VelocityAngle));
                if (diff < 90)
                {
                    // With a turn speed of 6, a sliding object's velocity angle is moved toward
                    // the facing with a step of 2 degrees on each turn.
                    float newVelocityAngle = GameUtils.CalculateMoveAngleTowardsOtherAngle(
                        theObj.VelocityAngle, theObj.RotationAngle, theObj.RotationTurnSpeed/3);

                    theObj.VelocityAngle = newVelocityAngle;
                }
                else
                {
                    float newVelocityAngle = GameUtils.CalculateMoveAngleTowardsOtherAngle(
                        theObj.VelocityAngle, theObj.RotationAngle + 180, theObj.RotationTurnSpeed/3);

                    theObj.VelocityAngle = newVelocityAngle;
                }

                theObj.UpdateVelocityVector();
            }
        }

        /// <summary>
        /// A turn that ends in an overlap is undone, but the velocity angle is still updated; the
        /// result tells the caller whether the turn stood.
        /// </summary>
        protected bool DoFinishRotate(SpriteObj theObj, float fOldRotationAngle)
        {
            if (CheckCollisions(theObj) != null)
            {
                theObj.RotationAngle = fOldRotationAngle;
                UpdateVelocityAngleOnRotate(theObj);
                return false;
            }
            UpdateVelocityAngleOnRotate(theObj);
            return true;
        }

        /// <summary>
        /// Moves by the current velocity and resolves at most one collision. Hits on objects it is
        /// already moving away from are skipped, so it cannot get stuck between several objects. On
        /// a real hit, it goes back to the old position, creeps forward to the last free spot,
        /// reports the hit as forward, backward or a plain impact, and sets new velocities for both
        /// objects, which are then both sliding.
        /// </summary>
        protected CollisionTypes DoMove(SpriteObj theObj, float fAngle, float fMoveRate)
        {
            Vector2 OldPosition = theObj.Position;
            Vector3 OldCenter = theObj.Sphere.Center;

            // move the player one animaton step	
            theObj.X += theObj.Velocity.X;
            theObj.Y += theObj.Velocity.Y;

            SpriteObj Start = null;

            // SKIP ANY HIT WE ARE ALREADY MOVING AWAY FROM, SO WE DON'T GET STUCK BETWEEN TWO OR MORE ITEMS
            SpriteObj CollidedWith;
            // Each skipped object becomes the new start point, so the next search only looks at
            // objects after it in DrawingList.
            while ((CollidedWith = CheckCollisions(theObj, Start)) != null)
            {
                if (!GameUtils.IsMovingAwayFrom(OldCenter.X, OldCenter.Y, theObj.Sphere.Center.X, theObj.Sphere.Center.Y, 
                    CollidedWith.Sphere.Center.X, CollidedWith.Sphere.Center.Y))
                {
                    // moving into it - this is a real collision
                    break;
                }
                else
                {
                    // ignore collision - we are already moving away from it
                    Start = CollidedWith;
                }
            }
            if (CollidedWith != null)
            {
                // set our position back where it was last
                theObj.Position = OldPosition;

                // step forward until we're colliding again, keep the last free position
                theObj.Position = FindCollidedPosition(theObj, CollidedWith, (int)theObj.VelocitySpeed);

                // provide our ai system with the position where we collided
                // for use in later collision avoidance movement calculations
                if (theObj.AI != null)
                {
                    theObj.AI.CollisionPosition = theObj.Position;
                }

                CollisionTypes nCollisionDetected = CollisionTypes.Impacted;

                // Forward or backward is judged from the facing against the velocity before the
                // bounce is computed; anything else counts as a plain impact.
                if (IsFacingForward(theObj))
                {
                    nCollisionDetected = CollisionTypes.Forward;
                }
                else if (IsFacingBackward(theObj))
                {
                    nCollisionDetected = CollisionTypes.Backward;
                }

                // Both objects' velocity components are rewritten through ref arguments, then
                // converted back into speed and angle so the rest of the code sees the new motion.
                GameUtils.CalculateCollisionVelocities(theObj.Mass, CollidedWith.Mass, .5f, 
                    theObj.CenterPosition.X, theObj.CenterPosition.Y,
                    CollidedWith.CenterPosition.X, CollidedWith.CenterPosition.Y,
                    ref theObj.Velocity.X, ref theObj.Velocity.Y,
                    ref CollidedWith.Velocity.X, ref CollidedWith.Velocity.Y);

                theObj.UpdateVelocitySpeedAndAngle();
                CollidedWith.VelocityAngle =
                    GameUtils.CalculateAngle(Vector2.Zero, CollidedWith.Velocity);
                CollidedWith.VelocitySpeed =
                    GameUtils.CalculateDistance(Vector2.Zero, CollidedWith.Velocity);
                theObj.Sliding = true;
                CollidedWith.Sliding = true;

                return nCollisionDetected;
            }

            return CollisionTypes.None;
        }

    #endregion moving & updating

    #region ai

        /// <summary>
        /// Runs every computer-controlled drawn object. Each one targets the local player's unit,
        /// aims its free turrets or spins blade turrets, steers along its waypoints if it is a
        /// vehicle with AI, and tries to fire every frame. With no local unit the target is null,
        /// so aiming keeps the last aim point and no new target waypoint is set.
        /// </summary>
        protected void UpdateAI()
        {
            foreach (SpriteObj theObj in DrawingList)
            {
                if (!theObj.PlayerControlled)
                {
                    theObj.Target = thisPlayer.Selected;
                    
                    if (theObj.HasGuns)
                    {
                        foreach (Turret theTurret in theObj.Guns)
                        {
                            if (theTurret.Fixed == false)
                            {
                                if (theTurret.GunType != GunTypes.Blade &&
                                    theTurret.GunType != GunTypes.TheButcher)
                                {
                                    AimAtTarget(theObj);
                                    MoveTurretTowardsAimPoint(theTurret, theObj.AimPoint);
                                }
                                else
                                {
                                    // spin em right round baby right round
                                    theTurret.Turn(true);
                                }
                            }
                        }
                    }

                    if (theObj is Vehicle && theObj.AI != null)
                    {
                        if (theObj.Target != null)
                        {
                            // A target waypoint is refreshed to the target's current position only
                            // when no other waypoint, such as a collision-avoidance one, is in
                            // progress.
                            if (theObj.AI.GetCurrentWaypointType() == WaypointTypes.None
                                || theObj.AI.GetCurrentWaypointType() == WaypointTypes.Target)
                            {
                                theObj.AI.UpdateCurrentWaypoint(theObj.Target.Position, WaypointTypes.Target);
                            }
                        }

                        Vehicle theVehicle = theObj as Vehicle;

                        TendVehicleTowardsCurrentWaypoint(theVehicle);
                    }

                    DoFire(theObj);
                }
            }
        }

        protected void AimAtTarget(SpriteObj theObj)
        {
            AimAtObject(theObj, theObj.Target);
        }

        /// <summary>
        /// A null target leaves AimPoint unchanged.
        /// </summary>
        protected void AimAtObject(SpriteObj theObj, SpriteObj AimObj)
        {
            if (AimObj == null)
                return;

            theObj.AimPoint = AimObj.CenterPosition;
        }

        /// <summary>
        /// Turns the gun toward the aim point by passing the gun's TurnSpeed as the step, rather
        /// than setting the angle directly.
        /// </summary>
        protected void MoveTurretTowardsAimPoint(Turret theGun, Vector2 AimPoint)
        {
            float Angle = GameUtils.CalculateAngle(theGun.Position, AimPoint);
            Angle = GameUtils.CalculateMoveAngleTowardsOtherAngle(theGun.Angle, Angle, theGun.TurnSpeed);

            theGun.Angle = Angle;
        }

        /// <summary>
        /// A position counts as reached once it lies within the object's bounding sphere. The
        /// sphere's own Z is copied, so only the X and Y distance matter.
        /// </summary>
        protected bool ReachedPosition(SpriteObj theObj, Vector2 Position)
        {
            Vector3 tmp = Vector3.Zero;
            tmp.X = Position.X;
            tmp.Y = Position.Y;
            tmp.Z = theObj.Sphere.Center.Z;
            if (theObj.Sphere.Contains(tmp) != ContainmentType.Disjoint)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Returns true while the object is still driving toward its waypoint. It deletes the
        /// waypoint and returns false when the object reaches it, or, for a target waypoint, when
        /// it is within TargetDistance; since UpdateAI recreates the target waypoint next frame,
        /// the unit holds at about that range. With no AI or no waypoint, it also returns false.
        /// </summary>
        protected bool TendSpriteObjTowardsCurrentWaypoint(SpriteObj theObj)
        {
            if (theObj.AI == null || theObj.AI.CurrentWaypoint == null)
                return false;

            Waypoint CurrentWaypoint = theObj.AI.CurrentWaypoint;

            if (ReachedPosition(theObj, CurrentWaypoint.Destination))
            {
                theObj.AI.DeleteWaypoint(CurrentWaypoint);
                return false;
            }

            Vector2 AimPoint = CurrentWaypoint.Destination;

            RotateTowardsPosition(theObj, AimPoint, CurrentWaypoint.Reverse);

            if (CurrentWaypoint.WaypointType == WaypointTypes.Target)
            {
                float dist = GameUtils.CalculateDistance(theObj.CenterPosition, AimPoint);
                if (dist <= theObj.AI.TargetDistance)
                {
                    theObj.AI.DeleteWaypoint(CurrentWaypoint);
                    return false;
                }
            }

            // A reverse waypoint is approached backwards, with the rear pointing at it.
            if (CurrentWaypoint.Reverse == false)
            {
                theObj.BoundedIncreaseVelocity();
            }
            else
            {
                theObj.BoundedDecreaseVelocity();
            }

            return true;
        }

        /// <summary>
        /// Track animation runs only while the vehicle is actually driving toward a waypoint.
        /// </summary>
        protected void TendVehicleTowardsCurrentWaypoint(Vehicle theVehicle)
        {
            if (TendSpriteObjTowardsCurrentWaypoint(theVehicle))
            {
                theVehicle.IncreaseLTrackState();
                theVehicle.IncreaseRTrackState();
            }
        }

        /// <summary>
        /// Turns faster the further off the angle is: the step is the turn speed times (1 + diff /
        /// 100), so a turn speed of 5 and 90 degrees off gives 9.5 degrees.
        /// </summary>
        protected void RotateVehicleTowardsAngle(SpriteObj theObj, float fAngle)
        {
            float Diff = Math.Abs(GameUtils.CalculateAngleDiffInDegrees(theObj.RotationAngle, fAngle));
            float fFinalRotationSpeed = theObj.RotationTurnSpeed;
            fFinalRotationSpeed = fFinalRotationSpeed + (fFinalRotationSpeed * (Diff / 100));

	        float newAngle = GameUtils.CalculateMoveAngleTowardsOtherAngle(
                theObj.RotationAngle, fAngle, fFinalRotationSpeed);

	        theObj.RotationAngle = newAngle;
        }

        protected bool RotateTowardsPosition(SpriteObj theObj, Vector2 Position)
        {
            return RotateTowardsPosition(theObj, Position, false);
        }

        /// <summary>
        /// For reverse driving, the rear is aimed: the current angle is flipped by 180 before the
        /// step toward the target is computed. The step is applied through DoRotateRight or
        /// DoRotateLeft, so it is undone if it causes an overlap. False means the angle is already
        /// on target.
        /// </summary>
        protected bool RotateTowardsPosition(SpriteObj theObj, Vector2 Position, bool bReverse)
        {
            Vector2 ObjPos = theObj.CenterPosition;
            float newAngle = GameUtils.CalculateAngle(ObjPos, Position);
            float curAngle = theObj.RotationAngle;

            if (bReverse)
            {
                curAngle += 180;
                GameUtils.NormalizeAngle(ref curAngle);
            }


            newAngle = GameUtils.CalculateMoveAngleTowardsOtherAngle(curAngle, newAngle, theObj.RotationTurnSpeed);

            if (curAngle == newAngle)
                return false;
            
            if (newAngle > curAngle)
            {
                DoRotateRight(theObj, newAngle - curAngle);
            }
            else
            {
                DoRotateLeft(theObj, curAngle - newAngle);
            }

            return true;
        }

    #endregion ai

    #region Particles
        /// <summary>
        /// The smoke interval is a base of 0.1 plus the damage-driven SmokeAmount, so a SmokeAmount
        /// of 0.6 makes it 0.7.
        /// </summary>
        public void UpdateSmoking(SpriteObj theObj)
        {
            if (theObj.SmokeParticleEngine != null)
            {
                float naturalSmokingRate = 0.1f;
                theObj.SmokeParticleEngine.GenerationInterval = naturalSmokingRate + theObj.SmokeAmount;
            }
        }

        /// <summary>
        /// Dust is thrown only while the object moves with its facing more than 15 degrees off its
        /// velocity, that is, while it drifts sideways, and the particles start with the object's
        /// velocity. Stopping or lining up again sets the interval to zero.
        /// </summary>
        public void UpdateDust(SpriteObj theObj)
        {
            if (theObj.DustParticleEngine != null)
            {
                if (theObj.VelocitySpeed == 0)
                {
                    theObj.DustParticleEngine.GenerationInterval = 0;
                    return;
                }

                float fDiff = Math.Abs(GameUtils.CalculateAngleDiffInDegrees(theObj.RotationAngle, theObj.VelocityAngle));
                if (fDiff > 15)
                {
                    theObj.DustParticleEngine.GenerationInterval = 2;
                    theObj.DustParticleEngine.BaseVelocity = theObj.Velocity;
                }
                else
                {
                    theObj.DustParticleEngine.GenerationInterval = 0;
                }
            }
        }

        public void StopDust(SpriteObj theObj)
        {
            if (theObj.DustParticleEngine != null)
            {
                theObj.DustParticleEngine.GenerationInterval = 0;
            }
        }

        /// <summary>
        /// Creates and tunes an engine for the chosen system and writes it into the caller's field
        /// through ref. Every engine starts with GenerationInterval 0, so it emits nothing until
        /// UpdateSmoking, UpdateDust or UpdateParticleGun raises it. An unknown system returns
        /// without touching the field.
        /// </summary>
        public void SetupParticleSystem(ref ParticleEngine Engine, ParticleSystems System)
        {
            switch (System)
            {
                case ParticleSystems.Smoke:
                    Engine = new ParticleEngine(SmokeTextures, Vector2.Zero);
                    Engine.color.R = 150;
                    Engine.color.G = 150;
                    Engine.color.B = 150;
                    Engine.AngularVelocityFactor = 0.1f;
                    Engine.VelocityXFactor = 0.2f;
                    Engine.VelocityYFactor = 0.2f;
                    Engine.SizeFactor = 0.008f;
                    Engine.SizeMin = 3;
                    Engine.SizeMax = 10;
                    Engine.TimeToLiveBase = 100;
                    Engine.TimeToLiveVariable = 100;
                    break;
                case ParticleSystems.Dust:
                    Engine = new ParticleEngine(DustTextures, Vector2.Zero);
                    Engine.AngularVelocityFactor = 0.1f;
                    Engine.VelocityXFactor = 0.2f;
                    Engine.VelocityYFactor = 0.2f;
                    Engine.SizeFactor = 0.008f;
                    Engine.SizeMin = 3;
                    Engine.SizeMax = 5;
                    Engine.TimeToLiveBase = 30;
                    Engine.TimeToLiveVariable = 30;
                    break;
                case ParticleSystems.Flamethrower:
                    Engine = new ParticleEngine(SmokeTextures, Vector2.Zero);
                    Engine.color.R = 199;
                    Engine.color.G = 91;
                    Engine.color.B = 18;
                    Engine.AngularVelocityFactor = 0.1f;
                    Engine.VelocityXFactor = 0.0f;
                    Engine.VelocityYFactor = 0.0f;
                    Engine.SizeFactor = 0.1f;
                    Engine.SizeMin = 1;
                    Engine.SizeMax = 1;
                    Engine.TimeToLiveBase = 15;
                    Engine.TimeToLiveVariable = 5;
                    break;
                default:
                    return;
            }
            Engine.GenerationInterval = 0;
        }

        /// <summary>
        /// Keeps a particle gun emitting while fire is held. Particles leave the turret's firing
        /// position at speed 5 along the gun angle plus the host's velocity, so they keep pace with
        /// a moving vehicle.
        /// </summary>
        private void UpdateParticleGun(Turret Gun)
        {
            if (Gun.MunitionParticleEngine != null)
            {
                Gun.MunitionParticleEngine.GenerationInterval = 1;
                Gun.MunitionParticleEngine.BaseVelocity = GameUtils.CalculateVelocity(Gun.Angle, 5);
                Gun.MunitionParticleEngine.BaseVelocity += Gun.Host.Velocity;

                Vector2 TurretPort = Vector2.Zero;
                Gun.Host.GetTurretFiringPosition(ref TurretPort, Gun);
                Gun.MunitionParticleEngine.EmitterCenterLocation = TurretPort;
            }
        }

    #endregion Particles

    #region Weapons
        /// <summary>
        /// Fires every gun of the object that can fire. Particle guns only refresh their emitter.
        /// Other guns that have reloaded and have a munition type spawn a Munition, reset their
        /// reload timer and play the firing sound at the muzzle, flat for a player-controlled unit
        /// and 3D for others.
        /// </summary>
        private void DoFire(SpriteObj theObj)
        {
            if (theObj.HasGuns)
            {
                Munition newShot;
                Vector2 muzzlePos;

                foreach (Turret Gun in theObj.Guns)
                {
                    if (Gun.MunitionObjType == ObjTypes.ParticleGun)
                    {
                        UpdateParticleGun(Gun);
                    }
                    else
                    {
                        if (Gun.ReadyToFire == true && Gun.MunitionObjType != ObjTypes.None)
                        {
                            newShot = new Munition(theObj, Gun, GetSprite(Images.GAME_SPRITE));
                            MunitionsList.Add(newShot);
                            Gun.ReadyToFireTimer = 0;

                            muzzlePos = Vector2.Zero;
                            theObj.GetTurretFiringPosition(ref muzzlePos, Gun);
                            if (theObj.PlayerControlled)
                            {
                                PlaySound(GetSoundNumForMunitionType(Gun.MunitionObjType), muzzlePos, false);
                            }
                            else
                            {
                                PlaySound(GetSoundNumForMunitionType(Gun.MunitionObjType), muzzlePos, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Munitions draw after the objects, so shots appear on top of them.
        /// </summary>
        private void DrawMunitions()
        {
            foreach (SpriteObj theObj in this.MunitionsList)
            {
                theObj.Draw(this);
            }
        }

        /// <summary>
        /// Moves each shot once per frame, walking backwards so removals skip nothing. A shot that
        /// hits explodes with its hit scale and speed, a shot whose Timer runs out explodes with
        /// its miss scale and speed, and either way it leaves the list. Shots with zero speed are
        /// not touched.
        /// </summary>
        private void UpdateMunitions()
        {
            for (int i = MunitionsList.Count - 1; i >= 0; i--)
            {
                Munition Shot = MunitionsList[i];
                if (Shot.VelocitySpeed != 0)
                {
                    if (!DoMoveMunition(Shot, Shot.TrajectoryAngle, Shot.VelocitySpeed))
                    {
                        CreateExplosion(Shot.CenterPosition, Shot.ExplosionHitScaleFactor, Shot.ExplosionHitSpeed);

                        MunitionsList.Remove(Shot);
                        Shot = null;
                    }
                    else
                    {
                        Shot.Timer--;
                        if (Shot.Timer <= 0)
                        {
                            CreateExplosion(Shot.CenterPosition, Shot.ExplosionMissScaleFactor, Shot.ExplosionMissSpeed); 

                            MunitionsList.Remove(Shot); // REMOVE FROM THE LIST
                            Shot = null;                // AND DELETE THE OBJECT
                        }
                    }
                }
            }
        }
        #endregion Weapons

    #region Console Commands

        /// <summary>
        /// Returns the first ObjTypes value, in enum value order, whose lowercase name contains the
        /// text, or ObjTypes.None. The console lowercases its input first, so matching ignores
        /// case. A short text can match several names, and the lowest value wins.
        /// </summary>
        private ObjTypes GetObjTypeForText(string text)
        {
            Array values = Enum.GetValues(typeof(ObjTypes));

            foreach (ObjTypes t in values)
            {
                string s = t.ToString();
                s = s.ToLower();
                if (s.Contains(text))
                {
                    return t;
                }
            }

            return ObjTypes.None;
        }

        /// <summary>
        /// Dispatches on the first word. Unknown words and missing arguments are ignored.
        /// </summary>
        private void HandleConsoleCommand(string[] parts)
        {
            if (parts.Length == 0)
                return;

            if (parts[0] == "switch")
            {
                if (parts.Length >= 2)
                {
                    ObjTypes type = GetObjTypeForText(parts[1]);
                    // A type whose underlying value is 0 is never switched to.
                    if(type != 0)
                        SwitchPlayerVehicle(type);
                }
            }
            else if (parts[0] == "ping")
            {
                // ping takes seconds and clamps the result to 1 to 10 seconds: ping 3 sets 3000
                // ms, ping 30 sets 10000 and ping 0 sets 1000.
                if (parts.Length >= 2)
                {
                    int nSec;
                    if (!int.TryParse(parts[1], out nSec))
                        return;
                    nSec *= 1000;
                    if (nSec < MinPingUpdateInterval)
                        nSec = MinPingUpdateInterval;
                    else if (nSec > MaxPingUpdateInterval)
                        nSec = MaxPingUpdateInterval;

                    PingUpdateInterval = nSec;
                }
            }
            else if (parts[0] == "killall")
            {
                // killall on its own kills everything except the local unit, killall 1 kills only
                // faction 1, and a non-numeric argument does nothing.
                int nFaction = -1;
                if (parts.Length >= 2 && !int.TryParse(parts[1], out nFaction))
                    return;

                this.KillAll(thisPlayer.Selected, nFaction);
            }
            else if (parts[0] == "fps")
            {
                this.EnableFrameRateCounter = !this.EnableFrameRateCounter;
            }
            else if (parts[0] == "reset")
            {
                DoButtonReset();
            }
            else if (parts[0] == "host")
            {
                Host();
            }
            else if (parts[0] == "join")
            {
                if (parts.Length == 2)
                {
                    // "join xxx.xxx.xxx.xxx" - less common
                    // first part is IPAddress, port is at default value
                    IPAddress theIP;
                    if (IPAddress.TryParse(parts[1], out theIP))
                    {
                        IPEndPoint theEndPoint = new IPEndPoint(theIP, Connection.DEFAULT_TCP_PORT);
                        Join(theEndPoint);
                    }
                }
                else if (parts.Length == 3)
                {
                    // "join xxx.xxx.xxx.xxx 6306" - less common
                    // first part is IPAddress, next part is Port
                    IPAddress theIP;
                    if (IPAddress.TryParse(parts[1], out theIP))
                    {
                        int nPort = 0;
                        // The IPEndPoint constructor throws ArgumentOutOfRangeException for a port
                        // outside 0 to 65535.
                        if (int.TryParse(parts[2], out nPort))
                        {
                            IPEndPoint theEndPoint = new IPEndPoint(theIP, nPort);
                            Join(theEndPoint);
                        }
                    }
                }
                else
                {
                    // "join" - most common
                    // no parameters, IP Address is setup to do a search, Port is default value
                    Join();
                }
            }
        }

        /// <summary>
        /// Replaces the local unit with a new one of another type at the same spot, keeping its
        /// rotation, speed, velocity angle and velocity. The old unit's engine sound is disposed
        /// and unlisted before the old unit is deleted, and the new unit gets its own sound and the
        /// camera.
        /// </summary>
        private void SwitchPlayerVehicle(ObjTypes NewType)
        {
            if (thisPlayer.Selected != null && thisPlayer.Selected.ObjType != NewType)
            {
                thisPlayer.Selected.MovingSound.Dispose();
                SoundList.Remove(thisPlayer.Selected.MovingSound);

                // earmark for deletion
                SpriteObj oldObj = thisPlayer.Selected;
                Vector2 oldPosition = oldObj.Position;
                Vector2 oldVelocity = oldObj.Velocity;
                float oldRotationAngle = oldObj.RotationAngle;
                float oldSpeed = oldObj.VelocitySpeed;
                float oldAngle = oldObj.VelocityAngle;
                DeleteSpriteObj(oldObj);

                // create a new object to take it's place
                SpriteObj newObj = CreateSpriteObj(thisPlayer, NewType);

                thisPlayer.Selected = newObj;
                this.PlaceObj(newObj, (int)oldPosition.X, (int)oldPosition.Y);
                newObj.RotationAngle = oldRotationAngle;
                newObj.VelocitySpeed = oldSpeed;
                newObj.VelocityAngle = oldAngle;
                newObj.Velocity = oldVelocity;
                
                SetMovingSound(newObj);
                
                SetViewingPosition(thisPlayer);
            }
        }
    #endregion Console

    #region KeyAndMouseCommands
        protected void KillAll(SpriteObj Killer)
        {
            KillAll(Killer, -1);
        }

        /// <summary>
        /// Walks DrawingList from the end because Kill removes entries as it goes. Killer is spared
        /// and is credited when it has a selecting player, and an nFaction of -1 means every
        /// faction.
        /// </summary>
        protected void KillAll(SpriteObj Killer, int nFaction)
        {
            int nIdx = this.DrawingList.Count - 1;
            while (nIdx >= 0)
            {
                SpriteObj theObj = this.DrawingList[nIdx];
                if (theObj != Killer)
                {
                    if (nFaction == -1 || nFaction == theObj.Faction)
                    {
                        Kill(theObj, Killer);
                    }
                }

                nIdx--;
            }
        }

        /// <summary>
        /// Credits the killer's player, charges the victim's player, silences the victim's engine
        /// and plays an explosion. Without a server role, the object is deleted at once; the server
        /// instead moves it to DestroyedList with DestroyedTime 1 so that SendUpdates announces it.
        /// A null victim returns right after the kill credit.
        /// </summary>
        protected void Kill(SpriteObj theObj, SpriteObj theDamager)
        {
            if (theDamager != null && theDamager.SelectedBy != null)
                theDamager.SelectedBy.Kills += 1;

            if (theObj == null)
                return;

            if (theObj.SelectedBy != null)
                theObj.SelectedBy.Deaths += 1;

            if(theObj.MovingSound != null)
                theObj.MovingSound.Dispose();

            PlaySound(Sounds.explosion_1, theObj.CenterPosition);
            CreateExplosion(theObj.CenterPosition, 1.5f, .3f);

            if (!IsServer)
            {
                DeleteSpriteObj(theObj);
                theObj = null;
                return;
            }

            this.DrawingList.Remove(theObj);
            this.MovingList.Remove(theObj);
            DeSelectSpriteObj(theObj);

            theObj.DestroyedTime = 1;
            this.DestroyedList.Add(theObj);
        }

        /// <summary>
        /// Subtracts the damage, scaled by FriendlyDamageMultiplier when attacker and target share
        /// a faction, and clamps health at 0. Below StartSmokingThreshold of max health, the object
        /// smokes harder the lower its health goes. A client never kills here, leaving that to the
        /// server's DESTROY_OBJ; otherwise zero health kills, and any other result plays a hit
        /// sound.
        /// </summary>
        protected void DoDamage(SpriteObj theObj, int theDamagerId, int nDamage)
        {
            SpriteObj theDamager = GetSpriteObjByID(theDamagerId);

            if (theDamager == null || theObj.Faction != theDamager.Faction)
            {
                theObj.Health -= nDamage;
            }
            else
            {
                theObj.Health -= (int)(nDamage * GameOptions.FriendlyDamageMultiplier);
            }
            

            if (theObj.Health < 0)
            {
                theObj.Health = 0;
            }

            // For example, health 20 of 100 gives a ratio of 0.2; if that is 0.3 below the
            // threshold, SmokeAmount becomes 0.6.
            float fHealthRatio = (float)theObj.Health / (float)theObj.MaxHealth;
            if (fHealthRatio < GameConstants.StartSmokingThreshold)
            {
                theObj.SmokeAmount = (GameConstants.StartSmokingThreshold - fHealthRatio) * 2f;
                UpdateSmoking(theObj);
            }

            if (theObj.Health <= 0 && !IsClient)
            {
                Kill(theObj, theDamager);
            }
            else
            {
                if (!theObj.PlayerControlled)
                {
                    if (random.Next(2) == 0)
                    {
                        PlaySound(Sounds.hit_1, theObj.CenterPosition);
                    }
                    else
                    {
                        PlaySound(Sounds.hit_2, theObj.CenterPosition);
                    }
                }
                else
                {
                    PlaySound(Sounds.hit_1, theObj.CenterPosition);
                }
            }
        }

        

        /// <summary>
        /// Returns true if the move is legal
        /// </summary>
        /// <param name="Shot"></param>
        /// <param name="fAngle"></param>
        /// <param name="fMoveRate"></param>
        /// <returns></returns>
        protected bool DoMoveMunition(Munition Shot, float fAngle, float fMoveRate)
        {
            // On a hit, the shot is placed at the last free point before the target, stopped, and
            // its damage applied with the shooter's ID. Otherwise it advances by fMoveRate along
            // its trajectory.
            SpriteObj CollidedWith = CheckCollisionsWithProjection(Shot, Shot.FiredById, Shot.TrajectoryAngle, (int)Shot.VelocitySpeed);
            if (CollidedWith != null)
            {
                Shot.Position = this.FindCollidedPosition(Shot, CollidedWith, (int)Shot.VelocitySpeed);
                Shot.VelocitySpeed = 0;
                DoDamage(CollidedWith, Shot.FiredById, Shot.Damage);
                return false;
            }

            Shot.Position = GameUtils.CalculateNewPosition(Shot.Position, Shot.TrajectoryAngle, fMoveRate);
            return true;
        }
    #endregion KeyAndMouseCommands
    }
}
