/*
 * Grid navigation for an AbstractBuilderManager. World positions are mapped to block cells in the
 * manager's local space. An eight-direction A* search runs over those cells inside a limit
 * rectangle, and the cell path is turned back into world waypoints, with straight runs collapsed
 * to their corners. Blocked cells come from the manager's HasOverlapped, passed in as a predicate,
 * so the searches hold no grid data of their own. A separate ring-by-ring breadth-first search
 * finds the nearest unblocked cell, and small helpers convert between cells, positions, bounds and
 * regions.
 */
namespace Builder
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public static class FarmPathFinder
    {
        public static bool HasPath(this AbstractBuilderManager farmManager, Vector3 fromPosition, Vector3 toPosition,
            Coordinate2D? limitMin = null, Coordinate2D? limitMax = null)
        {
            // The target becomes one cell that serves as both corners of the goal rectangle. The
            // block size is built from the start position's height, as InitFindPath does, so both
            // ends use the same grid.
            var blockPosition = Pos2Coord(toPosition, farmManager.BlockSize.ToXZ(fromPosition.y), farmManager.transform);
            return HasPath(farmManager, fromPosition, blockPosition, blockPosition, limitMin, limitMax);
        }

        public static bool HasPath(this AbstractBuilderManager farmManager, Vector3 fromPosition,
            Coordinate2D minPosition, Coordinate2D maxPosition,
            Coordinate2D? limitMin = null, Coordinate2D? limitMax = null)
        {
            Vector3 blockSize;
            Coordinate2D from, lim1, lim2;
            InitFindPath(farmManager, fromPosition, limitMin, limitMax, out blockSize, out from, out lim1, out lim2);
            return AStarHasPath(from, minPosition, maxPosition, lim1, lim2, coord => farmManager.HasOverlapped(coord, false, true));
        }

        public static Vector3[] FindPath(this AbstractBuilderManager farmManager, Vector3 fromPosition, Vector3 toPosition,
            Coordinate2D? limitMin = null, Coordinate2D? limitMax = null)
        {
            var blockPosition = Pos2Coord(toPosition, farmManager.BlockSize.ToXZ(fromPosition.y), farmManager.transform);
            var result = FindPath(farmManager, fromPosition, blockPosition, blockPosition, limitMin, limitMax);
            // AStar leaves the goal cell out, so the last waypoint is the centre of the cell
            // before the goal. When there are two or more points, it is replaced by the exact
            // requested position.
            if (result != null && result.Length > 1)
            {
                result[result.Length - 1] = toPosition;
            }
            return result;
        }

        public static Vector3[] FindPath(this AbstractBuilderManager farmManager, Vector3 fromPosition,
            Coordinate2D minPosition, Coordinate2D maxPosition,
            Coordinate2D? limitMin = null, Coordinate2D? limitMax = null)
        {
            // find way position from farm manager.
            var transform = farmManager.transform;

            Vector3 blockSize;
            Coordinate2D from, lim1, lim2;
            InitFindPath(farmManager, fromPosition, limitMin, limitMax, out blockSize, out from, out lim1, out lim2);
            var result = AStar(from, minPosition, maxPosition, lim1, lim2, coord => farmManager.HasOverlapped(coord, false, true));
            // A null result means the goal rectangle is unreachable within the limits, and the
            // caller gets null as well.
            if (result == null) return null;
            // An empty array means the start cell already overlaps the goal rectangle, because the
            // goal cell itself is never returned.
            if (result.Length == 0) return new Vector3[] { };
            if (result.Length == 1) return new Vector3[] { Coord2Pos(result[0], blockSize, transform) };

            var list = new List<Vector3>();

            // AStar returns cells start-first. Reversing them lets the loop run from the goal end,
            // and the final list.Reverse restores start-first order.
            Array.Reverse(result);

            var first = Coord2Pos(result[0], blockSize, transform);
            var p1 = first;
            var p2 = first;

            foreach (var item in result)
            {
                p2 = Coord2Pos(item, blockSize, transform);

                // A point is kept only where the direction from the last kept point changes.
                // Example with unit blocks and cells (2,2),(2,1),(2,0),(1,0),(0,0): the first pass
                // compares two zero vectors and keeps nothing. At (2,1) the direction leaves zero,
                // so (2,2) is kept. (2,0) continues straight. (1,0) turns, so (2,0) is kept. (0,0)
                // continues left, and the tail check adds it, giving (2,2),(2,0),(0,0).
                if ((p1 - first).normalized != (p2 - first).normalized)
                {
                    list.Add(p1);
                    first = p1;
                }

                p1 = p2;
            }

            // The start cell is appended unless it was already kept as a corner. The test uses
            // Unity's approximate Vector3 equality.
            if (first != p1)
            {
                list.Add(p1);
            }

            if (list.Count > 1)
            {
                // The start cell's centre is swapped for the exact fromPosition, which becomes the
                // first waypoint after the reverse.
                list[list.Count - 1] = fromPosition;
            }

            list.Reverse();

            return list.ToArray();
        }

        private static void InitFindPath(AbstractBuilderManager farmManager, Vector3 fromPosition, Coordinate2D? limitMin, Coordinate2D? limitMax,
            out Vector3 blockSize, out Coordinate2D from, out Coordinate2D lim1, out Coordinate2D lim2)
        {
            blockSize = farmManager.BlockSize.ToXZ(fromPosition.y);
            from = Pos2Coord(fromPosition, blockSize, farmManager.transform);
            // Without explicit limits, the search is confined to the rectangle from zero to
            // FarmSize.
            lim1 = limitMin ?? Coordinate2D.zero;
            lim2 = limitMax ?? farmManager.FarmSize;
        }

        /// <summary>
        /// 충돌 하지 않는 위치를 찾아냅니다.
        /// </summary>
        public static Vector3 FindFirstFreeLocation(this AbstractBuilderManager farmManager, Vector3 fromPosition)
        {
            var transform = farmManager.transform;
            var blockSize = farmManager.BlockSize.ToXZ(fromPosition.y);
            var localPosition = transform.InverseTransformPoint(fromPosition);
            // The position is kept in fractional block units, so BreadthFirstSearch can round it
            // to the nearest cell and measure distances from the exact point.
            var normalized = new Vector2(localPosition.x / blockSize.x, localPosition.z / blockSize.z);
            var resultNormalized = BreadthFirstSearch(normalized, coord => farmManager.HasOverlapped(coord, false, false));
            // This holds only when the returned cell coordinates equal the block-unit position,
            // e.g. local (3, y, 5) with unit blocks and a free cell (3,5). Any other result is
            // turned into a cell centre below.
            if (normalized == resultNormalized)
            {
                return fromPosition;
            }

            // Adding 0.5 in x and z moves to the cell centre before scaling. The local y becomes
            // the block size's y component.
            var position = Vector3.Scale(new Vector3(resultNormalized.x + 0.5f, 1.0f, resultNormalized.y + 0.5f), blockSize);
                
            return transform.TransformPoint(position);
        }

        /// <summary>
        /// 동적 위치를 기준으로 가장 가까운 위치를 찾아올 수 있음.
        /// </summary>
        public static Vector3 FindFirstFreeLocation(this AbstractBuilderManager farmManager)
        {
            var blockSize = farmManager.BlockSize.ToXZ(0f);
            // One region is picked and its min and max cells become world cell centres, bounding
            // the random start point.
            var region = Helper.RandomValue<FarmRegion>(farmManager.FarmRegions);
            var min = Coord2Pos(region.min, blockSize, farmManager.transform);
            var max = Coord2Pos(region.max, blockSize, farmManager.transform);

            // After snapping to a free cell centre, a random offset of up to half a block in x and
            // z spreads the results across the cell.
            return FindFirstFreeLocation(farmManager, new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), UnityEngine.Random.Range(min.z, max.z)))
                   + new Vector3(blockSize.x * UnityEngine.Random.Range(-0.5f, 0.5f), 0f, blockSize.z * UnityEngine.Random.Range(-0.5f, 0.5f));
        }

        public static bool AStarHasPath(Coordinate2D from, Coordinate2D minPosition, Coordinate2D maxPosition, Coordinate2D limitMin, Coordinate2D limitMax,
            Func<Coordinate2D, bool> blockedPredicate)
        {
            Dictionary<Coordinate2D, Coordinate2D> cameFrom;
            Coordinate2D current;
            if(AStarInternal(from, minPosition, maxPosition, limitMin, limitMax, blockedPredicate, out cameFrom, out current))
            {
                return true;
            }

            return false;
        }

        public static Coordinate2D[] AStar(Coordinate2D from, Coordinate2D minPosition, Coordinate2D maxPosition, Coordinate2D limitMin, Coordinate2D limitMax,
            Func<Coordinate2D, bool> blockedPredicate)
        {
            Dictionary<Coordinate2D, Coordinate2D> cameFrom;
            Coordinate2D current;
            
            if (AStarInternal(from, minPosition, maxPosition, limitMin, limitMax, blockedPredicate, out cameFrom, out current))
            {
                var result = new List<Coordinate2D>();

                // current starts as the goal cell. Each lookup replaces it with its predecessor
                // and records that predecessor, so the goal is never added, and the loop ends at
                // the start cell, which has no entry. Example: S→A→B→G yields B,A,S, reversed to
                // S,A,B.
                while (cameFrom.TryGetValue(current, out current))
                {
                    result.Add(current);
                }

                result.Reverse();

                return result.ToArray();
            }

            return null;
        }

        private static bool AStarInternal(Coordinate2D from, Coordinate2D minPosition, Coordinate2D maxPosition, Coordinate2D limitMin, Coordinate2D limitMax,
            Func<Coordinate2D, bool> blockedPredicate, out Dictionary<Coordinate2D, Coordinate2D> cameFrom, out Coordinate2D current)
        {
            // 서로 바꼈을 경우를 위한 처리.
            Coordinate2D.GetRect(limitMin, limitMax, out limitMin, out limitMax);
            Coordinate2D.GetRect(minPosition, maxPosition, out minPosition, out maxPosition);

            // Expanded cells go into closedSet and are never reopened. openSet holds discovered
            // cells waiting for expansion.
            var closedSet = new HashSet<Coordinate2D>();
            var openSet = new HashSet<Coordinate2D>() { from };

            cameFrom = new Dictionary<Coordinate2D, Coordinate2D>();

            var getFScore = new Dictionary<Coordinate2D, float>(); // Estimated Total Cost From Start To Goal Through Y.
            var gScore = new Dictionary<Coordinate2D, float>(); // Cost From Start Along Best Known Path.

            current = from;

            gScore[from] = 0; 
            // The heuristic is the distance to the goal rectangle, so reaching any cell of the
            // rectangle counts as success.
            getFScore[from] = Coordinate2D.GetMagnitudeToRect(from, minPosition, maxPosition);

            while (openSet.Count > 0)
            {
                // Open Set 중에 F-Score 가 가장 낮은 것을 출력.
                current = from;
                // The lowest f-score is found by a linear scan of the open set. Because the
                // comparison is strict, ties keep the first cell met in HashSet order. Every open
                // cell got an f-score when it was added.
                float minValue = float.PositiveInfinity;
                foreach (var coord in openSet)
                {
                    float refValue;
                    if (!getFScore.TryGetValue(coord, out refValue) || refValue >= minValue)
                    {
                        continue;
                    }

                    minValue = refValue;
                    current = coord;
                }

                // Lowest Cost 가 고른 지점이 목표 지점이라면 성공한 것.
                if (current.Overlaps(minPosition, maxPosition))
                {
                    // current is left on the goal cell so AStar can walk back from it.
                    return true;
                }

                openSet.Remove(current);
                closedSet.Add(current);

                for (var i = -1; i <= 1; ++i)
                {
                    for (var k = -1; k <= 1; ++k)
                    {
                        if (i == 0 && k == 0)
                        {
                            continue;
                        }

                        var neighbor = current + new Coordinate2D(i, k);
                        // A neighbour is skipped if it was already expanded, is blocked, or lies
                        // outside the limits. A blocked goal cell can therefore never be reached.
                        if (closedSet.Contains(neighbor) || blockedPredicate(neighbor) || !neighbor.Overlaps(limitMin, limitMax))
                        {
                            continue;
                        }

                        var estimatedGScore = gScore.GetOrDefault(current, float.PositiveInfinity) + (neighbor - current).Magnitude;
                        // An already open cell keeps its route unless the new one is strictly
                        // cheaper. Re-adding it to the HashSet changes nothing beyond the scores
                        // and predecessor below.
                        if (openSet.Contains(neighbor) && estimatedGScore >= gScore.GetOrDefault(neighbor, float.PositiveInfinity))
                        {
                            continue;
                        }

                        openSet.Add(neighbor);
                        cameFrom[neighbor] = current;
                        gScore[neighbor] = estimatedGScore;
                        getFScore[neighbor] = estimatedGScore + Coordinate2D.GetMagnitudeToRect(neighbor, minPosition, maxPosition);
                    }
                }
            }

            return false;
        }

        public static Vector2 BreadthFirstSearch(Vector2 fromCoord, Func<Coordinate2D, bool> blockedPredicate)
        {
            // The start is rounded to the nearest cell, e.g. (2.6, -0.4) becomes (3, 0).
            var from = new Coordinate2D(Mathf.RoundToInt(fromCoord.x), Mathf.RoundToInt(fromCoord.y));

            var closedSet = new HashSet<Coordinate2D>();
            var openSet = new HashSet<Coordinate2D>() { from };
            var nextSearchSet = new HashSet<Coordinate2D>();

            float minDistance = float.MaxValue;
            var minVector = fromCoord;

            var isFind = false;

            // After a hit, the rest of the current ring is still tested, so the free cell of that
            // ring closest to the fractional start wins. The search depends on the predicate
            // reporting some free cell; rings keep growing until one does.
            while (!isFind && openSet.Count > 0)
            {
                // 이번 주기 검색.
                foreach (var coord in openSet)
                {
                    // 장애물이 없을 경우.
                    if (!blockedPredicate(coord))
                    {
                        var vecToCoord = new Vector2(coord.x, coord.y);
                        var distance = Vector2.Distance(vecToCoord, fromCoord);
                        if (minDistance > distance)
                        {
                            minVector = vecToCoord;
                            minDistance = distance;
                        }

                        isFind = true;
                    }

                    closedSet.Add(coord);

                    // 찾은 이후에는 주변 칸을 더 이상 검색하지 않음.
                    if (isFind)
                    {
                        continue;
                    }
                    
                    // 주변 칸을 검색.
                    for (var i = -1; i <= 1; ++i)
                    {
                        for (var k = -1; k <= 1; ++k)
                        {
                            var neighbor = coord + new Coordinate2D(i, k);
                            if (closedSet.Contains(neighbor))
                            {
                                continue;
                            }

                            nextSearchSet.Add(neighbor);
                        }
                    }
                }

                // The collected ring replaces the current one, and nextSearchSet is emptied for
                // the following pass.
                openSet.Clear();
                openSet.UnionWith(nextSearchSet);
                nextSearchSet.Clear();
            }

            return minVector;
        }

        public static Coordinate2D Pos2Coord(Vector3 position, Vector3 blockSize, Transform transform)
        {
            position = transform.InverseTransformPoint(position);
            // Flooring picks the containing cell: with block width 1, local x 2.7 is cell 2 and
            // -0.2 is cell -1.
            return new Coordinate2D(Mathf.FloorToInt(position.x / blockSize.x),
                Mathf.FloorToInt(position.z / blockSize.z));
        }

        public static Bounds ToBounds(this AbstractBuilderManager farmManager, FarmRegion region)
        {
            var blockSize = farmManager.BlockSize;
            var transform = farmManager.transform;

            // The box spans half a block beyond the region's min and max cells along local x and
            // z, at local height 0. BlockSize's y component serves as the z size.
            return new Bounds()
            {
                min = transform.TransformPoint(blockSize.x * (region.xMin - 0.5f), 0.0f, blockSize.y * (region.yMin - 0.5f)),
                max = transform.TransformPoint(blockSize.x * (region.xMax + 0.5f), 0.0f, blockSize.y * (region.yMax + 0.5f))
            };
        }

        public static Vector3 Coord2Pos(Coordinate2D coord, Vector3 blockSize, Transform transform)
        {
            // The result is the cell centre at local height 0, e.g. cell (2,3) with block (1, h,
            // 2) gives local (2.5, 0, 7).
            return transform.TransformPoint(Vector3.Scale(new Vector3(coord.x + 0.5f, 0.0f, coord.y + 0.5f), blockSize));
        }

        public static Coordinate2D FindClosestCoord(this AbstractBuilderManager farmManager, Coordinate2D coord)
        {
            return FindClosestCoord(farmManager.FarmRegions, coord);
        }

        public static Coordinate2D FindClosestCoord(IEnumerable<FarmRegion> regions, Coordinate2D coord)
        {
            var result = coord;
            // This stays false until a candidate is stored, so the first valid region's closest
            // cell is taken without comparison.
            var isFirstTry = false;
            foreach (var region in regions)
            {
                // 유효한 지역에 대한 필터.
                if (region.w == 0 || region.h == 0)
                {
                    continue;
                }

                // A coordinate inside any valid region is returned at once, even if an earlier
                // region gave a candidate.
                if (region.Contains(coord))
                {
                    return coord;
                }

                var closestCoord = Coordinate2D.GetClosestCoord(coord, region);
                if (isFirstTry)
                {
                    // Because of <=, an equally near later region does not replace the stored one.
                    if ((result - coord).Magnitude <= (closestCoord - coord).Magnitude)
                    {
                        continue;
                    }
                }

                result = closestCoord;
                isFirstTry = true;
            }

            // With no region of nonzero width and height, the input coordinate comes back
            // unchanged.
            return result;
        }

        public static void DebugDraw(Coordinate2D minCoord, Coordinate2D maxCoord, Vector3 blockSize, Transform transform, Color color, bool markBlocked = false)
        {
        }
    }
}
