/*
 * Tests TrollRoom by building a 520x184 Level on the stubbed scene, adding a player, spikes told
 * apart by MAPPERWASHERE_ID, jump-throughs and the TrollRoom entity, and then stepping Update at
 * 60 frames a second. Room, Run and Find share that setup. Room also sets Engine.DeltaTime, which
 * every Coroutine, Tween and Shaker reads. Each test checks positions and collidability after a
 * set number of frames, and each new Run continues from where the level was left.
 */
using System;
using System.Linq;
using Celeste.Mod.MaxHelpingHand.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;

namespace Celeste.Mod.Leviathan100trap3GuestRoom.Tests;

public class TrollRoomTests
{
    // spikes 11 to 16 out of order, so that the sequence has to sort them
    private static readonly int[] AllSpikes = [1, 6, 6, 9, 13, 11, 16, 12, 15, 14, 21, 22, 31, 32, 33, 34, 35, 36, 37, 86];

    /// <summary>
    /// Builds map data with no Name and a single MAPPERWASHERE_ID value; each entity keeps it as
    /// SourceData, which is how Find tells entities apart later.
    /// </summary>
    private static EntityData Data(int id, float x, float y) => new() { Position = new(x, y), Values = new() { ["MAPPERWASHERE_ID"] = id } };

    // a 520x184 room as the map loader builds it: the player on the ground, spikes at (4 * id, 176), the jump-throughs and the trap
    private static Level Room(bool fromBeginning, int[] spikeIds)
    {
        var level = new Level { Bounds = new Rectangle(0, 0, 520, 184) };
        level.Session.StartedFromBeginning = fromBeginning;
        level.Add(new Player(new Vector2(40, 176)));
        foreach (var id in spikeIds)
        {
            // A spike with id n starts on the floor at x = 4n, e.g. id 9 at (36, 176) and id 86 at
            // (344, 176), so any other position seen later comes from TrollRoom moving it.
            level.Add(new Spikes(Data(id, 4 * id, 176), Vector2.Zero));
        }
        // The jump-throughs reuse ids 21 and 22, which also name spikes; Find keeps them apart by
        // the type list it searches.
        level.Add(new SidewaysJumpThru(Data(21, 480, 96), Vector2.Zero));
        level.Add(new SidewaysJumpThru(Data(22, 480, 144), Vector2.Zero));
        level.Add(new UpsideDownJumpThru(Data(10, 240, 120), Vector2.Zero));
        level.Add(new TrollRoom(Data(0, 0, 0), Vector2.Zero));
        Engine.DeltaTime = 1f / 60;
        return level;
    }

    private static void Run(Level level, float seconds)
    {
        // The frame count is seconds times 60, rounded, e.g. 3.5 s gives 210 frames and .1 s gives
        // 6.
        for (var frame = 0; frame < Math.Round(seconds * 60); frame++)
        {
            level.Update();
        }
    }

    /// <summary>
    /// Searches only the Tracker list for the given type; an id missing from that list gives null,
    /// and a type with nothing tracked throws from the dictionary lookup.
    /// </summary>
    private static Entity Find(Level level, Type type, int id) => level.Tracker.Entities[type].Find(e => e.SourceData.Int("MAPPERWASHERE_ID") == id);

    private static Entity Spike(Level level, int id) => Find(level, typeof(Spikes), id);

    [Fact]
    public void FirstFrameSetsTheTrapsUp()
    {
        var level = Room(false, AllSpikes);
        level.Update();

        Assert.False(Spike(level, 1).Collidable);
        Assert.All(level.Tracker.Entities[typeof(Spikes)].FindAll(s => s.SourceData.Int("MAPPERWASHERE_ID") == 6), s => Assert.False(s.Collidable));
        // Expected places for spikes 11 to 16 in id order; AllSpikes adds them as 13, 11, 16, 12,
        // 15, 14, so matching 11 + i to index i checks that placement follows id order, not add
        // order.
        Vector2[] rightWall = [new(312, 88), new(320, 96), new(328, 104), new(440, 80), new(488, 104), new(416, 80)];
        for (var i = 0; i < rightWall.Length; i++)
        {
            Assert.Equal(rightWall[i], Spike(level, 11 + i).Position);
            Assert.False(Spike(level, 11 + i).Collidable);
        }
        Assert.Equal(new Vector2(376, -16), Spike(level, 31).Position);
        Assert.Equal(new Vector2(312, 112), Spike(level, 86).Position);
        Assert.Equal(96, Spike(level, 21).Y);
        Assert.Equal(144, Spike(level, 22).Y);
    }

