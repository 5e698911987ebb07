/*
 * Holds game-wide constants: content folder prefixes, a player faction base, physics values and
 * combat multipliers.
 */
namespace BrasaNia
{    
    public static class GameConstants
    {
        /// <summary>
        /// Each is a relative folder prefix ending in a backslash, so a file name can be appended
        /// directly, as in ContentGraphics + name.
        /// </summary>
        public const string ContentAudio = "Audio\\";
        public const string ContentAudioWaves = "Audio\\Waves\\";
        public const string ContentAudioMp3s = "Audio\\Mp3s\\";
        public const string ContentFont = "Font\\";
        public const string ContentGraphics = "Graphics\\";
        public const string ContentGraphicsInterface = "Graphics\\Interface\\";
        public const string ContentGraphicsParticles = "Graphics\\Particles\\";

        public const int PlayerFactionStart = 100;

        public const int MouseWheelNotchValue = 120;
        public const int MinutesPerHour = 60;

        public const float Gravity = 0.3f;
        public const float Friction = 0.1f;
        public const int TerminalVelocity = 20;

        public const float DefaultAngle = 90;
        public const float FacingThresholdAngle = 30;
        public const float EnemyFiringRateMultiplier = 0.25f;
        public const float PlayerMunitionVelocityMultiplier = 1.2f;
        public const float EnemyMunitionTimerMultiplier = 1.2f;

        public const float StartSmokingThreshold = 0.33f;
    }

}
