/*
 * Finds a walking route across a tile grid in three passes over integer cost grids. BFS spreads
 * costs out from the start at 100 per straight move and 141 per diagonal, plus 200 whenever the
 * direction changes, until the goal is reached. BackSearch walks back from the goal and keeps only
 * cells whose cost falls by one valid step. FinalDFS then follows that set forward from the start
 * and branches at forks. Routing runs the three in order, keeps the last grids in public fields
 * and returns the found path with the fewest cells.
 */
using UnityEngine;
using System.Collections.Generic;


public class MapRouting
{
    /// <summary>
    /// Costs are scaled by 100 so diagonals stay integers, with 141 standing for the square root of
    /// two. A move in a direction the cell was not entered by pays DIR_COST extra, so routes with
    /// fewer turns cost less.
    /// </summary>
    private const int DIR_COST = 200;
    private const int STEP_SQRT2 = 141;
    private const int STEP = 100;

    /// <summary>
    /// Indices 0 to 3 are the straight neighbours and 4 to 7 the diagonals, and BFS relies on that
    /// split (j &gt; 3) to charge diagonal cost. dirMask gives each index its own bit so a cell can
    /// record several arrival directions.
    /// </summary>
    private Position[] dir = new Position[8];
    private int[] dirMask = new int[8];

    public MapRouting()
    {
        dir[0] = new Position(-1, 0);
        dir[1] = new Position(1, 0);
        dir[2] = new Position(0, 1);
        dir[3] = new Position(0, -1);
        dir[4] = new Position(-1, -1);
        dir[5] = new Position(1, 1);
        dir[6] = new Position(-1, 1);
        dir[7] = new Position(1, -1);

        dirMask[0] = 0x1;
        dirMask[1] = 0x2;
        dirMask[2] = 0x4;
        dirMask[3] = 0x8;
        dirMask[4] = 0x10;
        dirMask[5] = 0x20;
        dirMask[6] = 0x40;
        dirMask[7] = 0x80;
    }

    /// <summary>
    /// A route being built: its cells start with the start cell, and currentDir is the dir index of
    /// the last move, or -1 before the first move.
    /// </summary>
    private class Path
    {
        public List<Position> list = new List<Position>();
        public int currentDir = -1;
        public Path()
        {

        }

        /// <summary>
        /// Makes a branch from a new list that copies this path's cells plus p, heading dir, so the
        /// branch and the original grow independently.
        /// </summary>
        public Path Seperate(Position p, int dir)
        {
            Path copy = new Path();
            copy.currentDir = dir;
            for (int i = 0; i < list.Count; i++)
            {
                copy.list.Add(list[i]);
            }
            copy.list.Add(p);
            return copy;
        }
    }

    /// <summary>
    /// Grids from the last Routing call: BFS costs, the back-searched subset and the cells on found
    /// paths. In each grid, zero means unreached.
    /// </summary>
    public int[,] bfsMap;
    public int[,] backMap;
    public int[,] finalMap;

    /// <summary>
    /// Runs Routing on the map's own walkable grid between two fixed positions given relative to
    /// the centre.
    /// </summary>
    public List<Position> FindPathTest2(TiledMap.Map map)
    {
        return Routing(map, map.routing, new Position(-7, 18), new Position(-3, 9));
    }

