// Stand-in for the MaxHelpingHand mod's jump-throughs that TrollRoom moves.
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.MaxHelpingHand.Entities;

public class SidewaysJumpThru : Entity
{
    public SidewaysJumpThru(EntityData data, Vector2 offset) : base(data, offset)
    {
    }
}

public class UpsideDownJumpThru : Entity
{
    public UpsideDownJumpThru(EntityData data, Vector2 offset) : base(data, offset)
    {
    }
}
