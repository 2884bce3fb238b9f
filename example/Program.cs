// Plays the host's part: loads the module as Everest does, builds a room from a text file as Celeste builds a map's room, and runs it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.Entities;
using Celeste.Mod.Leviathan100trap3GuestRoom;
using Celeste.Mod.MaxHelpingHand.Entities;
using Microsoft.Xna.Framework;
using Monocle;

var module = new Leviathan100trap3GuestRoomModule();
// As the host would, the three objects are made from the module's declared types before Load, so
// the static Settings, Session and SaveData printed below have values.
module._Settings = (EverestModuleSettings)Activator.CreateInstance(module.SettingsType);
module._Session = (EverestModuleSession)Activator.CreateInstance(module.SessionType);
module._SaveData = (EverestModuleSaveData)Activator.CreateInstance(module.SaveDataType);
module.Load();
Console.WriteLine($"module loaded: {Leviathan100trap3GuestRoomModule.Settings.GetType().Name}, {Leviathan100trap3GuestRoomModule.Session.GetType().Name}, {Leviathan100trap3GuestRoomModule.SaveData.GetType().Name}");

// the mod's entities by the map names that their [CustomEntity] attributes give
var customEntities = typeof(Leviathan100trap3GuestRoomModule).Assembly.GetTypes()
    .SelectMany(type => (type.GetCustomAttribute<CustomEntityAttribute>()?.IDs ?? []).Select(id => (id, type)))
    .ToDictionary(entry => entry.id, entry => entry.type);

// args[0] is a room file: its first line gives the width and height as the second and third
// fields, and each later non-empty line gives one entity as name, x, y and an optional id.
var lines = File.ReadAllLines(args[0]);
var size = lines[0].Split(' ');
var level = new Level { Bounds = new Rectangle(0, 0, int.Parse(size[1]), int.Parse(size[2])) };
// Passing --from-beginning anywhere among the arguments marks the session as started from the
// beginning.
level.Session.StartedFromBeginning = args.Contains("--from-beginning");
foreach (var fields in lines.Skip(1).Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(fields => fields.Length > 0))
{
    var data = new EntityData { Name = fields[0], Position = new Vector2(float.Parse(fields[1]), float.Parse(fields[2])), Values = new() };
    if (fields.Length > 3)
    {
        data.Values["MAPPERWASHERE_ID"] = int.Parse(fields[3]);
    }
    // Celeste's own entities are built directly; any other name must be a CustomEntity ID of the
    // mod, or the dictionary lookup throws.
    level.Add(data.Name switch
    {
        "player" => new Player(data.Position),
        "spikesUp" or "spikesDown" or "spikesLeft" or "spikesRight" => new Spikes(data, Vector2.Zero),
        "MaxHelpingHand/SidewaysJumpThru" => new SidewaysJumpThru(data, Vector2.Zero),
        "MaxHelpingHand/UpsideDownJumpThru" => new UpsideDownJumpThru(data, Vector2.Zero),
        _ => (Entity)Activator.CreateInstance(customEntities[data.Name], data, Vector2.Zero),
    });
}

// 8 s at 60 frames a second, printed after the first frame and every half second after
Engine.DeltaTime = 1f / 60;
for (var frame = 1; frame <= 480; frame++)
{
    level.Update();
    // True on frames 1, 31, 61 and so on to 451, so there are 16 reports, at 0.02 s, 0.52 s and
    // onward.
    if (frame % 30 == 1)
    {
        // The list filed under Entity holds every added entity, filtered here to spikes and
        // jump-throughs.
        foreach (var entity in level.Tracker.Entities[typeof(Entity)].Where(e => e is Spikes or SidewaysJumpThru or UpsideDownJumpThru))
        {
            // The id prints as -1 for an entity whose line had no fourth field.
            Console.WriteLine($"{frame / 60f:0.00}s {entity.SourceData.Name} {entity.SourceData.Int("MAPPERWASHERE_ID", -1)} ({Math.Round(entity.X)}, {Math.Round(entity.Y)}) {(entity.Collidable ? "collidable" : "not collidable")}");
        }
    }
}
module.Unload();
