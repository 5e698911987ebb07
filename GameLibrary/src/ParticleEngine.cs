/*
 * Emits and ages particles around an emitter point. The constructors set an optional shape and
 * then call Initialize, which stores the location and textures and creates the particle list and
 * Random. Each Update adds GenerationInterval to a timer, spawns one particle for each whole unit
 * in it, then updates every particle and removes those whose TTL has reached zero or below. New
 * particles get random textures, velocity, spin, size and lifetime from the public tuning fields.
 * Only the Circle shape moves the spawn point; Point and Rectangle spawn at the center. Draw hands
 * each particle the SpriteBatch, with or without an offset.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace GameLibrary
{
    /// <summary>
    /// Point is 0, so an engine built with only a location keeps the Point shape.
    /// </summary>
    public enum EmitterShapes : int {
        Point = 0,
        Circle = 1,
        Rectangle = 2 
    }
    public class ParticleEngine
    {
        private Random random;
        public Vector2 EmitterCenterLocation = Vector2.Zero;
        public Vector2 EmitterSize = Vector2.Zero; // with, height
        public EmitterShapes EmitterShape; 
        public int EmitterRadius;// for Circle
        public float EmitterRotationAngle; // for Rectangle

        /// <summary>
        /// Update and Draw both depend on Initialize having created this list.
        /// </summary>
        private List<Particle> particles;
        private List<Texture2D> textures;
        
        public int ParticleCount
        {
            get
            {
                return particles.Count;
            }
        }
        /// <summary>
        /// Particles spawned per update on average; for example 2.5 spawns 3, 3, 2, 3, 2 and so on
        /// as the half units carry over.
        /// </summary>
        public float GenerationInterval = 1;
        /// <summary>
        /// Because the timer starts at 1, the first Update spawns at least one particle; with an
        /// interval of 0.25 it reaches 1.25, spawns one and keeps 0.25.
        /// </summary>
        private float GenerationTimer = 1;

        /// <summary>
        /// Color is a struct passed by value, so changing this field only affects particles spawned
        /// later.
        /// </summary>
        public Color color = new Color(150, 150, 150);

        public float AngularVelocityFactor = .1f;

        /// <summary>
        /// Each velocity component is random within plus or minus its factor, and BaseVelocity is
        /// then added.
        /// </summary>
        public float VelocityXFactor = 1;
        public float VelocityYFactor = 1;
        
        public Vector2 BaseVelocity = Vector2.Zero;

        /// <summary>
        /// This value times the range random number will be the size factor
        /// </summary>
        public float SizeFactor = .1f;
        /// <summary>
        /// SizeMax is exclusive in Random.Next, so the defaults give sizes 0.1 to 0.9 in steps of
        /// 0.1.
        /// </summary>
        public int SizeMin = 1;// these are the random number ranges
        public int SizeMax = 10;

        /// <summary>
        /// TTL is a random time between TTLMin and TTLMax for each particle
        /// </summary>
        public int TimeToLiveBase = 20;
        /// <summary>
        /// Lifetime is TimeToLiveBase + Random.Next(TimeToLiveVariable), so the defaults give 20 to
        /// 39 updates; a value of 0 adds nothing.
        /// </summary>
        public int TimeToLiveVariable = 20;

        public ParticleEngine(List<Texture2D> Textures, Vector2 Location)
        {
            this.Initialize(Textures, Location);
        }

        /// <summary>
        /// Initialize does not touch the shape fields, so the shape set here stays in place.
        /// </summary>
        public ParticleEngine(List<Texture2D> Textures, Vector2 Location, Vector2 RectangleSize, float RotationAngle)
        {
            this.MakeEmitterRectangle(RectangleSize, RotationAngle);
            this.Initialize(Textures, Location);
        }

        public ParticleEngine(List<Texture2D> Textures, Vector2 Location, int CircleRadius)
        {
            this.MakeEmitterCircle(CircleRadius);
            this.Initialize(Textures, Location);
        }

        /// <summary>
        /// Calling this again drops all live particles and starts a new Random.
        /// </summary>
        public void Initialize(List<Texture2D> Textures, Vector2 Location)
        {
            this.EmitterCenterLocation = Location;
            this.textures = Textures;
            this.particles = new List<Particle>();
            this.random = new Random();
        }

        public void MakeEmitterCircle(int CircleRadius)
        {
            this.EmitterShape = EmitterShapes.Circle;
            this.EmitterRadius = CircleRadius;
        }

        public void MakeEmitterRectangle(Vector2 RectangleSize, float RotationAngle)
        {
            this.EmitterShape = EmitterShapes.Rectangle;
            this.EmitterSize = RectangleSize;
            this.EmitterRotationAngle = RotationAngle;
        }

        public void Update()
        {
            this.GenerationTimer += this.GenerationInterval;
            // Example: interval 0.25 goes .25, .5, .75, 1.0, so one particle is spawned every
            // fourth update.
            if (this.GenerationTimer >= 1)
            {
                // The cast truncates the fraction, and only the whole particles spawned are taken
                // off, so the leftover carries over.
                int num = (int)this.GenerationTimer; // if it's more than 1, make multiple particles per frame
                this.GenerationTimer -= num;
                for (int i = 0; i < num; i++)
                {
                    particles.Add(GenerateNewParticle());
                }
            }
            
            // Removing an item shifts the next one into this slot, so the index is stepped back to
            // update it on the next pass instead of skipping it.
            for (int particle = 0; particle < particles.Count; particle++)
            {
                particles[particle].Update();
                if (particles[particle].TTL <= 0)
                {
                    particles.RemoveAt(particle);
                    particle--;
                }
            }
        }
        
        private Particle GenerateNewParticle()
        {
            // Textures must not be empty; Random.Next(0) returns 0, and indexing an empty list
            // throws.
            Texture2D texture = textures[random.Next(textures.Count)];
            Vector2 position = this.EmitterCenterLocation;
            if (this.EmitterShape == EmitterShapes.Circle)
            {
                // Angle is a whole degree from 0 to 358 and distance runs from 0 to EmitterRadius
                // - 1; with a radius of 0, Next(0, 0) returns 0.
                int nDegree = random.Next(0, 359);
                int nRadius = random.Next(0, this.EmitterRadius);

                position = GameUtils.CalculateNewPosition(position, nDegree, nRadius);
            }

            // NextDouble() * 2 - 1 maps the range [0, 1) onto [-1, 1) before scaling.
            Vector2 velocity = new Vector2(this.VelocityXFactor * (float)(random.NextDouble() * 2 - 1), this.VelocityYFactor * (float)(random.NextDouble() * 2 - 1));
            velocity = velocity + this.BaseVelocity;

            // Every particle starts unrotated and spins at a random rate within plus or minus
            // AngularVelocityFactor.
            float angle = 0;
            float angularVelocity = AngularVelocityFactor * (float)(random.NextDouble() * 2 - 1);
            
            float size = this.SizeFactor * random.Next(this.SizeMin, this.SizeMax);
            int ttl = this.TimeToLiveBase + random.Next(this.TimeToLiveVariable);
            return new Particle(texture, position, velocity, angle, angularVelocity, color, size, ttl);
        }
        
        /// <summary>
        /// The offset is passed to each particle, for example to shift them all by a camera
        /// position.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 OffsetDrawPosition) {
            for (int index = 0; index < particles.Count; index++)
            {
                particles[index].Draw(spriteBatch,OffsetDrawPosition);
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            for (int index = 0; index < particles.Count; index++)
            {
                particles[index].Draw(spriteBatch);
            }
        }
    }
}
