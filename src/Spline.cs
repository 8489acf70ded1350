using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A curve through the positions of its nodes. The normalized parameter runs from 0 at the first
/// node to 1 at the last and is proportional to arc length, so parameter 0.5 is halfway along the
/// curve. A table of chord lengths, rebuilt by UpdateSpline, maps a parameter onto a segment.
/// </summary>
[AddComponentMenu("SuperSplines/Spline")]
public class Spline : MonoBehaviour
{
    public enum InterpolationMode
    {
        Hermite, Linear
    }

    /// <summary>
    /// Always rebuilds the curve in any frame in which a node has moved; DoNotUpdate leaves that to
    /// explicit UpdateSpline calls.
    /// </summary>
    public enum UpdateMode
    {
        Always, DoNotUpdate
    }

    /// <summary>
    /// Chords per segment in the arc-length table of a Hermite spline. A linear segment needs one.
    /// </summary>
    const int hermiteSamples = 32;

    public InterpolationMode interpolationMode = InterpolationMode.Hermite;
    public UpdateMode updateMode = UpdateMode.Always;

    /// <summary>
    /// The nodes in curve order. Null entries (destroyed nodes) are skipped.
    /// </summary>
    public List<SplineNode> splineNodesArray = new List<SplineNode>();

    // The state of the last UpdateSpline. Positions, normals and tensions are copies, so the curve
    // stays as it was until the next update even if nodes move.
    SplineNode[] nodes;
    Vector3[] positions;
    Vector3[] normals;
    float[] tensions;
    SplineSegment[] segments;
    float[] sampleDistances;
    int samplesPerSegment;
    float length;
    int updateFrame = -1;

    public SplineNode[] SplineNodes
    {
        get
        {
            CheckUpdated();
            return nodes;
        }
    }

    public SplineSegment[] SplineSegments
    {
        get
        {
            CheckUpdated();
            return segments;
        }
    }

    public int SegmentCount
    {
        get { return SplineSegments.Length; }
    }

    /// <summary>
    /// Arc length in world units.
    /// </summary>
    public float Length
    {
        get
        {
            CheckUpdated();
            return length;
        }
    }

    /// <summary>
    /// The frame of the last UpdateSpline.
    /// </summary>
    public int UpdateFrame
    {
        get { return updateFrame; }
    }

    /// <summary>
    /// True in the frame of an update and in the frame after it, so a reader that runs before the
    /// spline within a frame still sees the update once.
    /// </summary>
    public bool HasBeenUpdated
    {
        get { return updateFrame >= Time.frameCount - 1; }
    }

    void Update()
    {
        if (updateMode == UpdateMode.Always && NodesChanged())
            UpdateSpline();
    }

    void LateUpdate()
    {
        // Catches nodes moved by other scripts' Update after this spline's own Update.
        if (updateMode == UpdateMode.Always && NodesChanged())
            UpdateSpline();
    }

    /// <summary>
    /// Creates a node as a child of this spline at its origin and appends it to the nodes.
    /// </summary>
    public GameObject AddSplineNode()
    {
        GameObject nodeObject = new GameObject("Spline Node");
        nodeObject.transform.SetParent(transform, false);
        SplineNode node = nodeObject.AddComponent<SplineNode>();
        node.spline = this;
        splineNodesArray.Add(node);
        return nodeObject;
    }

    /// <summary>
    /// Rebuilds the curve from the nodes' current positions, normals and tensions, and stores each
    /// node's parameter and its segment's normalized length in node.Parameters[this].
    /// </summary>
    public void UpdateSpline()
    {
        List<SplineNode> validNodes = new List<SplineNode>(splineNodesArray.Count);
        foreach (SplineNode node in splineNodesArray)
        {
            if (node != null)
                validNodes.Add(node);
        }

        nodes = validNodes.ToArray();
        int count = nodes.Length;
        positions = new Vector3[count];
        normals = new Vector3[count];
        tensions = new float[count];
        for (int i = 0; i < count; i++)
        {
            positions[i] = nodes[i].Position;
            normals[i] = nodes[i].TransformedNormal;
            tensions[i] = nodes[i].tension;
            if (nodes[i].spline == null)
                nodes[i].spline = this;
        }

        int segmentCount = Mathf.Max(count - 1, 0);
        samplesPerSegment = interpolationMode == InterpolationMode.Linear ? 1 : hermiteSamples;
        sampleDistances = new float[segmentCount * samplesPerSegment + 1];
        Vector3 last = count > 0 ? positions[0] : transform.position;
        for (int s = 0; s < segmentCount; s++)
        {
            for (int k = 1; k <= samplesPerSegment; k++)
            {
                int index = s * samplesPerSegment + k;
                Vector3 point = Interpolate(s, (float)k / samplesPerSegment);
                sampleDistances[index] = sampleDistances[index - 1] + Vector3.Distance(last, point);
                last = point;
            }
        }
        length = sampleDistances[sampleDistances.Length - 1];

        segments = new SplineSegment[segmentCount];
        for (int s = 0; s < segmentCount; s++)
            segments[s] = new SplineSegment(this, nodes[s], nodes[s + 1]);

        for (int i = 0; i < count; i++)
        {
            NodeParameters parameters = nodes[i].Parameters[this];
            float start = sampleDistances[i * samplesPerSegment];
            float end = i < segmentCount ? sampleDistances[(i + 1) * samplesPerSegment] : start;
            parameters.position = length > 0f ? start / length : 0f;
            parameters.length = length > 0f ? (end - start) / length : 0f;
        }

        updateFrame = Time.frameCount;
    }

    public float ConvertNormalizedParameterToDistance(float param)
    {
        return param * Length;
    }

