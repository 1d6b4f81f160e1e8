/*
 * Spec for obstacles: zero health, power and luck, no moves from any start, and flipping ignored.
 */
using System.Collections.Generic;

public class BattleObstacleSpec: BattleEntitySpec
{
    public int ScaledHealth
    {
        get { return 0; }
    }

    public int ScaledPower
    {
        get { return 0; }
    }

    public int ScaledLuck
    {
        get { return 0; }
    }

    public List<Coord> GetMoves(Coord startPos)
    {
        // Returns a new empty list on each call.
        return new List<Coord>();
    }
    
    public bool PrefersManhatten { get { return false; } }
    public bool IgnoreFlip { get { return true; } }
}
