/// <summary>
/// The piece of a spline between two neighbouring nodes.
/// </summary>
public class SplineSegment
{
    public SplineSegment(Spline parentSpline, SplineNode startNode, SplineNode endNode)
    {
        ParentSpline = parentSpline;
        StartNode = startNode;
        EndNode = endNode;
    }

    public Spline ParentSpline { get; }

    public SplineNode StartNode { get; }

    public SplineNode EndNode { get; }

    /// <summary>
    /// The segment's share of the spline's length, as stored for the start node by the last
    /// UpdateSpline. Example: 3 units of a 12 unit spline give 0.25.
    /// </summary>
    public float NormalizedLength
    {
        get { return StartNode.Parameters[ParentSpline].Length; }
    }
}
