/*
 * Declares round and player phases, plus two inspector-serializable groupings: a trail with
 * particle effect, and a material list.
 */
using UnityEngine;

public enum RoundState
{
    PREPARE,
    INNING,
    GAME_BOT,
    GAME_PLAYER,
    END_ROUND,
    PAUSE,
    END_GAME
}

public enum PlayerState
{
    IDLE,
    INNING,
    MOVE,
    RUN_TO_POINT,
    PUNCH,
    DEACTIVATE
}

[System.Serializable]
public struct ObjectsArray
{
    public TrailRenderer trail;
    public ParticleSystem particle;
}

[System.Serializable]
public struct MaterialsArray
{
    public Material[] materials;
}