    /// <summary>
    /// from and to are given relative to the map centre and shifted to array indices; the returned
    /// cells stay in array indices and include both ends. An empty list comes back when both ends
    /// are the same cell, when an end is off the map or unwalkable, or when no path is found.
    /// </summary>
    public List<Position> Routing(TiledMap.Map map, bool[,] routing, Position from, Position to)
    {
        if (from == to)
        {
            return new List<Position>();
        }

        // Shifts by the centre: with centerX 20, an x of -7 becomes index 13.
        from = new Position(from.x + map.centerX, from.y + map.centerY);
        to = new Position(to.x + map.centerX, to.y + map.centerY);
        if (!map.PositionInMap(from.x, from.y) || !routing[from.x, from.y])
        {
            Debug.LogError(string.Format("寻路起始位置不在可行走范围({0},{1})", from.x - map.centerX, from.y - map.centerY));
            return new List<Position>();
        }
        if (!map.PositionInMap(to.x, to.y) || !routing[to.x, to.y])
        {
            Debug.LogError(string.Format("寻路终点位置不在可行走范围({0},{1})", to.x - map.centerX, to.y - map.centerY));
            return new List<Position>();
        }

        bool findDest;
        // BFS returns null when it gives up, and findDest is false in that case too, so this check
        // covers it.
        bfsMap = BFS(routing, from, to, out findDest);
        if (!findDest)
        {
            RoleLog.Singleton.AddLog("BFS error");
            return new List<Position>();
        }
        backMap = BackSearch(bfsMap, from, to);
        // The strict pass runs first; the relaxed second pass runs only if the strict one finds
        // nothing.
        List<Path> paths = FinalDFS(backMap, from, to, false);
        if (paths.Count == 0)
        {
            paths = FinalDFS(backMap, from, to, true);
        }
        // Picks the path with the fewest cells, not the lowest cost; on a tie the earlier path
        // wins.
        if (paths.Count > 0)
        {
            int min = 99999;
            int index = 0;
            for (int i = 0; i < paths.Count; i++)
            {
                Path p = paths[i];
                if (p.list.Count < min)
                {
                    index = i;
                    min = p.list.Count;
                }
            }
            return paths[index].list;
        }
        RoleLog.Singleton.AddLog("BackSearch error");
        return new List<Position>();
    }

    /// <summary>
    /// Grows open paths from the start over the nonzero cells of the back-searched grid. A path may
    /// go on in its own direction only when the cost rises by exactly 100 or 141, and turn only
    /// when it rises by 300 or 341, matching what BFS charged. Each round extends open paths in
    /// order until one reaches the goal, dies or forks, and then the round ends. Finished paths go
    /// to the result and dead ones are dropped.
    /// </summary>
    private List<Path> FinalDFS(int[,] map, Position from, Position to, bool secondPass)
    {
        int w = map.GetLength(0);
        int h = map.GetLength(1);
        finalMap = new int[w, h];
        finalMap[from.x, from.y] = map[from.x, from.y];

        List<Path> dest = new List<Path>();
        List<Path> pass = new List<Path>();
        pass.Add(new Path());
        pass[0].list.Add(from);
        int n = 0;

        List<Position> tmpList = new List<Position>();
        List<int> tmpDir = new List<int>();
        // n caps the rounds at 1000 so a wide fan of branches cannot loop without end; reaching
        // the cap is only logged, and the paths found so far are returned.
        for (; pass.Count > 0 && n < 1000; n++)
        {
            // At most one path leaves pass per round, so every loop exit that sets removeIndex
            // also ends the round.
            int removeIndex = -1;
            for (int i = 0; i < pass.Count; i++)
            {
                Path path = pass[i];
                Position p = path.list[path.list.Count - 1];
                if (p == to)
                {
                    dest.Add(path);
                    removeIndex = i;
                    break;
                }

                tmpList.Clear();
                tmpDir.Clear();
                int value = map[p.x, p.y];
                for (int j = 0; j < dir.Length; j++)
                {
                    Position next = p + dir[j];
                    if (next.x < 0 || next.y < 0
                        || next.x >= w || next.y >= h
                        || map[next.x, next.y] == 0)
                    {
                        continue;
                    }
                    int nextValue = map[next.x, next.y];
                    int diff = nextValue - value;
                    bool add = false;
                    // On the first move, any back-searched neighbour qualifies as long as the
                    // start cell is itself on the back-searched grid.
                    if (path.currentDir == -1 && value != 0)
                    {
                        add = true;
                    }
                    if (j == path.currentDir)
                    {
                        if (diff == STEP || diff == STEP_SQRT2)
                        {
                            add = true;
                        }
                    }
                    else
                    {
                        if (diff == STEP + DIR_COST || diff == STEP_SQRT2 + DIR_COST)
                        {
                            add = true;
                        }
                    }
                    if (add)
                    {
                        tmpList.Add(next);
                        tmpDir.Add(j);
                    }
                }

                // Second pass only: a path with no strict next cell may take any neighbour that is
                // one valid step dearer, whatever the direction.
                if (secondPass && tmpList.Count == 0)
                {
                    for (int j = 0; j < dir.Length; j++)
                    {
                        Position next = p + dir[j];
                        if (next.x < 0 || next.y < 0
                            || next.x >= w || next.y >= h
                            || map[next.x, next.y] == 0)
                        {
                            continue;
                        }
                        int nextValue = map[next.x, next.y];
                        int diff = nextValue - value;
                        if (diff == STEP || diff == STEP + DIR_COST 
                            || diff == STEP_SQRT2 || diff == STEP_SQRT2 + DIR_COST)
                        {
                            tmpList.Add(next);
                            tmpDir.Add(j);
                        }
                    }
                }

                if (tmpList.Count == 0)
                {
                    //找不到下一个节点
                    removeIndex = i;
                    break;
                }
                else if (tmpList.Count == 1)
                {
                    path.list.Add(tmpList[0]);
                    path.currentDir = tmpDir[0];
                }
                else
                {//遇到岔路
                    // Each extra candidate becomes a copied branch appended to pass and is
                    // extended in a later round, while this path takes the first candidate. The
                    // break stops this round from also stepping the branches just added.
                    for (int k = 1; k < tmpList.Count; k++)
                    {
                        Path branch = path.Seperate(tmpList[k], tmpDir[k]);
                        pass.Add(branch);
                    }
                    path.list.Add(tmpList[0]);
                    path.currentDir = tmpDir[0];
                    break;
                }
            }

            if (removeIndex != -1)
            {
                pass.RemoveAt(removeIndex);
            }
        }

        if (n >= 1000)
        {
            RoleLog.Singleton.AddLog("FinalDFS n >= 1000");
        }

        // Writes the cost of every cell on every found path into finalMap.
        for (int i = 0; i < dest.Count; i++)
        {
            for (int j = 0; j < dest[i].list.Count; j++)
            {
                Position p = dest[i].list[j];
                finalMap[p.x, p.y] = map[p.x, p.y];
            }
        }

        return dest;
    }