    public float ConvertDistanceToNormalizedParameter(float distance)
    {
        float splineLength = Length;
        return splineLength > 0f ? distance / splineLength : 0f;
    }

    /// <summary>
    /// World position at a parameter; parameters outside 0..1 give the end points.
    /// </summary>
    public Vector3 GetPositionOnSpline(float param)
    {
        int segment;
        float u;
        if (!Locate(param, out segment, out u))
            return positions.Length == 1 ? positions[0] : transform.position;

        return Interpolate(segment, u);
    }

    /// <summary>
    /// Unit direction of the curve at a parameter (towards higher parameters).
    /// </summary>
    public Vector3 GetTangentToSpline(float param)
    {
        int segment;
        float u;
        if (!Locate(param, out segment, out u))
            return Vector3.zero;

        return Derivative(segment, u).normalized;
    }

    /// <summary>
    /// The nodes' normals blended along the segment and made perpendicular to the tangent.
    /// </summary>
    public Vector3 GetNormalToSpline(float param)
    {
        int segment;
        float u;
        if (!Locate(param, out segment, out u))
            return positions.Length == 1 ? normals[0] : Vector3.up;

        Vector3 normal = Vector3.Lerp(normals[segment], normals[segment + 1], u);
        Vector3 tangent = Derivative(segment, u).normalized;
        Vector3 perpendicular = normal - Vector3.Dot(normal, tangent) * tangent;
        return perpendicular.sqrMagnitude > 0.000001f ? perpendicular.normalized : normal.normalized;
    }

    /// <summary>
    /// Rotation looking along the tangent with the normal as up.
    /// </summary>
    public Quaternion GetOrientationOnSpline(float param)
    {
        return Quaternion.LookRotation(GetTangentToSpline(param), GetNormalToSpline(param));
    }

    /// <summary>
    /// Parameter of the curve point closest to a world point, searched between start and end:
    /// first every step, then, for each further iteration, around the best parameter so far with a
    /// tenth of the step.
    /// </summary>
    public float GetClosestPointParam(Vector3 point, int iterations = 5, float start = 0f, float end = 1f, float step = .01f)
    {
        float best = start;
        float bestDistance = float.MaxValue;
        float from = start, to = end;
        for (int iteration = 0; iteration < Mathf.Max(iterations, 1); iteration++)
        {
            int count = Mathf.Max(Mathf.CeilToInt((to - from) / step), 1);
            for (int i = 0; i <= count; i++)
            {
                float param = Mathf.Min(from + step * i, to);
                float distance = (GetPositionOnSpline(param) - point).sqrMagnitude;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = param;
                }
            }

            from = Mathf.Max(best - step, start);
            to = Mathf.Min(best + step, end);
            step /= 10f;
        }
        return best;
    }

    void CheckUpdated()
    {
        if (nodes == null)
            UpdateSpline();
    }

    /// <summary>
    /// True when the valid nodes or their positions differ from those of the last update.
    /// </summary>
    bool NodesChanged()
    {
        if (nodes == null)
            return true;

        int index = 0;
        foreach (SplineNode node in splineNodesArray)
        {
            if (node == null)
                continue;
            if (index >= nodes.Length || nodes[index] != node || positions[index] != node.Position)
                return true;
            index++;
        }
        return index != nodes.Length;
    }

    /// <summary>
    /// Finds the segment and the local position u (0..1) in it for a parameter. False when there
    /// are fewer than two nodes, so there is no segment.
    /// </summary>
    bool Locate(float param, out int segment, out float u)
    {
        CheckUpdated();
        segment = 0;
        u = 0f;
        if (positions.Length < 2)
            return false;

        float distance = Mathf.Clamp01(param) * length;
        int low = 0, high = sampleDistances.Length - 1;
        while (high - low > 1)
        {
            int middle = (low + high) / 2;
            if (sampleDistances[middle] <= distance)
                low = middle;
            else
                high = middle;
        }

        float chord = sampleDistances[high] - sampleDistances[low];
        float fraction = chord > 0f ? (distance - sampleDistances[low]) / chord : 0f;
        segment = low / samplesPerSegment;
        u = (low % samplesPerSegment + fraction) / samplesPerSegment;
        return true;
    }

    Vector3 Interpolate(int segment, float u)
    {
        Vector3 p1 = positions[segment], p2 = positions[segment + 1];
        if (interpolationMode == InterpolationMode.Linear)
            return p1 + (p2 - p1) * u;

        float u2 = u * u, u3 = u2 * u;
        return (2f * u3 - 3f * u2 + 1f) * p1 + (u3 - 2f * u2 + u) * NodeTangent(segment)
            + (-2f * u3 + 3f * u2) * p2 + (u3 - u2) * NodeTangent(segment + 1);
    }

    Vector3 Derivative(int segment, float u)
    {
        Vector3 p1 = positions[segment], p2 = positions[segment + 1];
        if (interpolationMode == InterpolationMode.Linear)
            return p2 - p1;

        float u2 = u * u;
        return (6f * u2 - 6f * u) * p1 + (3f * u2 - 4f * u + 1f) * NodeTangent(segment)
            + (-6f * u2 + 6f * u) * p2 + (3f * u2 - 2f * u) * NodeTangent(segment + 1);
    }

    /// <summary>
    /// Catmull-Rom tangent at a node, scaled by its tension. An end node mirrors its neighbour, so
    /// a spline of two nodes is a straight line.
    /// </summary>
    Vector3 NodeTangent(int index)
    {
        Vector3 position = positions[index];
        Vector3 previous = index > 0 ? positions[index - 1] : 2f * position - positions[index + 1];
        Vector3 next = index < positions.Length - 1 ? positions[index + 1] : 2f * position - positions[index - 1];
        return (next - previous) * (0.5f * tensions[index]);
    }
}