    [Fact]
    public void RoomsWithATwoSpikeRightWallOrNoSpike9RunTheWholeSequence()
    {
        // With only spikes 11 and 12 on the right wall they take (456, 72) and (416, 80) instead
        // of the six-spike places; the 8 s run passes as long as it throws nothing.
        var twoSpikeWall = Room(true, [1, 6, 6, 9, 11, 12, 21, 22, 31, 86]);
        twoSpikeWall.Update();
        Assert.Equal(new Vector2(456, 72), Spike(twoSpikeWall, 11).Position);
        Assert.Equal(new Vector2(416, 80), Spike(twoSpikeWall, 12).Position);
        Run(twoSpikeWall, 8);

        // The same full run without spike 9, again passing as long as it finishes.
        Run(Room(true, AllSpikes.Where(id => id != 9).ToArray()), 8);
    }

    [Fact]
    public void TheCutsceneMovesTheMiddleWallTheGroundAndTheRightWall()
    {
        var level = Room(false, AllSpikes);
        Run(level, 3.5f);
        // The x of spike 21 at 3.5 s is the reference for the 300 px it must have moved left by 8
        // s.
        var flightStop = Spike(level, 21).X;
        Run(level, 4.5f);

        // Spike 31 ends on the floor line after starting at y -16, while 32 to 37 keep x = 4 * id
        // and drop 100 px, from 176 to 276, below the 184 px room.
        Assert.Equal(176, Spike(level, 31).Y);
        for (var id = 32; id <= 37; id++)
        {
            Assert.Equal(new Vector2(4 * id, 276), Spike(level, id).Position);
        }
        // The upside-down jump-through with id 10 goes from y 120 to 268, 148 px lower.
        Assert.Equal(268, Find(level, typeof(UpsideDownJumpThru), 10).Y);
        Assert.Equal(328, Spike(level, 11).X);
        Assert.Equal(flightStop - 300, Spike(level, 21).X);
    }

    [Theory]
    [InlineData(true, 120f)]
    [InlineData(false, 176f)]
    public void OnlyFromTheBeginningSpike9KeepsAtThePlayersFeet(bool fromBeginning, float spikeY)
    {
        var level = Room(fromBeginning, AllSpikes);
        Run(level, .1f);
        // The player moves after 6 frames; in the next 6, spike 9 either follows the feet (Bottom
        // is Y, so y 120) without colliding, or stays at 176 and collides.
        level.Tracker.GetEntity<Player>().Position = new Vector2(100, 120);
        Run(level, .1f);

        Assert.Equal(spikeY, Spike(level, 9).Y);
        Assert.Equal(!fromBeginning, Spike(level, 9).Collidable);
    }

    [Fact]
    public void RightWallSpikesShakeThenFlyAtThePlayerUntilOutOfTheRoom()
    {
        var level = Room(false, AllSpikes);
        var spike = Spike(level, 21);
        level.Update();
        // The position after the first frame is the point that the shake and the flight are
        // measured from.
        var place = spike.Position;
        var shook = false;
        for (var frame = 0; frame < 30; frame++)
        {
            level.Update();
            shook |= spike.Position != place;
            // A one-pixel offset on both axes is about 1.41 px, so 1.5 px admits every shake
            // offset.
            Assert.InRange(Vector2.Distance(spike.Position, place), 0, 1.5f);
        }
        Assert.True(shook);

        Run(level, .3f);
        var heading = Vector2.Normalize(spike.Position - place);
        // The player's Center is (40, 170.5), so the spike's unit heading must lie within .1 of
        // the direction from place to there.
        Assert.InRange(Vector2.Distance(heading, Vector2.Normalize(level.Tracker.GetEntity<Player>().Center - place)), 0, .1f);

        Run(level, 2.5f);
        var stop = spike.Position;
        // The spike stops just outside the room, past 16 px of padding but within 18, and the next
        // .3 s leave it where it is.
        Assert.False(level.IsInBounds(stop, 16));
        Assert.True(level.IsInBounds(stop, 18));
        Run(level, .3f);
        Assert.Equal(stop, spike.Position);
    }

    [Fact]
    public void FallDrops240PxPerDurationUntilOutOfTheRoom()
    {
        var level = new Level { Bounds = new Rectangle(0, 0, 520, 184) };
        var spikes = new Spikes(Data(40, 100, 20), Vector2.Zero);
        level.Add(spikes);
        // A fresh TrollRoom that is never added to the level provides Fall, and the Coroutine runs
        // on the spikes themselves.
        spikes.Add(new Coroutine(new TrollRoom(Data(0, 0, 0), Vector2.Zero).Fall(spikes, 2f)));
        Engine.DeltaTime = 1f / 60;

        Run(level, .5f);
        // 60 px below the start at y 20 after .5 s of a 2 s duration, a quarter of the 240 px.
        Assert.Equal(80, spikes.Y, .01f);
        Run(level, 2);
        // Falling stops between 8 and 10 px past the room's edge.
        Assert.False(level.IsInBounds(spikes.Position, 8));
        Assert.True(level.IsInBounds(spikes.Position, 10));
    }
}
