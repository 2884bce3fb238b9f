// Stand-in for Monocle, Celeste's engine: entities, components, scenes and the helpers that TrollRoom calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Celeste;
using Microsoft.Xna.Framework;

namespace Monocle;

public static class Engine
{
    // the seconds of the current frame, set by the host's loop
    public static float DeltaTime;
}

public class Entity
{
    public Vector2 Position;
    public bool Collidable = true;
    public Scene Scene;
    public EntityData SourceData;
    private readonly List<Component> components = new();

    public Entity()
    {
    }

    public Entity(EntityData data, Vector2 offset)
    {
        SourceData = data;
        Position = data.Position + offset;
    }

    public float X { get => Position.X; set => Position.X = value; }
    public float Y { get => Position.Y; set => Position.Y = value; }

    public void Add(Component component)
    {
        component.Entity = this;
        components.Add(component);
    }

    public void Remove(Component component) => components.Remove(component);

    public virtual void Added(Scene scene) => Scene = scene;

    // runs the active components that this entity holds; one added to another entity since runs there
    public virtual void Update()
    {
        foreach (var component in components.ToArray())
        {
            if (component.Active && component.Entity == this)
            {
                component.Update();
            }
        }
    }

    public T SceneAs<T>() where T : Scene => Scene as T;
}

public class Component
{
    public bool Active = true;
    public Entity Entity;

    public virtual void Update()
    {
    }

    public void RemoveSelf() => Entity?.Remove(this);
}

public class Scene
{
    public Tracker Tracker = new();
    private readonly List<Entity> entities = new();
    // holds the components that are added to the scene itself
    private readonly Entity helper = new();

    /// <summary>
    /// Adds, tracks and calls Added at once, so the Tracker finds the entity on the same frame; in
    /// Monocle the entity waits in a pending list until the scene next updates its lists.
    /// </summary>
    public void Add(Entity entity)
    {
        entities.Add(entity);
        Tracker.Track(entity);
        entity.Added(this);
    }

    public void Add(Component component) => helper.Add(component);

    // one frame
    public void Update()
    {
        foreach (var entity in entities.ToArray())
        {
            entity.Update();
        }
        helper.Update();
    }
}

public class Tracker
{
    // each entity under its own type and its base types
    public Dictionary<Type, List<Entity>> Entities = new();

    public void Track(Entity entity)
    {
        // Files the entity under every type up to and including Entity, whereas Monocle's Tracker
        // keeps lists only for types marked Tracked.
        for (var type = entity.GetType(); type != typeof(object); type = type.BaseType)
        {
            if (!Entities.TryGetValue(type, out var list))
            {
                Entities[type] = list = new();
            }
            list.Add(entity);
        }
    }

    public T GetEntity<T>() where T : Entity => Entities.TryGetValue(typeof(T), out var list) && list.Count > 0 ? (T)list[0] : null;
}

public class Coroutine : Component
{
    private readonly IEnumerator routine;
    private readonly bool removeOnComplete;
    private float wait;

    public Coroutine(IEnumerator routine, bool removeOnComplete = true)
    {
        this.routine = routine;
        this.removeOnComplete = removeOnComplete;
    }

    // null waits a frame, a float that many seconds
    public override void Update()
    {
        if ((wait -= Engine.DeltaTime) > 0)
        {
            return;
        }
        if (routine.MoveNext())
        {
            // Any yielded value other than a float waits one frame here, while Monocle's Coroutine
            // runs a yielded IEnumerator as a nested routine before resuming.
            wait = routine.Current is float seconds ? seconds : 0;
        }
        else if (removeOnComplete)
        {
            RemoveSelf();
        }
    }
}

public class Tween : Component
{
    public enum TweenMode
    {
        Oneshot
    }

    public Action<Tween> OnStart;
    public Action<Tween> OnUpdate;
    public float Eased;
    private Ease.Easer easer;
    private float duration;
    private float time;

    public static Tween Create(TweenMode mode, Ease.Easer easer, float duration, bool start = false)
    {
        var tween = new Tween { easer = easer, duration = duration, Active = false };
        if (start)
        {
            tween.Start();
        }
        return tween;
    }

    public void Start()
    {
        time = 0;
        Active = true;
        OnStart?.Invoke(this);
    }

    public override void Update()
    {
        time = Math.Min(time + Engine.DeltaTime, duration);
        Eased = easer(time / duration);
        OnUpdate?.Invoke(this);
        if (time >= duration)
        {
            RemoveSelf();
        }
    }
}

public static class Ease
{
    public delegate float Easer(float t);

    public static readonly Easer CubeIn = t => t * t * t;
    public static readonly Easer CubeOut = t => 1 - CubeIn(1 - t);
    public static readonly Easer BackOut = t => 1 - BackIn(1 - t);
    public static readonly Easer BackInOut = t => t < .5f ? BackIn(2 * t) / 2 : 1 - BackIn(2 - 2 * t) / 2;

    // eases in past 0 before rising to 1
    private static float BackIn(float t) => t * t * (2.70158f * t - 1.70158f);
}

public static class Calc
{
    public static float LerpClamp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
}

public class Shaker : Component
{
    public bool On;
    private readonly Action<Vector2> onShake;
    private float timer;
    private bool removeOnFinish;

    public Shaker(bool on, Action<Vector2> onShake)
    {
        On = on;
        this.onShake = onShake;
    }

    public Shaker ShakeFor(float seconds, bool removeOnFinish)
    {
        On = true;
        timer = seconds;
        this.removeOnFinish = removeOnFinish;
        return this;
    }

    // small random offsets while on, then Vector2.Zero when the time is up
    public override void Update()
    {
        if (!On)
        {
            return;
        }
        if ((timer -= Engine.DeltaTime) > 0)
        {
            onShake(new Vector2(Random.Shared.Next(-1, 2), Random.Shared.Next(-1, 2)));
            return;
        }
        On = false;
        onShake(Vector2.Zero);
        if (removeOnFinish)
        {
            RemoveSelf();
        }
    }
}
