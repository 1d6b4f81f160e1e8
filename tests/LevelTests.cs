/*
 * Builds a battle Level in memory, with no scene, and checks that move paths avoid obstacles and
 * that FindPath finds nothing across a wall of rocks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    [Fact]
    public void MovesGoAroundAnObstacleAndStartFromTheEntityAndThereIsNoPathWhenTheTargetIsWalledOff()
    {
        Level level = new Level(Level.Type.Battle);
        Coord start = new Coord(2, 2);
        Coord obstacle = new Coord(3, 2);
        level.SpawnEntity(obstacle, Level.Entity.Type.Obstacle, "Rock");
        // A gull moves up to two tiles in any direction (SquareTwo).
        BattleEnemySpec spec = Resources.Load<BattleEnemySpec>("Enemies/Enemy_Gull");

        List<CoordWithPath> moves = level.GetValidMovesWithPath(spec, start);

        Assert.Contains(moves, m => m.coord == start);
        Assert.DoesNotContain(moves, m => m.coord == obstacle);
        // Reaching (4,2) from (2,2) with (3,2) blocked needs a detour tile, so the path holds
        // three coords: start, detour and target.
        CoordWithPath beyond = moves.Single(m => m.coord == new Coord(4, 2));
        Assert.All(moves, m => Assert.Equal(start, m.path[0]));
        Assert.All(moves, m => Assert.Equal(m.coord, m.path.Last()));
        Assert.DoesNotContain(obstacle, beyond.path);
        Assert.Equal(3, beyond.path.Count);

        // A rock in column 4 on every row cuts the board in two. (7,4) on the far side gets an
        // empty path, while (3,4) gets five entries.
        for (int y = 0; y < Level.HEIGHT; y++)
        {
            level.SpawnEntity(new Coord(4, y), Level.Entity.Type.Obstacle, "Rock");
        }

        Assert.Empty(level.FindPath(new Coord(0, 0), new Coord(7, 4)));
        Assert.Equal(5, level.FindPath(new Coord(0, 0), new Coord(3, 4)).Count);
    }
}