    /// <summary>
    /// Floods from the goal. A neighbour joins when its cost is lower by 100, 141, 300 or 341,
    /// meaning the BFS step into this cell could have come from it. A nonzero entry marks a cell as
    /// seen, so each cell is added once. For example, a goal cost of 301 admits a neighbour at 201
    /// (straight step) or at 1 (step after a turn); since BFS gives the start cost 1, the start
    /// joins whenever such a chain reaches it.
    /// </summary>
    private int[,] BackSearch(int[,] map, Position from, Position to)
    {
        int w = map.GetLength(0);
        int h = map.GetLength(1);
        int[,] result = new int[w, h];

        List<Position> list = new List<Position>();
        list.Add(to);

        result[to.x, to.y] = map[to.x, to.y];
        List<Position> next;
        for (; list.Count > 0; )
        {
            next = new List<Position>();
            for (int i = 0; i < list.Count; i++)
            {
                Position p = list[i];
                int cost = map[p.x, p.y];
                for (int j = 0; j < dir.Length; j++)
                {
                    Position neighbour = p + dir[j];
                    if (neighbour.x < 0 || neighbour.y < 0 || neighbour.x >= w || neighbour.y >= h
                        || map[neighbour.x, neighbour.y] == 0)
                    {
                        continue;
                    }

                    switch (cost - map[neighbour.x, neighbour.y])
                    {
                        case STEP:
                        case STEP + DIR_COST:
                        case STEP_SQRT2:
                        case STEP_SQRT2 + DIR_COST:
                            break;
                        default:
                            continue;
                    }

                    if (result[neighbour.x, neighbour.y] == 0)
                    {
                        next.Add(neighbour);
                        result[neighbour.x, neighbour.y] = map[neighbour.x, neighbour.y];
                    }
                }
            }
            list = next;
        }
        return result;
    }

