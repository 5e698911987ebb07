/*
 * Holds the numeric codes the game uses in place of names: sprite frame and image indexes, network
 * message codes, and the kinds of object, gun, vehicle, move pattern, particle system and
 * waypoint. Several enums end in a MAX_ member equal to the count of the members before it, which
 * can serve as an array length or loop bound. Vehicle switches on ObjTypes, VehicleTypes and
 * GameSpriteFrames to size sprites and choose animation frames. AI_Info tags its waypoints with
 * WaypointTypes.
 */
namespace BrasaNia
{
    public enum CollisionTypes
    {
        None = 0,
        Forward = 1,
        Backward = 2,
        Impacted = 3
    };

    public enum DamageTypes
    {
        CannotAim = 0,
        CannotMove = 1,
        CannotFire = 2,
        CannotFunction = 3,
        /// <summary>
        /// The four damage kinds take 0 to 3, so MaxDamageType (4) equals their count and is not
        /// itself a damage kind.
        /// </summary>
        MaxDamageType = 4
    };

    public enum Dirs
    {
        NORTH = 0,
        SOUTH = 1,
        WEST = 2,
        EAST = 3,
        UP = 4,
        DOWN = 5,
        /// <summary>
        /// MIN_DIR shares 0 with NORTH and MAX_DIR shares 5 with DOWN, so the range 0 to 5 covers
        /// all six directions. Because the values repeat, ToString on 0 or 5 may return either
        /// name, and one switch cannot use both labels of a pair.
        /// </summary>
        MIN_DIR = 0,
        MAX_DIR = 5
    };

