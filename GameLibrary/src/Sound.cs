/*
 * Wraps one XACT Cue with a 2D emitter position and an optional listener. Play applies 3D
 * positioning when a listener was given and then starts the cue. SetCue and Play(Cue) dispose the
 * current cue before replacing it. Stop and ForceStop halt it immediately and dispose it, after
 * which Play returns false until another cue is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace GameLibrary
{
    public class Sound
    {
        public Cue cue;
        AudioEmitter audioEmitter;
        AudioListener audioListener;

        public Sound()
        {
            Initialize(null, Vector2.Zero, null);
        }
        public Sound(Cue newCue)
        {
            Initialize(newCue, Vector2.Zero, null);
        }
        public Sound(AudioListener listener)
        {
            Initialize(null, Vector2.Zero, listener);
        }
        public Sound(Cue newCue, AudioListener listener)
        {
            Initialize(newCue, Vector2.Zero, listener);
        }
        public Sound(Cue newCue, Vector2 EmitterPosition, AudioListener listener)
        {
            Initialize(newCue, EmitterPosition, listener);
        }
        private void Initialize(Cue newCue, Vector2 EmitterPosition, AudioListener listener)
        {
            cue = newCue;
            audioEmitter = new AudioEmitter();
            // The Position assignment below replaces this whole vector with one whose Z is 0, so
            // the emitter sits on the Z = 0 plane.
            audioEmitter.Position = Vector3.Backward;
            audioListener = listener;
            Position = EmitterPosition;
        }

        /// <summary>
        /// Maps onto the emitter's X and Y only; the getter drops Z and the setter writes Z as 0.
        /// </summary>
        public Vector2 Position
        {
            get
            { 
                Vector2 posToReturn = Vector2.Zero;
                posToReturn.X = audioEmitter.Position.X;
                posToReturn.Y = audioEmitter.Position.Y;
                return posToReturn;
            }
            set
            {
                Vector3 Pos3D = Vector3.Zero;
                Pos3D.X = value.X;
                Pos3D.Y = value.Y;
                audioEmitter.Position = Pos3D;
            }
        }

        public void SetCue(Cue newCue)
        {
            if (cue != null)
            {
                cue.Dispose();
            }
            cue = newCue;
        }

        public void Dispose()
        {
            if (cue != null)
            {
                cue.Dispose();
            }
            cue = null;
        }

        public bool Play()
        {
            if (cue != null)
            {
                // Without a listener the cue plays with no 3D positioning, so a value set through
                // Position has no audible effect.
                if (audioListener != null && audioEmitter != null)
                {
                    cue.Apply3D(audioListener, audioEmitter);
                }
                cue.Play();
                return true;
            }
            return false;
        }

        public bool Play(Vector2 SoundOriginPos)
        {
            Position = SoundOriginPos;
            return Play();
        }

        public bool Play(Cue newCue)
        {
            SetCue(newCue);
            return Play();
        }

        /// <summary>
        /// Sets the position before Play(Cue), which swaps cues and then plays, so the new cue is
        /// already positioned when it first plays.
        /// </summary>
        public bool Play(Cue newCue, Vector2 SoundOriginPos)
        {
            Position = SoundOriginPos;
            return Play(newCue);
        }

        public bool Stop()
        {
            if (cue == null)
                return false;

            cue.Stop(AudioStopOptions.Immediate);
            Dispose();

            return true;
        }

        public void ForceStop()
        {
            if (cue == null)
                return;

            cue.Stop(AudioStopOptions.Immediate);
            Dispose();
        }

        public bool Update()
        {
            return true;
        }
    }
}
