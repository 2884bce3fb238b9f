/*
 * A trigger that, once added to a level, runs a one-shot staged sequence on the room's spikes and
 * jump-throughs. It finds each entity by the integer "MAPPERWASHERE_ID" in its map data, then
 * places some of them and turns off their collision straight away. After timed waits it attaches
 * Tweens that move the entities. Each Tween's callback captures start positions taken when that
 * Tween is built, so where an entity sits at that moment sets its path. Small helper coroutines
 * move single spikes every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using Celeste.Mod.MaxHelpingHand.Entities;

namespace Celeste.Mod.Leviathan100trap3GuestRoom;

[CustomEntity("ExampleMapper/Leviathan/TrollRoom")]
public class TrollRoom : Trigger
{
    public TrollRoom(EntityData data, Vector2 offset) : base(data, offset)
    {
    }

    public override void Added(Scene scene)
    {
        base.Added(scene);
        // The sequence is tied to the trigger itself rather than to player contact, so it starts
        // on the trigger's first update after being added.
        Add(new Coroutine(TheSequence(scene as Level), true));
    }

    /// <summary>
    /// Never finishes by itself: every frame it snaps the spike's Y to the player's bottom edge and
    /// leaves X alone.
    /// </summary>
    public IEnumerator KeepSpikeAtMadelineLevel(Player player, Spikes spikes)
    {
        while (true)
        {
            spikes.Position.Y = player.Bottom;

            yield return null;
        }
    }

    /// <summary>
    /// With delay 0.6 the spike shakes around pos, waits 0.3s, is reset to pos, then waits 0.3s
    /// more. It launches at 0.6s, aiming at where the player's centre is at that moment.
    /// </summary>
    public IEnumerator FlyAtPlayer(Player player, Spikes spikes, float delay)
    {
        Vector2 pos = spikes.Position;

        var shaker = new Shaker(false, (Vector2 v) =>
        {
            spikes.Position = pos + v;
        }
        );
        spikes.Add(shaker.ShakeFor(delay, true));
        yield return delay - .3f;
        spikes.Position = pos;

        yield return .3f;
        // The direction is the full offset to the player and is taken only once, so the spike
        // covers that distance in one second and then keeps flying in a straight line.
        Vector2 dir = player.Center - spikes.Position;
        // Movement stops once the spike leaves the level bounds, with 16 pixels of padding.
        while (spikes?.SceneAs<Level>().IsInBounds(spikes.Position, 16f) == true)
        {
            spikes.Position += dir * Engine.DeltaTime;
            yield return null;
        }
    }

    public IEnumerator Fall(Spikes spikes, float duration = 2f)
    {
        while (spikes.SceneAs<Level>().IsInBounds(spikes.Position, 8f))
        {
            // Speed is 240/duration pixels per second, so the default of 2 gives 120 px/s, until
            // the spike is more than 8 pixels outside the bounds.
            spikes.Position.Y += 240f / duration * Engine.DeltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Everything before the first yield runs in one frame and lays out the room; the timed part
    /// follows.
    /// </summary>
    public IEnumerator TheSequence(Level level)
    {
        #region bottom wall
        //centre : (24,8) unit size: 16
        var allSpikes = level.Tracker.Entities[typeof(Spikes)].Select(x => x as Spikes).ToList();

        // The smiley spike only follows the player when the session started from the beginning of
        // the level.
        bool postLevel2Bug = level.Session.StartedFromBeginning;

        var bottomWallExtraMover = level.Tracker.Entities[typeof(Spikes)].Find(x => x.SourceData.Int("MAPPERWASHERE_ID", -1) == 9) as Spikes;
        // The pattern test also covers a null result from the as-cast.
        if (bottomWallExtraMover is Spikes spikes && postLevel2Bug)
        {
            spikes.Collidable = false;
            //smiley
            level.Add(new Coroutine(KeepSpikeAtMadelineLevel(level.Tracker.GetEntity<Player>(), spikes), true));
        }
        #endregion

        #region left wall
        //centre : 40+8  = 48 
        // unit = 16
        var leftSpikes = allSpikes.FindAll(s => s.SourceData.Int("MAPPERWASHERE_ID", -1) == 6);

        var leftSpikesMover = leftSpikes.Find(s => s.SourceData.Int("MAPPERWASHERE_ID", -1) == 9);


        if (leftSpikesMover is not null)
        {
            if (level.InSpace)
            {
                // In space, Y becomes 164 + 16 = 180; otherwise the spike just shifts down 16.
                leftSpikesMover.Position.Y = 164;
            }
            leftSpikesMover.Position.Y += 16;
        }
        // Turns off collision for the first two spikes in leftSpikes.
        for (int i = 0; i < 2; i++)
        {
            if (leftSpikes[i] is Spikes spike)
            {
                spike.Collidable = false;
            }
        }
        #endregion

        #region right wall
        var sidewaysjumpthrusR = level.Tracker.Entities[typeof(SidewaysJumpThru)].FindAll(e => e is SidewaysJumpThru).ConvertAll(e => e as SidewaysJumpThru);
        var rightSpikeTop = allSpikes.Find(x => x.SourceData.Int("MAPPERWASHERE_ID", -1) == 21);
        var rightSpikeBottom = allSpikes.Find(x => x.SourceData.Int("MAPPERWASHERE_ID", -1) == 22);


        var spikesR = level.Tracker.Entities[typeof(Spikes)];
        var rs = spikesR.FindAll(s => s.SourceData.Int("MAPPERWASHERE_ID", -1) >= 11 && s.SourceData.Int("MAPPERWASHERE_ID", -1) <= 19).ConvertAll(s => s as Spikes);
        // Sorting ascending by ID makes rs[0] the lowest ID in the 11..19 range. The layout loops
        // below depend on this order.
        rs.Sort(delegate (Spikes s1, Spikes s2) { return s1.SourceData.Int("MAPPERWASHERE_ID", -1).CompareTo(s2.SourceData.Int("MAPPERWASHERE_ID", -1)); });
        int Nspikect = rs.Count;

        #endregion


        #region ground
        var groundSpikesAll = level.Tracker.Entities[typeof(Spikes)].FindAll(e => e is Spikes && (e.SourceData.Int("MAPPERWASHERE_ID", -1) == 86 || e.SourceData.Int("MAPPERWASHERE_ID", -1) >= 31 && e.SourceData.Int("MAPPERWASHERE_ID", -1) <= 37)).ConvertAll(e => e as Spikes);
        var firstSpike = level.Tracker.Entities[typeof(Spikes)].Find(x => x.SourceData.Int("MAPPERWASHERE_ID", -1) == 31) as Spikes;
        //the standing around place
        var itemWall = level.Tracker.Entities[typeof(Spikes)].Find(x => x.SourceData.Int("MAPPERWASHERE_ID", -1) == 86) as Spikes;
        if (rightSpikeTop is not null)
        {
            rightSpikeTop.Position.Y = 96;
            rightSpikeTop.Add(new Coroutine(FlyAtPlayer(level.Tracker.GetEntity<Player>(), rightSpikeTop, 0.6f), true));
        }
        if (rightSpikeBottom is not null)
        {
            rightSpikeBottom.Position.Y = 144;
            rightSpikeBottom.Add(new Coroutine(FlyAtPlayer(level.Tracker.GetEntity<Player>(), rightSpikeBottom, .6f), true));
        }
        if (firstSpike is not null)
        {
            firstSpike.Position = new Vector2(376, -16);
        }

        // Indices 0..2 form a downward diagonal: (312,88), (320,96), (328,104).
        for (int i = 0; i < 3; i++)
        {
            if (i < Nspikect)
            {
                rs[i].Position = new Vector2(312 + 8 * i, 88 + 8 * i);
                rs[i].Collidable = false;
            }
        }

        // Indices 3..5 start at X = 416 + 8*3 = 440, giving (440,80), (448,88), (456,96).
        for (int i = 3; i < 6; i++)
        {
            if (i < Nspikect)
            {
                rs[i].Position = new Vector2(416 + 8 * i, 80 + 8 * (i - 3));
                rs[i].Collidable = false;
            }
        }
        // This runs after the loops, so it wins over them. With 9 spikes, rs[7] goes to (512,128)
        // and rs[8] to (416,80). With fewer spikes it can move entries already placed above.
        if (Nspikect >= 2)
        {
            rs[Nspikect - 2].Position = new Vector2(456 + 8 * (Nspikect - 2), 80 + 8 * (Nspikect - 3));
            rs[Nspikect - 2].Collidable = false;


            rs[Nspikect - 1].Position = new Vector2(416, 80);
            rs[Nspikect - 1].Collidable = false;
        }

        if (itemWall is not null)
        {
            // Sits at (312,112), a fourth step under the diagonal of rs[0..2].
            itemWall.Position = new Vector2(312, 88 + 8 * 3);
        }
        #endregion


        // inverted jt thing

        //centre : (24,8) (36,8) (48,8)
        var upsideDownJumpThrus = level.Tracker.Entities[typeof(UpsideDownJumpThru)].FindAll(e => e is UpsideDownJumpThru).ConvertAll(e => e as UpsideDownJumpThru);
        var firstSpikee1 = allSpikes.Find(s => s.SourceData.Int("MAPPERWASHERE_ID", -1) == 1);
        firstSpikee1.Collidable = false; //Spikes.Up pointing thang.

        var jt = upsideDownJumpThrus.Find(x => x.SourceData.Int("MAPPERWASHERE_ID", -1) == 10); //jump thru bottom
        // rs[0], the lowest-ID right-wall spike, or null when none were found.
        var lastSpike = Nspikect == 0 ? null : rs[0];

        #region opening overall cutscene 

        yield return 0.2f;

        #region the middle wall flies away 
        if (firstSpike is not null)
        {
            var curr = firstSpike.Position;
            var endpositionY = -16;
            var goalPos = new Vector2(curr.X, endpositionY);
            var startPos = curr;
            // OnUpdate feeds 1 - Eased into the lerp, so Y runs from goalPos toward startPos.
            // BackOut briefly overshoots past the end.
            var spikeShrinkToTop = Tween.Create(Tween.TweenMode.Oneshot, Ease.BackOut, 1.2f, true);
            spikeShrinkToTop.OnStart = t =>
            {
                spikeShrinkToTop.Start();
            };
            spikeShrinkToTop.OnUpdate = t =>
            {

                var eased = 1 - t.Eased;

                firstSpike.Position.Y = Calc.LerpClamp(startPos.Y, goalPos.Y, eased);
            };
            firstSpike.Add(spikeShrinkToTop);
            // After 3.3s the spike slides 16*5 + 8 = 88 pixels left over 1s, for example from X
            // 376 to 288.
            yield return 3.3f;
            var moveToRight = Tween.Create(Tween.TweenMode.Oneshot, Ease.BackInOut, 1f, true);
            moveToRight.OnUpdate = t =>
            {
                var eased = t.Eased;
                firstSpike.Position.X = Calc.LerpClamp(startPos.X, startPos.X - 16 * 5 - 8, eased);
            };
            firstSpike.Add(moveToRight);
        }
        #endregion 

        // moveToRight is not waited on, so this 0.4s pause starts while it is still running and
        // the next tweens overlap it.
        yield return .4f;

        #region right wall's collider move

        var startXs = rightSpikeTop.X;
        var startXj = rightSpikeBottom.X;

        var jumpthruTop = sidewaysjumpthrusR.Find(e => e.SourceData.Int("MAPPERWASHERE_ID", -1) == 21);
        var jumpthruBottom = sidewaysjumpthrusR.Find(e => e.SourceData.Int("MAPPERWASHERE_ID", -1) == 22);

        // Over 3s, each of the four pieces moves 300 pixels left from the X captured here.
        var rightWallMove = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeOut, 3, true);
        rightWallMove.OnUpdate = t =>
        {
            var eased = t.Eased;
            rightSpikeTop.Position.X = Calc.LerpClamp(startXs, startXs - 300, eased);
            rightSpikeBottom.Position.X = Calc.LerpClamp(startXs, startXs - 300, eased);
            jumpthruTop.Position.X = Calc.LerpClamp(startXj, startXj - 300, eased);
            jumpthruBottom.Position.X = Calc.LerpClamp(startXj, startXj - 300, eased);
            // Between eased 0.8 and 0.9, leased rescales to 0..1. At eased 0.85, leased is 0.5, so
            // the top pieces sit at Y 100 and the bottom ones at Y 140. Outside that window Y is
            // not touched, so it keeps the last value set inside it.
            if (eased >= .8 && eased <= .9)
            {
                var leased = (eased - 0.8f) / 0.1f;
                rightSpikeTop.Position.Y = Calc.LerpClamp(104, 96, leased);
                rightSpikeBottom.Position.Y = Calc.LerpClamp(136, 144, leased);
                jumpthruTop.Position.Y = Calc.LerpClamp(104, 96, leased);
                jumpthruBottom.Position.Y = Calc.LerpClamp(136, 144, leased);
            }
        };
        rightSpikeTop.Add(rightWallMove);
        #endregion

        #region ground

        // start is read while moveToRight may still be writing X, so the dive begins from wherever
        // the spike is now. It then falls to Y 176, 8 pixels further left, over 1.4s.
        var start = firstSpike.Position;
        var goal = new Vector2(start.X - 8, 128 + 40 + 8);

        var tweenaroundtrap2 = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeIn, 1.4f, true);
        tweenaroundtrap2.OnUpdate = t =>
        {
            var eased = t.Eased;
            firstSpike.Position = Vector2.Lerp(start, goal, eased);
        };
        firstSpike.Add(tweenaroundtrap2);

        var flyAtPlayerSpkes = new List<Spikes>();
        var flyAtPlayerSpkesPositions = new List<Vector2>();
        // The list order follows this ID order, and a missing ID adds to neither list, so the
        // spike and position lists stay index-aligned.
        foreach (var j in new List<int>() { 33, 32, 34, 35, 36, 37 })
        {
            var e = groundSpikesAll.Find(x => x.SourceData.Int("MAPPERWASHERE_ID", -1) == j);
            if (e is not null)
            {
                flyAtPlayerSpkes.Add(e);
                flyAtPlayerSpkesPositions.Add(new(e.X, e.Y));
            }
        }
        var tweenaroundtrap4 = Tween.Create(Tween.TweenMode.Oneshot, Ease.CubeOut, 1f, true);
        tweenaroundtrap4.OnUpdate = t =>
        {
            var eased = t.Eased;
            for (var i = 0; i < flyAtPlayerSpkes.Count; i++)
            {
                // Each spike sweeps from 100 above to 100 below its recorded spot over 1s.
                flyAtPlayerSpkes[i].Position = Vector2.Lerp(flyAtPlayerSpkesPositions[i] - new Vector2(0, 100), flyAtPlayerSpkesPositions[i] + new Vector2(0, 100), eased);
                // jt only ever moves down: it stays 8 pixels above the lowest spike that has
                // passed it.
                if (flyAtPlayerSpkes[i].Position.Y > jt.Position.Y)
                {
                    jt.Position.Y = flyAtPlayerSpkes[i].Position.Y - 8;
                }
            }
        };
        foreach (var f in flyAtPlayerSpkes)
        {
            f.Add(tweenaroundtrap4);
        }
        if (lastSpike is not null)
        {
            var lsx = lastSpike.X;
            var glsx = lastSpike.X + 16;


            // Moves 16 pixels right over 1.3s, with BackOut overshooting before it settles.
            var tweenaroundtrap3 = Tween.Create(Tween.TweenMode.Oneshot, Ease.BackOut, 1.3f, true);
            tweenaroundtrap3.OnUpdate = t =>
            {
                var eased = t.Eased;
                lastSpike.Position.X = Calc.LerpClamp(lsx, glsx, eased);

            };
            lastSpike.Add(tweenaroundtrap3);

        }
        #endregion
        #endregion 
    }
}