    /// <summary>
    /// Each value is a frame index into one Sprite, cast to int for GetFrameWidth, GetFrameHeight
    /// and Frame. The values must stay in step with that sprite's frame order. Every value is
    /// written out, so a new frame needs its own number and MAX_FRAMES must be raised to match.
    /// </summary>
    public enum GameSpriteFrames
    {
        TANK_BODY = 0,
        TANK_TREAD_1L = 1,
        TANK_TREAD_1R = 2,
        TANK_TREAD_2L = 3,
        TANK_TREAD_2R = 4,
        TANK_TREAD_3L = 5,
        TANK_TREAD_3R = 6,
        TANK_TREAD_4L = 7,
        TANK_TREAD_4R = 8,
        TERRAIN_GRASS_1 = 9,
        EVIL_TURRET_GUN_1 = 10,
        EVIL_FATBOTTOM_F1 = 11,
        EVIL_FATBOTTOM_F2 = 12,
        TANK_MUNITION_1 = 13,
        GUN_MUNITION_1 = 14,
        GUN_MUNITION_2 = 15,
        EVIL_TURRET_PLATFORM = 16,
        EVIL_TURRET_BLADE_1 = 17,
        TANK_TURRET_1 = 18,
        TANK_TURRET_1_A = 19,
        TANK_TURRET_1_B = 20,
        TANK_TURRET_1_C = 21,
        TANK_TURRET_1_D = 22,
        TANK_TURRET_1_E = 23,
        TANK_TURRET_1_F = 24,
        TANK_TURRET_1_G = 25,
        EVIL_TURRET_GUN_2 = 26,
        EVIL_TURRET_GUN_2A = 27,
        EVIL_TURRET_GUN_2B = 28,
        EVIL_TURRET_GUN_2C = 29,
        EVIL_TURRET_GUN_2D = 30,
        EVIL_TURRET_GUN_2E = 31,
        EVIL_TURRET_GUN_2F = 32,
        EVIL_TURRET_GUN_2G = 33,
        EVIL_TURRET_GUN_2H = 34,
        EVIL_BABY_CRAWLER_1A = 35,
        EVIL_BABY_CRAWLER_1B = 36,
        EVIL_BABY_CRAWLER_1C = 37,
        EVIL_BABY_CRAWLER_1D = 38,
        EVIL_BABY_CRAWLER_1E = 39,
        EVIL_ARMOR_PUP_1A = 40,
        EVIL_ARMOR_PUP_1B = 41,
        EVIL_ARMOR_PUP_1C = 42,
        EVIL_ARMOR_PUP_1D = 43,
        EVIL_TURRET_GUN_FIXED_1 = 44,
        EVIL_TURRET_GUN_FIXED_1A = 45,
        EVIL_TURRET_GUN_FIXED_1B = 46,
        EVIL_TURRET_GUN_FIXED_1C = 47,
        EVIL_TURRET_GUN_FIXED_1D = 48,
        EVIL_ARTILLERY_1 = 49,
        EVIL_TURRET_ARTILLERY_1 = 50,
        EVIL_TURRET_ARTILLERY_1A = 51,
        EVIL_TURRET_ARTILLERY_1B = 52,
        EVIL_TURRET_ARTILLERY_1C = 53,
        EVIL_TURRET_ARTILLERY_1D = 54,
        EVIL_TURRET_ARTILLERY_1E = 55,
        EVIL_TURRET_ARTILLERY_1F = 56,
        EVIL_TURRET_ARTILLERY_1G = 57,
        EVIL_TURRET_ARTILLERY_1H = 58,
        EVIL_TURRET_ARTILLERY_1I = 59,
        EVIL_TURRET_ARTILLERY_1J = 60,
        EVIL_TURRET_ARTILLERY_1K = 61,
        EVIL_TURRET_ARTILLERY_1L = 62,
        EVIL_BARRIER_1 = 63,
        FENCE_1 = 64,
        XBEAM_1 = 65,
        JEEP_F1 = 66,
        JEEP_F2 = 67,
        JEEP_TURRET = 68,
        HOVER_TANK = 69,
        FAN_1A = 70,
        FAN_1B = 71,
        FAN_1C = 72,
        FAN_1D = 73,
        FAN_1E = 74,
        FAN_1F = 75,
        EVIL_BIGBOY_BODY = 76,
        /// <summary>
        /// The BigBoy right treads come before the left ones, unlike the interleaved TANK_TREAD
        /// pairs. Vehicle reads the BigBoy left treads from 5L down to 1L.
        /// </summary>
        EVIL_BIGBOY_TREAD_1R = 77,
        EVIL_BIGBOY_TREAD_2R = 78,
        EVIL_BIGBOY_TREAD_3R = 79,
        EVIL_BIGBOY_TREAD_4R = 80,
        EVIL_BIGBOY_TREAD_5R = 81,
        EVIL_BIGBOY_TREAD_1L = 82,
        EVIL_BIGBOY_TREAD_2L = 83,
        EVIL_BIGBOY_TREAD_3L = 84,
        EVIL_BIGBOY_TREAD_4L = 85,
        EVIL_BIGBOY_TREAD_5L = 86,
        TURRET_MACHINEGUN_1 = 87,
        TURRET_FLAMETHROWER_1 = 88,
        EVIL_VIPER_1A = 89,
        EVIL_VIPER_1B = 90,
        EVIL_VIPER_1C = 91,
        EVIL_VIPER_1D = 92,
        EVIL_VIPER_1E = 93,
        EVIL_COMMROVER_F1 = 94,
        EVIL_COMMROVER_F2 = 95,
        EVIL_TURRET_THE_BUTCHER = 96,
        EVIL_TURRET_DOUBLE_CANNON = 97,
        EVIL_TURRET_DOUBLE_CANNON_A = 98,
        EVIL_TURRET_DOUBLE_CANNON_B = 99,
        EVIL_TURRET_DOUBLE_CANNON_C = 100,
        EVIL_TURRET_DOUBLE_CANNON_D = 101,
        EVIL_TURRET_DOUBLE_CANNON_E = 102,
        EVIL_TURRET_DOUBLE_CANNON_F = 103,
        EVIL_TURRET_DOUBLE_CANNON_G = 104,
        EVIL_TURRET_DOUBLE_CANNON_H = 105,
        EVIL_TURRET_DOUBLE_CANNON_I = 106,
        /// <summary>
        /// Frames run without gaps from 0 to 106, so MAX_FRAMES (107) is the frame count.
        /// </summary>
        MAX_FRAMES = 107
    };

    public enum GunTypes
    {
        None = 0,
        TankCannon = 1,
        FlakGun = 2,
        SmallCannon = 3,
        Blade = 4,
        TheButcher = 5,
        FixedShortCannon = 6,
        ArtilleryCannon = 7,
        JeepCannon = 8,
        Flamethrower = 9,
        MachineGun = 10,
        DoubleCannon = 11
    };

    public enum Images
    {
        GAME_SPRITE = 0,
        BUTTON_RESET = 1,
        BUTTON_HOST = 2,
        BUTTON_JOIN = 3,
        EXPLOSION0 = 4,
        EXPLOSION1 = 5,
        EXPLOSION2 = 6,
        EXPLOSION3 = 7,
        EXPLOSION4 = 8,
        EXPLOSION5 = 9,
        EXPLOSION6 = 10,
        EXPLOSION7 = 11,
        EXPLOSION8 = 12,
        EXPLOSION9 = 13,
        EXPLOSION10 = 14,
        BACKGROUND_1 = 15,
        BACKGROUND_2 = 16,
        BACKGROUND_3 = 17,
        BACKGROUND_SCIFI_1 = 18,
        BACKGROUND_SCIFI_2 = 19,
        BACKGROUND_SCIFI_3 = 20,
        BACKGROUND_TEST = 21,
        WATER1 = 22,
        BOULDERS = 23,
        TREE3 = 24,
        /// <summary>
        /// Images run from 0 to 24, so MAX_IMAGES (25) is their count.
        /// </summary>
        MAX_IMAGES = 25
    };

