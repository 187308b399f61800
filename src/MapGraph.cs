/*
 * Keeps an undirected graph of map points from serialized links and finds routes between them.
 * Awake turns the link list into a neighbor dictionary, which FindPath reads. Connect and
 * Disconnect edit only the serialized list, so those changes reach path finding only after Awake
 * runs again. Points are looked up by id among direct children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapGraph : MonoBehaviour
{
    [System.Serializable]
    public class Link {
        public MapPoint start;
        public MapPoint end;

          
    }

    /// <summary>
    /// Search bookkeeping for one reached point: its predecessor and the total distance from the
    /// start.
    /// </summary>
    private class SearchPoint
    {
        public MapPoint point;
        public MapPoint parent;
        public float pathLength;
    }

    public int m_lastPointId;

    public List<Link> m_links;

    private Dictionary<MapPoint, List<MapPoint>> pointLinks;

    /// <summary>
    /// Pre-increments, so reading it returns the next id and uses it up. After 5, it yields 6.
    /// </summary>
    public int NewPointId { get => ++m_lastPointId;}

    void Awake()
    {
        pointLinks = new Dictionary<MapPoint, List<MapPoint>>();

        for (int i = 0; i < m_links.Count; ++i)
        {
            Link ln = m_links[i];

            if (ln != null)
            {
                // Each link is stored in both directions, and null links are skipped. Duplicate
                // links produce repeated neighbor entries.
                if (pointLinks.ContainsKey(ln.start))
                    pointLinks[ln.start].Add(ln.end);
                else
                    pointLinks.Add(ln.start, new List<MapPoint>() { ln.end });

                if (pointLinks.ContainsKey(ln.end))
                    pointLinks[ln.end].Add(ln.start);
                else
                    pointLinks.Add(ln.end, new List<MapPoint>() { ln.start });
            }
        }
    }

    void Start()
    {

    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        for (int i = 0; m_links != null && i < m_links.Count; ++i)
            if (m_links[i] != null && m_links[i].start && m_links[i].end)
                Gizmos.DrawLine(m_links[i].start.transform.position,
                    m_links[i].end.transform.position);
    }

    /// <summary>
    /// Explores outward from the start in breadth-first order. Each neighbor's cumulative distance
    /// is computed, and when a point is reached again by a shorter route, its distance and parent
    /// are replaced and it is queued again, so that its neighbors are reached by the shorter route
    /// too. The start must appear in some link, since its neighbor list is read directly.
    /// </summary>
    public List<MapPoint> FindPath(MapPoint start, MapPoint end, out float fullPathLength)
    {
        List<MapPoint> path = new List<MapPoint>();

        Dictionary<MapPoint, SearchPoint> searchPoints = new Dictionary<MapPoint, SearchPoint>();

        fullPathLength = 0;

        Queue<MapPoint> searchQueue = new Queue<MapPoint>();
        searchQueue.Enqueue(start);
        searchPoints.Add(start, new SearchPoint()
        {
            point = start,
            parent = null,
            pathLength = 0
        });

        while (searchQueue.Count > 0)
        {
            MapPoint nextPoint = searchQueue.Dequeue();

            SearchPoint curSearchPoint = searchPoints[nextPoint];

            List<MapPoint> pointNeighbors = pointLinks[nextPoint];

            for (int i = 0; i < pointNeighbors.Count; ++i)
            {
                MapPoint nextNeighbour = pointNeighbors[i];
                float neighbourPathLength = curSearchPoint.pathLength + Vector3.Distance(nextPoint.transform.position, nextNeighbour.transform.position);

                // A point seen for the first time is queued; one reached again by a shorter route is
                // queued again below.
                if (!searchPoints.ContainsKey(nextNeighbour))
                {                    
                    searchPoints.Add(nextNeighbour, new SearchPoint()
                    {
                        point = nextNeighbour,
                        parent = nextPoint,
                        pathLength = neighbourPathLength
                    });

                    searchQueue.Enqueue(pointNeighbors[i]);
                }
                else
                {
                    SearchPoint searchPoint = searchPoints[nextNeighbour];

                    if(neighbourPathLength < searchPoint.pathLength)
                    {
                        searchPoint.pathLength = neighbourPathLength;
                        searchPoint.parent = nextPoint;
                        searchQueue.Enqueue(nextNeighbour);
                    }
                        
                }
            }
        }

        // If the end was never reached, the result is an empty list and the length stays 0.
        if (searchPoints.ContainsKey(end))
        {
            SearchPoint curPoint = searchPoints[end];

            fullPathLength = curPoint.pathLength;

            path.Add(end);

            // Parents are followed back until the start, whose parent is null. The list is built
            // end-first and then reversed.
            while (curPoint.parent)
            {
                path.Add(curPoint.parent);

                curPoint = searchPoints[curPoint.parent];
            }

            path.Reverse();
        }

        return path;
    }

    public void Connect(MapPoint start, MapPoint end)
    {
        // The lookup matches either direction, so A–B and B–A count as the same link.
        Link existing = m_links.Find(x => (x.start == start && x.end == end) || (x.start == end && x.end == start));
        if (existing != null)
        {
            Debug.LogWarning("Link already exists!");
            return;
        }

        m_links.Add(new Link() { start = start, end = end });
    }

    public void Disconnect(MapPoint start, MapPoint end)
    {
        Link l = m_links.Find(x => (x.start == start && x.end == end) || (x.start == end && x.end == start));
        if (l != null)
        {
            m_links.Remove(l);
            return;
        }

        Debug.LogWarning("Nodes are not connected!");
    }

    public MapPoint GetPointById(int playerPointId)
    {
        // Only direct children are searched. Null is returned when no child has the id.
        int childCount = transform.childCount;

        for (int i = 0; i < childCount; ++i)
        {
            MapPoint p = transform.GetChild(i).GetComponent<MapPoint>();

            if (p && p.m_pointId == playerPointId)
                return p;
        }

        return null;
    }
}