	/// <summary>
	/// costs holds 1 at the start so that 0 can mean unreached, and dirs holds the bits of the
	/// directions each cell was reached by at its current cost. Every round rescans the whole list
	/// and accepts only moves whose total stays within maxFGoal, which starts at 101 and grows by
	/// 100 each round. So round one accepts straight neighbours at 101, while diagonals at 142 wait
	/// for round two's limit of 201.
	/// </summary>
	private int[,] BFS(bool[,] routing, Position from, Position to, out bool findDest)
    {
		int w = routing.GetLength(0);
		int h = routing.GetLength(1);
        int maxFGoal = 101;
        findDest = false;
        List<Position> list = new List<Position>();
        list.Add(from);
        int[,] costs = new int[w, h];
        bool[,] mask = new bool[w, h];
        int[,] dirs = new int[w, h];
        costs[from.x, from.y] = 1;
        mask[from.x, from.y] = true;
        // The start counts as reached from every direction, so the first move pays no turn cost.
        for (int i = 0; i < dirMask.Length; i++)
        {
            dirs[from.x, from.y] |= dirMask[i];
        }
        int count = 0;
        int forceBreakCount = 0;
        // The loop stops when the goal first receives a cost. It also stops, with findDest still
        // false, after five rounds in a row with no update, and it returns null after 100 rounds.
        while (!findDest)
        {
            bool breakCount = true;
            for (int i = 0; i < list.Count; i++)
            {
                Position p = list[i];
                int curDir = dirs[p.x, p.y];
                int cost = costs[p.x, p.y];
                for (int j = 0; j < dir.Length; j++)
                {
                    Position next = p + dir[j];
                    if (next.x < 0 || next.y < 0 || next.x >= w || next.y >= h
						|| !routing[next.x, next.y])
                    {
                        continue;
                    }
                    int dirValue = j > 3 ? STEP_SQRT2 : STEP;
                    // Moving in a direction the current cell was entered by costs nothing extra;
                    // any other direction pays DIR_COST.
                    int dirCost = ((curDir & dirMask[j]) == dirMask[j]) ? 0 : DIR_COST;
                    if (cost + dirValue + dirCost > maxFGoal)
                    {
                        continue;
                    }
                    int nextCost = costs[next.x, next.y];
                    // Equal-cost arrivals are accepted as well, adding their own direction bit, so
                    // either heading can continue from this cell without paying for a turn.
                    if (nextCost == 0 || nextCost >= cost + dirValue + dirCost)
                    {
                        // A cheaper arrival replaces the directions of the costlier ones.
                        if (nextCost != cost + dirValue + dirCost)
                        {
                            dirs[next.x, next.y] = 0;
                        }
                        costs[next.x, next.y] = cost + dirValue + dirCost;
                        dirs[next.x, next.y] |= dirMask[j];
                        breakCount = false;
                        // mask keeps each cell in the list only once; the list is never trimmed,
                        // so later rounds revisit old cells under the higher limit.
                        if (!mask[next.x, next.y])
                        {
                            mask[next.x, next.y] = true;
                            list.Add(next);
                        }
                        if (next == to)
                        {
                            findDest = true;
                            // This ends only the direction loop; the rest of this round's list is
                            // still scanned before the while test sees findDest.
                            break;
                        }
                    }
                }
            }
            if (breakCount)
            {
                count++;
                if (count == 5)
                {
                    RoleLog.Singleton.AddLog("breakCount == 5");
                    break;
                }
            }
            else
            {
                count = 0;
            }
            maxFGoal += STEP;
            forceBreakCount++;
            if (forceBreakCount > 100)
            {
                RoleLog.Singleton.AddLog("forceBreakCount > 100");
                return null;
            }
        }
        return costs;
    }
}