    public enum MovePatterns
    {
        Direct = 0,
        LShape = 1,
        HexCenterOnTarget = 2,
        RamTarget = 3,
        CircleCenterOnTarget = 4
    };

    /// <summary>
    /// Backed by byte, so each code fits in one byte and a value above 255 will not compile.
    /// START_MSG and END_MSG lie below the run of codes that starts at NONE.
    /// </summary>
    public enum MsgCodes : byte
    {
        START_MSG = 2,
        END_MSG = 3,
        NONE = 32,
        HELLO = 33,
        GOODBYE = 34,
        LEFT_PRESSED = 35,
        LEFT_RELEASED = 36,
        RIGHT_PRESSED = 37,
        RIGHT_RELEASED = 38,
        UP_PRESSED = 39,
        UP_RELEASED = 40,
        DOWN_PRESSED = 41,
        DOWN_RELEASED = 42,
        FIRE_PRESSED = 43,
        FIRE_RELEASED = 44,
        TURRET_ANGLE = 45,
        UPDATE_OBJ = 46,
        UPDATE_OBJ2 = 47,
        YOUR_UNIT_ID = 48,
        SERVER_UNIT_ID = 49,
        DISCONNECT = 50,
        CMD_STATE = 51,
        PING = 52,
        PING_REQUEST = 53,
        DESTROY_OBJ = 54,
        UNIT_FACTION = 55,
        SPACE_PRESSED = 56,
        SPACE_RELEASED = 57,
        WELCOME = 58,
        /// <summary>
        /// 255 is the largest value a byte can hold, so MAX_CODE marks the top of the range rather
        /// than the code after WELCOME.
        /// </summary>
        MAX_CODE = 255
    };

    /// <summary>
    /// The Vehicle constructor sets up only BattleTank, FatBottom, BabyCrawler, ArmorPup, Jeep,
    /// BigBoy, Viper and CommRover. Any other type keeps the size and tuning its base class gives
    /// it.
    /// </summary>
    public enum ObjTypes
    {
        None = 0,
        BattleTank = 1,
        HoverTank = 2,
        FatBottom = 3,
        TurretPlatform = 4,
        BabyCrawler = 5,
        ArmorPup = 6,
        Artillery = 7,
        Barrier = 8,
        Boulder = 9,
        Fence = 10,
        XBeam = 11,
        Jeep = 12,
        BigBoy = 13,
        Viper = 14,
        CommRover = 15,
        Tank_Munition_1 = 16,
        Gun_Munition_1 = 17,
        Gun_Munition_2 = 18,
        ParticleGun = 19
    };

    public enum ParticleSystems
    {
        Smoke = 0,
        Dust = 1,
        Flamethrower = 2,
        Explosion = 3
    };

    public enum Songs
    {
        SONG_1 = 0,
        SONG_2 = 1,
        SONG_3 = 2,
        SONG_4 = 3,
        SONG_5 = 4,
        /// <summary>
        /// Songs run from 0 to 4, so MAX_SONGS (5) is their count.
        /// </summary>
        MAX_SONGS = 5
    };

    public enum Sounds
    {
        explosion_1 = 0,
        cannonfire_1 = 1,
        gunfire_1 = 2,
        gunfire_2 = 3,
        gunfire_3 = 4,
        gunfire_4 = 5,
        hit_1 = 6,
        hit_2 = 7,
        hit_3 = 8,
        driving_1 = 9,
        driving_2 = 10,
        driving_3 = 11,
        hover_1 = 12,
        hover_2 = 13,
        /// <summary>
        /// Sounds run from 0 to 13, so MAX_SOUNDS (14) is their count.
        /// </summary>
        MAX_SOUNDS = 14
    };

    /// <summary>
    /// NONE has the same value, 32, as MsgCodes.NONE. The two are separate enum types, so compare
    /// them only after a cast.
    /// </summary>
    public enum ThreadMsgCodes : byte
    {
        NONE = 32,
        PING = 97
    };

    /// <summary>
    /// Vehicle animates Legged types by bouncing the track state between bounds. Tracked, Wheeled
    /// and None all take the wrapping path.
    /// </summary>
    public enum VehicleTypes
    {
        None = 0,
        Legged = 1,
        Wheeled = 2,
        Tracked = 3
    };

    /// <summary>
    /// Standard is the default type of a new Waypoint. GetCurrentWaypointType returns None when no
    /// waypoint exists, and AddCollisionWaypoint creates CollisionAvoidance entries.
    /// </summary>
    public enum WaypointTypes
    {
        None = 0,
        Standard = 1,
        Commanded = 2,
        Patrol = 3,
        Target = 4,
        CollisionAvoidance = 5
    };
}
