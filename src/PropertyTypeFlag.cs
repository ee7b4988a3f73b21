using System;

/// <summary>
/// Bit flags: GameAndActor is 0x01 | 0x02 = 0x03, so test membership by masking.
/// </summary>
[Flags]
public enum PropertyTypeFlag : byte
{
    /// <summary>No properties</summary>
    None = 0x00,

    /// <summary>Game properties</summary>
    Game = 0x01,

    /// <summary>Actor (player) properties</summary>
    Actor = 0x02,

    /// <summary>Game and  Actor (player) properties</summary>
    GameAndActor = Game | Actor,
}
