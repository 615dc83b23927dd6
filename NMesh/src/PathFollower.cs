/*
 * Moves this object along the latest path from a PathFinder on the same object, one point after
 * another at a fixed speed. Start registers OnPathCreated, which converts the mesh-space points to
 * world space and restarts from the first point; Update then steps horizontally toward the next
 * point and lets the finder snap the result onto the mesh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NMesh;
using UnityEngine;

public class PathFollower : MonoBehaviour
{
    private class PathNode
    {
        public Vector3 position;
    }

    public float speed = 10f;

    public bool debugShowPath = true;

    private PathFinder pathFinder;

    // This is also known as the path.
    private PathFollower.PathNode[] pathNodes;

    // This is the next node the follower is to move to.
    private int nextNode;

    private void Start()
    {
        this.pathFinder = base.GetComponent<PathFinder>();
        if (null != this.pathFinder)
        {
            // Assignment replaces any handler already set on the finder.
            this.pathFinder.OnPathCreated = new PathFinder.PathCreated(this.OnPathCreated);
        }
    }

    private void Update()
    {
        if (this.pathNodes != null && this.nextNode < this.pathNodes.Length)
        {
            float step = this.speed * Time.deltaTime;
            Vector3 position = base.transform.position;
            Vector3 direction = this.pathNodes[this.nextNode].position - position;
            direction.y = 0f;
            // Distance is measured in x and z only; a point within one step counts as reached, and
            // the object does not move that frame. At speed 10 and 0.02 s per frame, step is 0.2.
            if (direction.sqrMagnitude <= step * step)
            {
                this.nextNode++;
            }
            else
            {
                direction.Normalize();
                position += direction.normalized * step;
                // UpdateLocation moves the position onto the current polygon's plane, which
                // supplies the height; if no polygon is found the position stays as stepped.
                this.pathFinder.UpdateLocation(ref position);
                base.transform.position = position;
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (!this.debugShowPath || this.pathNodes == null || this.pathNodes.Length < 2)
        {
            return;
        }
        Gizmos.color = Color.cyan;
        Vector3 previous = this.pathNodes[0].position;
        for (int i = 1; i < this.pathNodes.Length; i++)
        {
            Vector3 position = this.pathNodes[i].position;
            Gizmos.DrawLine(previous, position);
            previous = position;
        }
    }

    private void OnPathCreated(Transform transform, IList<PathPoint> path)
    {
        this.pathNodes = new PathFollower.PathNode[path.Count];
        this.nextNode = 0;
        for (int i = 0; i < path.Count; i++)
        {
            PathFollower.PathNode pathNode = new PathFollower.PathNode();
            pathNode.position = transform.TransformPoint(path[i].position);
            this.pathNodes[i] = pathNode;
        }
    }
}
