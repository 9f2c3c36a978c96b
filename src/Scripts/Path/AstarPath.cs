/*
 * Holds one link in a chain of path segments, each with a start node and the next segment, and
 * turns that chain into a list of map coordinates for a unit to follow. GetPath uses the sky route
 * for flying attackers and the ground route for all others. Both routes walk the nextPath chain
 * and prepend each coordinate, so the list comes out in reverse chain order without this segment's
 * own start. The ground route also records in PathWithJump whether it went over a jump node; after
 * a jump it cuts the chain and has Astar drop the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class AstarPath
{
    public Building buildingTarget;
    public Unit unitTarget;
    public AstarNode pathStartNode;
    /// <summary>
    /// Next segment in the chain, where null ends it. The ground route can set this to null on a
    /// later segment, so a call may shorten the shared chain.
    /// </summary>
    public AstarPath nextPath;
    public float g;

    /// <summary>
    /// Set only by the second constructor. The from of a following segment is the key passed to
    /// Astar.RemovePath when the chain is cut.
    /// </summary>
    public Vector2 from;
    public Vector2 to;

    public AstarPath(Building buildingTarget, Unit unitTarget, AstarNode pathStartNode, AstarPath nextPath, float g)
    {
        this.buildingTarget = buildingTarget;
        this.unitTarget = unitTarget;
        this.pathStartNode = pathStartNode;
        this.nextPath = nextPath;
        this.g = g;
    }

    public AstarPath(Building buildingTarget, Unit unitTarget, Vector2 from, Vector2 to)
    {
        this.buildingTarget = buildingTarget;
        this.unitTarget = unitTarget;
        this.from = from;
        this.to = to;
    }

    /// <summary>
    /// Reset at the start of every ground route and set once a non-walkable jump node is added.
    /// </summary>
    private bool pathWithJump;

    public bool PathWithJump
    {
        get { return pathWithJump; }
    }
    
    /// <summary>
    /// This path does not include the starting point
    /// </summary>
    /// <returns>The skies path.</returns>
    private LinkedList<Vector2> SkyPath
    {
        get
        {
            LinkedList<Vector2> list = new LinkedList<Vector2>();
            // The start is truncated to whole cells. Each step moves one cell on every axis that
            // still differs, so diagonal moves come first. For example, from (0,0) to (2,1) the
            // steps are (1,1) then (2,1), and AddFirst leaves the list as (2,1),(1,1).
            int fromX = (int)from.x;
            int fromY = (int)from.y;
            int toX = (int)to.x;
            int toY = (int)to.y;

            Vector2 currentCoord = new Vector2(fromX, fromY);
            while (currentCoord != to)
            {
                if (currentCoord.x < toX)
                {
                    currentCoord.x += 1;
                }
                if (currentCoord.x > toX)
                {
                    currentCoord.x -= 1;
                }
                if (currentCoord.y < toY)
                {
                    currentCoord.y += 1;
                }
                if (currentCoord.y > toY)
                {
                    currentCoord.y -= 1;
                }
                list.AddFirst(currentCoord);
            }
            return list;
        }
    }
    
    public LinkedList<Vector2> GetPath(Unit.ATTACK_TYPE type, bool isFriendly, bool isTargetOnBuilding)
    {
        switch (type)
        {
            case Unit.ATTACK_TYPE.FLYING:
                return GetSkyPath();
            default:
                return GetGroundPath(type, isFriendly, isTargetOnBuilding);
        }
    }

    private LinkedList<Vector2> GetSkyPath()
    {
        LinkedList<Vector2> path = new LinkedList<Vector2>();
        // Adding this start first and prepending the rest leaves it at the end, where RemoveLast
        // drops it. For a chain A→B→C the result is C,B.
        path.AddFirst(pathStartNode.coord);
        for (AstarPath currentPath = nextPath; currentPath != null; currentPath = currentPath.nextPath)
        {
            path.AddFirst(currentPath.pathStartNode.coord);
        }
        path.RemoveLast();
        return path;
    }

    private LinkedList<Vector2> GetGroundPath(Unit.ATTACK_TYPE type, bool isFriendly, bool isTargetOnBuilding)
    {
        pathWithJump = false;
        LinkedList<Vector2> path = new LinkedList<Vector2>();
        // Holds this segment's own start only if it was walkable, so it can be removed after the
        // chain has been walked.
        LinkedListNode<Vector2> startNode = null;

        //Check if the starting node of this path is walkable
        if (Map.IsWalkable((int)pathStartNode.coord.x, (int)pathStartNode.coord.y, false))
            startNode = path.AddFirst(pathStartNode.coord);

        //Traverse the other paths
        for (AstarPath currentPath = nextPath; currentPath != null; currentPath = currentPath.nextPath)
        {
            //Add the nodes coord to this list
            if (Map.IsWalkable((int)currentPath.pathStartNode.coord.x, (int)currentPath.pathStartNode.coord.y, false))
            {
                path.AddFirst(currentPath.pathStartNode.coord);
                // A walkable node after a jump ends the route. The rest of the chain is removed
                // from Astar by its from coordinate and unlinked, so the route stops at the first
                // walkable cell past the jump.
                if (pathWithJump)
                {
                    //If next path is not null
                    if (currentPath.nextPath != null)
                    {
                        Astar.RemovePath(currentPath.nextPath.from, type, isFriendly);
                        currentPath.nextPath = null;
                    }
                    break;
                }
            }
            else
            if (currentPath.pathStartNode.jump)
            {
                // A non-walkable node is added only when it is marked as a jump. Other
                // non-walkable nodes are skipped without ending the loop.
                path.AddFirst(currentPath.pathStartNode.coord);
                pathWithJump = true;
            }

            //If the target is a building, break when arriving at the building
            if (buildingTarget != null)
            {
                // Stops at the first node that Map.CompareBuilding matches against the target
                // building's saved position, leaving later nodes out. This check also runs for
                // skipped non-walkable nodes.
                if (Map.CompareBuilding((int)currentPath.pathStartNode.coord.x, (int)currentPath.pathStartNode.coord.y,
                                       (int)buildingTarget.SavedPosition.x, (int)buildingTarget.SavedPosition.y))
                {
                    break;
                }
            }
        }
        // Null when the start was not walkable, so nothing is removed.
        if (startNode != null)
            path.Remove(startNode);
        return path;
    }
}
