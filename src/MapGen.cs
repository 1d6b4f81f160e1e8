/*
 * Builds a random sea map once in Awake. It takes an 8×4 box of cells from a 16×16 Hilbert curve,
 * then jitters and rescales those cells into a route. It thickens the route with extra points and
 * smooths it with Bezier curves into evenly stepped path points. It then scatters islands along
 * the path with spacing checks and flags path points that lie on islands. Every random draw comes
 * from one generator seeded from the save, so the same seed rebuilds the same map before it is
 * handed to MapPath and the MapManager.
 */
using DG.Tweening.Plugins.Core.PathCore;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapGen : MonoBehaviour {
    /// <summary>
    /// Grid cell size in world units before the final ×5 scale; half of it is also the resampling
    /// step along the smoothed path.
    /// </summary>
    private const float BIG_INTERVAL = 0.26f;

    public Material lineMat;
    public Transform waterBGParent;

    public MapManager mm;
    /// <summary>
    /// One generator is shared by the whole build, so a saved seed replays the same map only while
    /// the number and order of rnd calls stay the same; adding or reordering draws changes every
    /// saved map.
    /// </summary>
    public static System.Random rnd;

    public void Awake() {
        bool newBoard = false;
        // A zero seed means no saved map, so a fresh seed (never zero) is stored; a saved seed
        // replays the same random sequence and so the same map.
        if (GM.SG.mapSeed == 0) {
            // Millisecond is 0 to 999, so the stored seed falls in 1 to 1000.
            GM.SG.mapSeed = DateTime.Now.Millisecond + 1;
            newBoard = true;
        }

        rnd = new System.Random(GM.SG.mapSeed);

        List<Coord> points = new List<Coord>();
        MapBoardSpec boardSpec = GM.SG.MapBoard;


        GameObject waterBG = UnityEngine.Object.Instantiate<GameObject>(boardSpec.water);
        waterBG.transform.SetParent(waterBGParent, false);



        // Pick a random box

        int minX = rnd.Next(0, 2) * 8;
        // minX is 0 or 8 and minY an even value from 0 to 12, so the box always fits the grid,
        // e.g. minX 8, minY 12 covers x 8 to 15, y 12 to 15.
        int minY = rnd.Next(0, 7) * 2;
        int maxX = minX + 8;
        int maxY = minY + 4;

        InsideBoxDelegate inside = c => c.x >= minX && c.x < maxX && c.y >= minY && c.y < maxY;

        // Walks all 256 curve positions in order, keeping cells inside the box in curve order and
        // flanking each inside cell with any outside neighbour just before or after it, so the
        // route starts and ends beyond the box; the i bounds keep d on the curve.
        for (int i = 0; i < 16 * 16; i++) {
            Coord c = GetPoint(16, i);
            if (inside(c)) {
                points.Add(c);
                if (i > 0) {
                    c = GetPoint(16, i - 1);
                    if (!inside(c))
                        points.Insert(points.Count - 1, c);
                }
                if (i < 255) {
                    c = GetPoint(16, i + 1);
                    if (!inside(c))
                        points.Add(c);
                }
            }
        }
        // The flanking cells can lie outside the box, so the minimum is lowered to include them
        // before rebasing.
        foreach (Coord c in points) {
            if (c.x < minX)
                minX = c.x;
            if (c.y < minY)
                minY = c.y;
        }
        // Each cell becomes the centre of a 10-unit square with a jitter of −2 to 2 per axis, e.g.
        // a cell 3 columns right of minX gets x between 33 and 37.
        points = points.ConvertAll(
            p => new Coord((p.x - minX) * 10 + 5 + rnd.Next(-2, 3), (p.y - minY) * 10 + 5 + rnd.Next(-2, 3))
        );

        // Recalculate bounds
        minX = points[0].x;
        minY = points[0].y;
        int maxXC = points[0].x; int maxYC = points[0].y;
        foreach (Coord p in points) {
            if (p.x < minX)
                minX = p.x;
            if (p.x > maxXC)
                maxXC = p.x;
            if (p.y < minY)
                minY = p.y;
            if (p.y > maxYC)
                maxYC = p.y;
        }

        // Make first and last points be on the edges
        Coord s = points[0] - points[1];
        // Each end is pushed onto the bounding box along its direction away from its neighbour,
        // e.g. an offset of (8, −1) is mostly horizontal and positive, so x becomes maxXC;
        // snapping onto existing bounds leaves minX and minY valid for the shift below.
        points[0] = PointToNearestEdge(points[0], s, minX, maxXC, minY, maxYC);

        s = points[points.Count - 1] - points[points.Count - 2];
        points[points.Count - 1] = PointToNearestEdge(points[points.Count - 1], s, minX, maxXC, minY, maxYC);

        // Move points to the left bottom corner
        points = points.ConvertAll(
            p => new Coord(p.x - minX + 4, p.y - minY + 4)
        );



        // Grid units become world positions at 0.26 per unit; the shift above leaves a margin of 4
        // units before scaling.
        Vector3[] pts = points.ConvertAll(p => GetPointsPos(p)).ToArray();

        List<Vector3> wayPoints = new List<Vector3>();
        wayPoints.Add(pts[0]);
        for (int i = 0; i < pts.Length - 1; i++) {

            Vector3 dif = (pts[i + 1] - pts[i]);
            // Each segment is cut into floor(length / 0.8) pieces; segments shorter than 1.6 get
            // only their midpoint, and with more than two pieces the inner points are pushed along
            // the segment's perpendicular by a sine of amplitude 0.5 so the route winds.
            int steps = (int)(dif.magnitude / .8f);

            if (steps > 1) {
                for (int j = 1; j < steps; j++) {
                    Vector3 lerp = Vector3.Lerp(pts[i], pts[i + 1], (float)j / steps);

                    // add sine random
                    if (steps > 2) {
                        var stp = Mathf.Sin((j + i) / Mathf.PI * 3) * 0.5f;

                        lerp += new Vector3(dif.y, -dif.x, dif.z).normalized * stp;
                    }

                    wayPoints.Add(lerp);
                }
            } else {
                wayPoints.Add(Vector3.Lerp(pts[i], pts[i + 1], 0.5f));
            }
        }
        wayPoints.Add(pts[pts.Length - 1]);

        //curve it, pack it
        Vector3[] cp;
        MapPath.CalculateBezierControlPoints(wayPoints.ToArray(), out cp);

        List<Vector3> curved = new List<Vector3>();
        float rest = 0;
        // Samples the Bezier curve every 0.13 measured along each segment's chord; rest carries
        // the leftover distance into the next segment so spacing stays even across joins, about
        // 0.65 apart after the ×5 scale.
        for (int i = 0; i < wayPoints.Count - 1; ++i) {
            float d = (wayPoints[i + 1] - wayPoints[i]).magnitude;
            while (rest < d) {
                curved.Add(MapPath.CalculateBezierPoint(rest / d, i, ref cp));
                rest += BIG_INTERVAL / 2;
            }
            rest -= d;
        }
        curved = curved.ConvertAll(p => p * 5);


        GameObject go = null;
        Vector3 randomization = Vector3.zero;
        tk2dSprite island = null;
        BoxCollider2D col = null;
        List<GameObject> islands = new List<GameObject>();
        List<Bounds> islandsBounds = new List<Bounds>();
        Bounds rectSize = new Bounds();
        Transform IslandContainer = new GameObject("IslandContainer").transform;

        int islandindex = 0;
        // Holds the three most recent prefab indices; the −1 seeds match no real index, so the
        // first island uses index 0 and later picks reroll until they differ from the last three.
        Queue<int> last3 = new Queue<int>(new int[] { -1, -1, -1 });

        // Countdown in path points until the next island attempt, 3 or 4 points apart.
        int next = rnd.Next(3, 5);
        foreach (Vector3 pathpoint in curved) {

            // At zero a new island is spawned here; if it overlaps, next goes negative and the
            // same object is moved to each following point, keeping its offset, until it fits.
            if (next == 0) {
                //trying to place an island
                while (last3.Contains(islandindex)) {
                    islandindex = rnd.Next(0, boardSpec.islands.Length);
                }
                last3.Enqueue(islandindex);
                last3.Dequeue();

                go = Instantiate(boardSpec.islands[islandindex], pathpoint, Quaternion.identity);
                go.transform.SetParent(IslandContainer);
                col = go.GetComponent<BoxCollider2D>();
                island = go.GetComponent<tk2dSprite>();

                if (col != null) {
                    rectSize = col.bounds;
                } else {
                    rectSize = island.GetBounds();
                } // determine island size to place it

                // Offset is a random vector with components from −1 to 1, times the bounds
                // diagonal and a factor from −0.2 to 0.2, so larger islands stray further.
                randomization = new Vector3(
                    ClassUtils.NextFloat(rnd, -1f, 1f),
                    ClassUtils.NextFloat(rnd, -1f, 1f)) * (rectSize.size.magnitude * ClassUtils.NextFloat(rnd, -0.2f, 0.2f));

                go.transform.Translate(randomization);



                if (IsClearOfIslands(go.transform, rectSize, islandsBounds)) {
                    AddIsland(go, rectSize, islands, islandsBounds);

                    next = rnd.Next(3, 5);
                }
            } else if (next < 0) {
                go.transform.position = pathpoint + randomization;//put island far from the path

                if (IsClearOfIslands(go.transform, rectSize, islandsBounds)) {
                    AddIsland(go, rectSize, islands, islandsBounds);
                    next = rnd.Next(3, 5);
                }
            }
            next--;
        }

        // An island still trailing after the last point never fitted and is removed; placed
        // islands stay under IslandContainer.
        if (next < 0)
            Destroy(go);//Kill last island if it still exists


        if (GM.SG.mapBoard == 5) { // Kraken

            GameObject kraken = Instantiate(Resources.Load<GameObject>(GM.BOARDS[GM.SG.mapBoard] + "/DMD_Map_Kraken"));

            // Places the Kraken 4 units past the path end along its final direction, which needs
            // at least two path points.
            int j = curved.Count - 1;

            Vector3 dir = curved[j] - curved[j - 1];
            kraken.transform.position = curved[j] + dir.normalized * 4;
        }

        // The z component is rewritten as a flag: 1 where the point lies inside a placed island's
        // bounds, 0 elsewhere.
        for (int i = 0; i < curved.Count; i++) {
            bool onLand = false;

            Vector3 point = curved[i];
            foreach (Bounds b in islandsBounds) {
                if (b.Contains(point)) {
                    onLand = true;
                    break;
                }
            }

            curved[i] = new Vector3(point.x, point.y, onLand ? 1 : 0);
        }

        //make a path
        GameObject path = new GameObject("MapPath");
        MapPath mp = path.AddComponent<MapPath>();
        mp.lineMat = lineMat;

        mp.nodes = curved.ToArray();

        mm.path = mp;


        // Set map board

        mm.mapBoard = boardSpec;
        mm.newBoard = newBoard;
        // Activated only after path, mapBoard and newBoard are assigned, so the manager's
        // activation callbacks find them set.
        mm.gameObject.SetActive(true);

    }

    delegate bool InsideBoxDelegate(Coord c);

    /// <summary>
    /// Stores bounds recentred on the island's final position at their unpadded size; the 1.5
    /// padding applies only to candidates in IsClearOfIslands.
    /// </summary>
    private static void AddIsland(GameObject newIsle, Bounds newIsleBounds, List<GameObject> islands, List<Bounds> islandsBounds) {
        islands.Add(newIsle);

        newIsleBounds.center = newIsle.transform.position;

        islandsBounds.Add(newIsleBounds);
    }

    /// <summary>
    /// Pads the candidate's extents by 1.5 and tests it against every stored island, the newest
    /// first; an empty list always passes, and since Bounds is a struct the changes stay local.
    /// </summary>
    private static bool IsClearOfIslands(Transform spTransform, Bounds spBounds, List<Bounds> islands) {
        if (islands.Count == 0) {
            return true;
        }

        spBounds.center = spTransform.position; //update bounds position
        spBounds.extents *= 1.5f; //more spacing to islands

        //quick check last
        if (spBounds.Intersects(islands.Last1())) {
            return false;
        }

        //check all if quick check fails
        foreach (Bounds b in islands) {
            if (spBounds.Intersects(b)) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Ties and a zero offset take the y branch, so a zero offset snaps to minY.
    /// </summary>
    private static Coord PointToNearestEdge(Coord point, Coord offset, int minX, int maxX, int minY, int maxY) {
        // a horrible attempt to find the closest edge based on offset vector
        if (Mathf.Abs(offset.x) > Mathf.Abs(offset.y)) {
            return offset.x > 0 ? new Coord(maxX, point.y) : new Coord(minX, point.y);
        }
        return offset.y > 0 ? new Coord(point.x, maxY) : new Coord(point.x, minY);
    }

    private static Vector3 GetPointsPos(Coord point) {
        return new Vector3(BIG_INTERVAL * point.x, BIG_INTERVAL * point.y, 0);
    }

    /// <summary>
    /// Maps distance d along a Hilbert curve over an n×n grid to its cell; consecutive d values
    /// give edge-adjacent cells.
    /// </summary>
    private static Coord GetPoint(int n, int d) {
        int x, y;
        D2_X_Y(n, d, out x, out y);

        return new Coord(x, y);
    }

    /// <summary>
    /// Builds the cell two bits of d at a time, from sub-squares of size 1 up to n/2, rotating the
    /// partial result into each quadrant; with n = 16 it loops four times, e.g. d = 1 gives (0, 1)
    /// after the first pass, then three swaps give (1, 0).
    /// </summary>
    private static void D2_X_Y(int n, int d, out int x, out int y) {
        int t = d, rx, ry, s;
        x = y = 0;
        for (s = 1; s < n; s *= 2) {
            rx = 1 & (t / 2);
            ry = 1 & (t ^ rx);

            //Rot:
            Rot(s, ref x, ref y, rx, ry);

            x += s * rx;
            y += s * ry;
            t /= 4;
        }
    }

    /// <summary>
    /// When ry is 0 the partial coordinate is transposed, after being mirrored within the n-wide
    /// square if rx is 1.
    /// </summary>
    private static void Rot(int n, ref int x, ref int y, int rx, int ry) {
        //from wikipedia
        if (ry == 0) {
            if (rx == 1) {
                x = n - 1 - x;
                y = n - 1 - y;
            }

            //Swap x and y
            int t = x;
            x = y;
            y = t;
        }
    }
}
