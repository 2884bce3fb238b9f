// Stand-in for Celeste's own types that TrollRoom uses: map data, the session, the level, the player, spikes and triggers.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste;

// one entity of a map, as the map file holds it
public class EntityData
{
    public string Name;
    public Vector2 Position;
    public Dictionary<string, object> Values;

    public int Int(string key, int defaultValue = 0) => Values != null && Values.TryGetValue(key, out var value) ? Convert.ToInt32(value) : defaultValue;
}

public class Session
{
    public bool StartedFromBeginning;
}

public class Level : Scene
{
    public Session Session = new();
    public bool InSpace;
    public Rectangle Bounds;

    public bool IsInBounds(Vector2 position, float pad) =>
        position.X >= Bounds.Left - pad && position.X <= Bounds.Right + pad && position.Y >= Bounds.Top - pad && position.Y <= Bounds.Bottom + pad;
}

// a plain 8x11 hitbox standing on its position
public class Player : Entity
{
    public Player(Vector2 position)
    {
        Position = position;
    }

    public float Bottom => Y;
    public Vector2 Center => new(X, Y - 5.5f);
}

public class Spikes : Entity
{
    /// <summary>
    /// This builds no hitbox, unlike Celeste's Spikes, which sizes one from the map data.
    /// </summary>
    public Spikes(EntityData data, Vector2 offset) : base(data, offset)
    {
    }
}

public class Trigger : Entity
{
    public Trigger(EntityData data, Vector2 offset) : base(data, offset)
    {
    }
}
