/*
 * Builds hills as a level holds them, activates them and steps engine frames, then checks the
 * generated meshes, the crossings and the spline maths. Each hill is an inactive object with a
 * Spline, child node objects, a SplineMeshHill, a SplineIntersector and SplineEvents. Level sets
 * up the camera and controller, Hill assembles a hill without activating it, and MeshHill adds its
 * mesh components. Loaded then activates the hill, so its components start with all their data in
 * place. Every test begins with Fresh.Start and builds its own objects.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Job 9: hills as a level holds them (a spline with its nodes, a SplineMeshHill, a
/// SplineIntersector and SplineEvents), run through the engine's frames.
/// </summary>
public class HillsTests
{
    /// <summary>The main camera at z -10, and the game controller with its outline parameters.</summary>
    internal static Camera Level()
    {
        // The crossing and screen-search tests project world points through this camera, so its z
        // of -10 sets the depth from which one hill covers another.
        var camera = Fresh.MainCamera(new Vector3(0f, 0f, -10f));

        var controller = new GameObject("Game Controller");
        controller.tag = "GameController";
        controller.AddComponent<GameController>();
        controller.AddComponent<OutlineParameters>();
        return camera;
    }

    /// <summary>
    /// A hill with nodes at the given world positions. Returned inactive with its data set, as a
    /// level holds it; SetActive(true) loads it.
    /// </summary>
    internal static Spline Hill(string name, params Vector3[] nodes)
    {
        var hill = new GameObject(name);
        // Components added to an inactive object get no Awake or OnEnable until it is activated,
        // so the spline, mesh and intersector start only once the nodes and settings are all in
        // place.
        hill.SetActive(false);
        var spline = hill.AddComponent<Spline>();
        foreach (Vector3 position in nodes)
        {
            var node = new GameObject("Node");
            // Parenting with worldPositionStays false and then setting the world position puts
            // each node exactly at the given point, whatever the hill's transform.
            node.transform.SetParent(hill.transform, false);
            node.transform.position = position;
            // Nodes go into splineNodesArray in argument order, which is the order the spline runs
            // through them.
            spline.splineNodesArray.Add(node.AddComponent<SplineNode>());
        }
        MeshHill(hill, spline);
        hill.AddComponent<SplineIntersector>();
        hill.AddComponent<SplineEvents>();
        return spline;
    }

    /// <summary>A SplineMeshHill of 10 segments and two layers on the object, along the spline.</summary>
    static SplineMeshHill MeshHill(GameObject gameObject, Spline spline)
    {
        gameObject.AddComponent<MeshFilter>();
        gameObject.AddComponent<MeshRenderer>();
        var mesh = gameObject.AddComponent<SplineMeshHill>();
        mesh.spline = spline;
        // Ten segments give 11 columns along the spline; two layers with a top and a bottom vertex
        // per column make 11 × 2 × 2 = 44 vertices, the count the first test expects.
        mesh.segmentCount = 10;
        // With WhenSplineChanged the mesh rebuilds after a node move without an explicit
        // UpdateMesh, which the moved-node test relies on.
        mesh.updateMode = SplineMeshHill.UpdateMode.WhenSplineChanged;
        // FromJsonOverwrite replaces only the fields named in the JSON, so the spline,
        // segmentCount and updateMode set above stay; splineOffsetProperties becomes two layers
        // with heights 0.2 and 0.8.
        JsonUtility.FromJsonOverwrite("{\"splineOffsetProperties\":[{\"Height\":0.2},{\"Height\":0.8}]}", mesh);
        return mesh;
    }

    /// <summary>
    /// Compares by Euclidean distance rather than per component, so the tolerance bounds the
    /// combined error over all three axes.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.001f)
    {
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
    }

    static Spline Loaded(Spline spline)
    {
        spline.gameObject.SetActive(true);
        return spline;
    }

    /// <summary>
    /// Nodes at x -4, 0 and 4 with the middle one raised make a symmetric arch, so parameter 0.5
    /// and mesh column 5 sit on the middle node.
    /// </summary>
    [Fact]
    public void HillMeshFollowsItsMovedNode()
    {
        Fresh.Start();
        Level();
        Spline spline = Loaded(Hill("Hill", new Vector3(-4f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(4f, 0f, 0f)));
        Fresh.Frames(2);
        Mesh mesh = spline.GetComponent<MeshFilter>().sharedMesh;
        // 11 columns, a top and a bottom vertex in each of the two layers.
        Assert.Equal(44, mesh.vertexCount);
        // Vertices come in a pair per column, so column 5, the middle of 0..10, starts at index 10
        // at the node's height 1; its partner at index 11 lies 0.2 lower, at 0.8.
        Near(new Vector3(0f, 1f, 0f), mesh.vertices[10]);
        Assert.Equal(0.8f, mesh.vertices[11].y, 4);

        // Only the transform moves and no update call follows, so the next frame has to notice the
        // change and rebuild both the spline and the mesh.
        spline.splineNodesArray[1].transform.position = new Vector3(0f, 3f, 0f);
        Fresh.Frames(1);

        Assert.Equal(3f, spline.GetPositionOnSpline(0.5f).y, 4);
        mesh = spline.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(3f, mesh.vertices[10].y, 4);
        // Index 0 is the first column and index 20 the first vertex of column 10, so the ends stay
        // at x -4 and 4 while the middle rises.
        Assert.Equal(-4f, mesh.vertices[0].x, 4);
        Assert.Equal(4f, mesh.vertices[20].x, 4);
    }

    /// <summary>
    /// A rises from y 0 to 2 at z 0 and B falls from y 2 to 0 at z 2, so they are apart in depth
    /// yet cross on screen.
    /// </summary>
    [Fact]
    public void CrossingHillsGetAnIntersectionWhereTheyCross()
    {
        Fresh.Start();
        Level();
        Spline a = Loaded(Hill("A", new Vector3(-4f, 0f, 0f), new Vector3(4f, 2f, 0f)));
        Spline b = Loaded(Hill("B", new Vector3(-4f, 2f, 2f), new Vector3(4f, 0f, 2f)));
        Fresh.Frames(1);

        var ia = a.GetComponent<SplineIntersector>();
        var ib = b.GetComponent<SplineIntersector>();
        // Assert.Single checks that each hill has exactly one crossing and returns it; the two
        // records must point at each other through other.
        Intersection onA = Assert.Single(ia.intersections.Values);
        Intersection onB = Assert.Single(ib.intersections.Values);
        Assert.Same(onB, onA.other);
        Assert.Same(onA, onB.other);
        Assert.Same(b, onB.Spline);
        // Seen from the camera at z -10, a at x -1/3 covers b at x -0.4.
        // (Lines are nudged 0.1 below the splines, so the points lie a little beside it.)
        Near(new Vector3(-1f / 3f, 11f / 12f, 0f), onA.Position, 0.1f);
        Near(new Vector3(-0.4f, 1.1f, 2f), onB.Position, 0.1f);
        // On A, x -1/3 lies (-1/3 + 4) / 8 = 11/24 of the way from x -4 to 4; it is checked to one
        // decimal because the line nudge shifts the point slightly.
        Assert.Equal(11f / 24f, onA.Parameter, 1);
        Assert.Equal(2f, onA.depth, 3);
        Assert.Equal((int)SplineLine.IntersectionType.Perfect, onA.type);
        Assert.Contains(onB, onA.GetNeighbours());

        // Moved apart, they no longer cross.
        b.transform.position = new Vector3(20f, 0f, 0f);
        // After a frame and an UpdateData on b alone, both dictionaries are empty, so dropping the
        // crossing on one side clears its partner too.
        Fresh.Frames(1);
        ib.UpdateData();
        Assert.Empty(ia.intersections);
        Assert.Empty(ib.intersections);
    }

    /// <summary>
    /// B starts at x -10..-6, left of A's start at x -4, as the child of a gravity-free rigidbody,
    /// so only the body's velocity carries it across A.
    /// </summary>
    [Fact]
    public void MovingBodyUpdatesTheIntersectionsOfItsHills()
    {
        Fresh.Start();
        Level();
        Spline a = Loaded(Hill("A", new Vector3(-4f, 0f, 0f), new Vector3(4f, 2f, 0f)));
        var platform = new GameObject("Platform");
        var body = platform.AddComponent<Rigidbody>();
        body.useGravity = false;
        Spline b = Hill("B", new Vector3(-10f, 2f, 0f), new Vector3(-6f, 0f, 0f));
        b.transform.SetParent(platform.transform, true);
        Loaded(b);
        // UpdateSplines sits on the moving body, while the crossing is checked on its child hill
        // B.
        platform.AddComponent<UpdateSplines>();
        Fresh.Frames(2);
        Assert.Empty(a.GetComponent<SplineIntersector>().intersections);

        // At 3 units per second along x, 150 frames carry B from its start left of A far enough to
        // cross it.
        body.velocity = new Vector3(3f, 0f, 0f);
        Fresh.Frames(150);

        Intersection crossing = Assert.Single(b.GetComponent<SplineIntersector>().intersections.Values);
        Assert.Same(a, crossing.other.Spline);
    }

    /// <summary>
    /// A linear rope from x 0 to 4 with 8 segments has 9 columns of two vertices, 18 in all; the
    /// updater lowers this to segmentsWhenUpdated while an update runs.
    /// </summary>
    [Fact]
    public void SplineMeshFollowsItsSplineAndTheUpdaterLowersItsSegments()
    {
        Fresh.Start();
        var rope = new GameObject("Rope");
        rope.SetActive(false);
        var spline = rope.AddComponent<Spline>();
        spline.interpolationMode = Spline.InterpolationMode.Linear;
        spline.AddSplineNode().transform.position = new Vector3(0f, 0f, 0f);
        spline.AddSplineNode().transform.position = new Vector3(4f, 0f, 0f);
        rope.AddComponent<MeshFilter>();
        var splineMesh = rope.AddComponent<SplineMesh>();
        splineMesh.segmentCount = 8;
        splineMesh.width = 1f;
        var updater = rope.AddComponent<SplineUpdater>();
        updater.segmentsWhenUpdated = 2;
        var handle = new GameObject("Handle");
        handle.transform.SetParent(rope.transform, false);
        var draggable = handle.AddComponent<DraggableEvents>();
        rope.SetActive(true);
        Fresh.Frames(1);

        Mesh mesh = rope.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(18, mesh.vertexCount);
        // Index 9 is the second vertex of column 4, the middle at x 4 × 4/8 = 2, lying half the
        // width of 1 above the spline.
        Near(new Vector3(2f, 0.5f, 0f), mesh.vertices[9]);

        // BeginUpdate drops the rope to 2 segments, so after the next frame there are 3 columns
        // and 6 vertices.
        updater.BeginUpdate(Vector3.zero);
        spline.splineNodesArray[1].transform.position = new Vector3(4f, 2f, 0f);
        Fresh.Frames(1);
        mesh = rope.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(6, mesh.vertexCount);
        // Vertices 4 and 5 are the pair of the last column, so their midpoint is the moved end
        // node at (4,2,0).
        Near(new Vector3(4f, 2f, 0f), (mesh.vertices[4] + mesh.vertices[5]) / 2f);

        // The handle's drag callbacks are called directly with a bare PointerEventData; ending the
        // drag restores 8 segments and, after a frame, 18 vertices.
        var pointer = new UnityEngine.EventSystems.PointerEventData(null);
        draggable.OnBeginDrag(pointer);
        draggable.OnEndDrag(pointer);
        Fresh.Frames(1);
        Assert.Equal(8, splineMesh.segmentCount);
        Assert.Equal(18, rope.GetComponent<MeshFilter>().sharedMesh.vertexCount);
    }

    /// <summary>
    /// The main hill covers parameters 0.25 to 0.75, so on a spline from x -4 to 4 it starts at -4
    /// + 0.25 × 8 = -2; the Left end piece, a child with its own SplineMeshHill on the same spline,
    /// covers the rest up to that start.
    /// </summary>
    [Fact]
    public void EndPieceTakesTheRestOfItsParentHill()
    {
        Fresh.Start();
        Level();
        Spline spline = Hill("Hill", new Vector3(-4f, 0f, 0f), new Vector3(4f, 0f, 0f));
        var hill = spline.GetComponent<SplineMeshHill>();
        hill.splitMode = SplineMeshHill.SplitMode.BySplineParameter;
        hill.segmentStart = 0.25f;
        hill.segmentEnd = 0.75f;
        var end = new GameObject("Left End");
        end.transform.SetParent(spline.transform, false);
        MeshHill(end, spline);
        end.AddComponent<SyncSplineMesh>().side = SyncSplineMesh.Side.Left;
        Loaded(spline);
        Fresh.Frames(1);

        Assert.Equal(-2f, spline.GetComponent<MeshFilter>().sharedMesh.vertices[0].x, 3);
        var endMesh = end.GetComponent<SplineMeshHill>();
        Assert.Equal(SplineMeshHill.SplitMode.BySplineParameter, endMesh.splitMode);
        Vector3[] vertices = end.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.Equal(-4f, vertices[0].x, 3);
        // With 10 segments, index 20 is the first vertex of the last column, so the end piece runs
        // from x -4 to the main hill's start at -2.
        Assert.Equal(-2f, vertices[20].x, 3);
    }

    /// <summary>
    /// Nodes at (0,0), (3,0) and (3,4) give segments of 3 and 4 and a length of 7, so normalized
    /// parameters are distances divided by 7.
    /// </summary>
    [Fact]
    public void SplineGivesPositionsTangentsAndParametersAlongItsLength()
    {
        Fresh.Start();
        var gameObject = new GameObject("Path");
        var spline = gameObject.AddComponent<Spline>();
        spline.interpolationMode = Spline.InterpolationMode.Linear;
        spline.AddSplineNode().transform.position = new Vector3(0f, 0f, 0f);
        spline.AddSplineNode().transform.position = new Vector3(3f, 0f, 0f);
        spline.AddSplineNode().transform.position = new Vector3(3f, 4f, 0f);
        spline.UpdateSpline();

        Assert.Equal(7f, spline.Length, 4);
        Assert.Equal(2, spline.SegmentCount);
        Assert.Equal(3f / 7f, spline.SplineSegments[0].NormalizedLength, 4);
        Assert.Equal(4f / 7f, spline.SplineSegments[1].NormalizedLength, 4);
        Assert.Same(spline.SplineNodes[1], spline.SplineSegments[1].StartNode);
        Assert.Equal(3f / 7f, spline.SplineNodes[1].Parameters[spline].PosInSpline, 4);
        Assert.Equal(0.5f, spline.ConvertDistanceToNormalizedParameter(3.5f), 4);
        Assert.Equal(3.5f, spline.ConvertNormalizedParameterToDistance(0.5f), 4);
        // Parameter 0.5 is distance 3.5, which is 0.5 past the corner at (3,0), so the point is
        // (3,0.5,0).
        Near(new Vector3(3f, 0.5f, 0f), spline.GetPositionOnSpline(0.5f));
        // 0.2 lies before the corner at 3/7 ≈ 0.43, so the tangent is +x; 0.8 lies after it, so
        // the tangent is +y.
        Near(new Vector3(1f, 0f, 0f), spline.GetTangentToSpline(0.2f));
        Near(new Vector3(0f, 1f, 0f), spline.GetTangentToSpline(0.8f));
        // A parameter of 2, beyond the end, yields the last node rather than a point extrapolated
        // past it.
        Near(new Vector3(3f, 4f, 0f), spline.GetPositionOnSpline(2f));
        // The nearest point to (5,2) is (3,2) on the second segment, at distance 3 + 2 = 5, so the
        // parameter is 5/7.
        Assert.Equal(5f / 7f, spline.GetClosestPointParam(new Vector3(5f, 2f, 0f)), 3);
        Near(new Vector3(0f, 1f, 0f), new SplinePosition(spline, 0.8f).Rotation * Vector3.forward);

        // A curved spline passes through its nodes; the closest parameter is the nearest point.
        spline.interpolationMode = Spline.InterpolationMode.Hermite;
        spline.UpdateSpline();
        float atNode = spline.SplineNodes[1].Parameters[spline].PosInSpline;
        Near(new Vector3(3f, 0f, 0f), spline.GetPositionOnSpline(atNode));
        Vector3 point = new Vector3(1f, 3f, 0f);
        float closest = spline.GetClosestPointParam(point);
        // Samples the curve at 201 even parameters and checks that none is closer to the point
        // than the returned one, with 0.0001 allowed for rounding.
        for (int i = 0; i <= 200; i++)
            Assert.True(Vector3.Distance(spline.GetPositionOnSpline(closest), point) <= Vector3.Distance(spline.GetPositionOnSpline(i / 200f), point) + 0.0001f);
    }

    /// <summary>
    /// Nodes placed before the first frame leave HasBeenUpdated false; a later node move triggers a
    /// rebuild stamped with that frame's number.
    /// </summary>
    [Fact]
    public void SplineRebuildsWhenItsNodesMoveUnlessToldNotTo()
    {
        Fresh.Start();
        var gameObject = new GameObject("Path");
        var spline = gameObject.AddComponent<Spline>();
        spline.AddSplineNode().transform.position = new Vector3(0f, 0f, 0f);
        GameObject last = spline.AddSplineNode();
        last.transform.position = new Vector3(4f, 0f, 0f);
        Fresh.Frames(3);
        Assert.False(spline.HasBeenUpdated);

        last.transform.position = new Vector3(8f, 0f, 0f);
        Fresh.Frames(1);
        Assert.Equal(8f, spline.Length, 3);
        Assert.Equal(Time.frameCount, spline.UpdateFrame);
        Assert.True(spline.HasBeenUpdated);

        // With DoNotUpdate a node move is ignored across frames, and only an explicit UpdateSpline
        // picks up the new length of 2.
        spline.updateMode = Spline.UpdateMode.DoNotUpdate;
        last.transform.position = new Vector3(2f, 0f, 0f);
        Fresh.Frames(2);
        Assert.Equal(8f, spline.Length, 3);
        spline.UpdateSpline();
        Assert.Equal(2f, spline.Length, 3);
    }

    /// <summary>
    /// Both hills lie at z 0 and cross at x 0, which is parameter 0.5 on A; A is transitional,
    /// while B blocks every direction and admits only Character.
    /// </summary>
    [Fact]
    public void IntersectorRulesForDirectionsTagsAndTransitions()
    {
        Fresh.Start();
        Level();
        Spline a = Hill("A", new Vector3(-4f, 0f, 0f), new Vector3(4f, 2f, 0f));
        var road = a.GetComponent<SplineIntersector>();
        road.transitional = true;
        Loaded(a);
        Spline b = Hill("B", new Vector3(-4f, 2f, 0f), new Vector3(4f, 0f, 0f));
        var wall = b.GetComponent<SplineIntersector>();
        wall.direction = Intersector.Direction.Block;
        wall.allowedTags = new[] { "Character" };
        Loaded(b);
        Fresh.Frames(1);

        // A transitional intersector records no crossing with a blocking one.
        road.UpdateData();
        Assert.Empty(road.intersections);
        Assert.Empty(wall.intersections);
        Assert.False(wall.AllowDirection(0));
        Assert.True(wall.CanUse("Character"));
        Assert.False(wall.CanUse("Companion"));
        Assert.True(road.CanUse("Companion"));
        wall.direction = Intersector.Direction.Forward;
        Assert.True(wall.AllowDirection(1) && wall.AllowDirection(0) && !wall.AllowDirection(-1));

        road.transitional = false;
        // With transitional off, one UpdateData on road also records the crossing on wall.
        road.UpdateData();
        Assert.Single(wall.intersections);
        var adjacent = new System.Collections.Generic.List<Intersection>();
        // From parameter 0.9 the crossing at 0.5 lies behind, so a search in direction -1 finds it
        // and one in direction 1 finds nothing.
        Assert.Equal(1, road.GetAdjacentIntersections(0.9f, adjacent, -1));
        Assert.Equal(0, road.GetAdjacentIntersections(0.9f, adjacent, 1));

        // Disabled, its crossings go from its neighbours too.
        b.gameObject.SetActive(false);
        // No frame is stepped: deactivating b clears road's crossings at once.
        Assert.Empty(road.intersections);
    }

    /// <summary>
    /// Low lies along y -2 and High along y 2; the screen point of (1,1.5,0) is nearer High, which
    /// admits only the Character tag.
    /// </summary>
    [Fact]
    public void ScreenSearchFindsTheNearestHillWithinTheFilter()
    {
        Fresh.Start();
        Camera camera = Level();
        Spline low = Loaded(Hill("Low", new Vector3(-4f, -2f, 0f), new Vector3(4f, -2f, 0f)));
        Spline high = Loaded(Hill("High", new Vector3(-4f, 2f, 0f), new Vector3(4f, 2f, 0f)));
        high.GetComponent<Intersector>().allowedTags = new[] { "Character" };
        Fresh.Frames(1);

        Vector2 point = camera.WorldToScreenPoint(new Vector3(1f, 1.5f, 0f));
        ISplinePosition found = SplineIntersector.FindClosest(point);
        Assert.Same(high, found.Spline);
        // The found position is the point on High straight above the query, (1,2,0).
        Near(new Vector3(1f, 2f, 0f), found.Position, 0.01f);
        var ordered = Intersector.OrderByClosest(point, null);
        Assert.Same(low, ordered.Values[1].Spline);

        // Asking with the tag Companion skips High, so the farther Low is returned.
        Assert.Same(low, SplineIntersector.FindClosest(point, new Intersector.Filter(1000f, "Companion", false, false, Vector2.one)).Spline);
        Assert.Null(SplineIntersector.FindClosest(point, new Intersector.Filter(10f, "", false, false, Vector2.one)));
    }

    [Fact]
    public void HillMeshesBuildWholeWithAColliderRowAtTheEndOrFromAReusedBuilder()
    {
        Fresh.Start();
        Level();
        Spline spline = Hill("Hill", new Vector3(-4f, 0f, 0f), new Vector3(4f, 0f, 0f));
        var hill = spline.GetComponent<SplineMeshHill>();
        // GenerateCollider is set before activation, so the first build already includes it.
        Fresh.SetField(hill, "GenerateCollider", true);
        Loaded(spline);
        Fresh.Frames(1);
        // Each layer's ridge row carries shader normals like its other vertices.
        Mesh mesh = spline.GetComponent<MeshFilter>().sharedMesh;
        // 66 is the 44 vertices of the plain hill plus 22 more, a row of 11 for each layer.
        Assert.Equal(66, mesh.vertexCount);
        Assert.Equal(66, mesh.normals.Length);

        // A linear hill split up to just past its last node ends at that node.
        spline.interpolationMode = Spline.InterpolationMode.Linear;
        spline.UpdateSpline();
        hill.splitMode = SplineMeshHill.SplitMode.BySplineParameter;
        // segmentEnd 1.01 asks for slightly more than the whole spline, yet the last vertex still
        // lands at the final node's x of 4.
        hill.segmentEnd = 1.01f;
        hill.UpdateMesh();
        Vector3[] vertices = spline.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.Equal(4f, vertices[vertices.Length - 1].x, 3);

        // A builder refills a mesh with fewer vertices, and lets go of its submeshes.
        var builder = new MeshBuilder();
        builder.SetSubmeshCount(1);
        builder.Vertices.AddRange(new[] { Vector3.zero, Vector3.up, Vector3.right, Vector3.one });
        builder.AddTriangle(0, 1, 3, 0);
        builder.AddTriangle(0, 3, 2, 0);
        // SetMesh fills the given mesh and returns it, so the same Mesh can be refilled below with
        // one triangle on three vertices instead of two on four.
        mesh = builder.SetMesh(new Mesh());
        builder.Clear();
        builder.Vertices.AddRange(new[] { Vector3.zero, Vector3.up, Vector3.right });
        builder.AddTriangle(0, 1, 2, 0);
        builder.SetMesh(mesh);
        Assert.Equal(3, mesh.vertexCount);
        // Only the new triangle remains, so nothing from the four-vertex fill survives the refill.
        Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
        builder.Dispose();
        Assert.Empty(builder.SubMeshIndices);
    }

    [Fact]
    public void LinesRotationsAndCrossingsAtOneScreenX()
    {
        Fresh.Start();
        Camera camera = Level();
        // Each end of a line is nudged along its own node's normal.
        var line = new SplineLine(Vector3.zero, new Vector3(4f, 0f, 0f), Vector3.up, Vector3.right, 0.1f, 0.2f);
        // End is in screen coordinates, so it is compared with the projection of (3.9,0,0), the
        // end point 0.1 off x 4.
        Near(camera.WorldToScreenPoint(new Vector3(3.9f, 0f, 0f)), line.End);

        Assert.Equal(30f, Quaternion.Euler(30f, 0f, 0f).RotationX(), 3);
        Assert.Equal(40f, Quaternion.Euler(0f, 40f, 0f).RotationY(), 3);
        Assert.Equal(50f, Quaternion.Euler(0f, 0f, 50f).RotationZ(), 3);

        // A debug cube is drawn before Start has run, as the editor's scene view draws it.
        Fresh.StraightSpline("Path", Vector3.zero, Vector3.one).gameObject.AddComponent<SplineDebugger>().gameObject.SendMessage("OnDrawGizmos", null, SendMessageOptions.RequireReceiver);
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("[Error]"));

        // On a wide screen a wall crosses a road's main and side line at one x beyond 2048 pixels.
        Screen.SetSize(3840, 2160);
        Spline wall = Loaded(Hill("Wall", new Vector3(2.5f, -3f, 0f), new Vector3(2.5f, 3f, 0f)));
        Loaded(Hill("Road", new Vector3(-4f, 1.2f, 0f), new Vector3(4f, 1.2f, 0f)));
        Fresh.Frames(1);
        // Confirms that the crossing lies beyond 2048 pixels at this screen size, so the
        // wide-screen case really arises.
        Assert.True(camera.WorldToScreenPoint(new Vector3(2.5f, 1f, 0f)).x > 2048f);
        Assert.NotEmpty(wall.GetComponent<SplineIntersector>().intersections);
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("[Error]"));
    }

    /// <summary>
    /// The ramp rides a SplineAligned platform that is first placed on Track, where the ramp does
    /// not cross the wall standing at x 4.
    /// </summary>
    [Fact]
    public void HillOnAnAlignedPlatformUpdatesWhenTheSplineItNowRidesIsShaped()
    {
        Fresh.Start();
        Level();
        Spline track = Loaded(Hill("Track", new Vector3(-4f, -3f, 0f), new Vector3(4f, -3f, 0f)));
        Spline other = Loaded(Hill("Other", new Vector3(-4f, -6f, 0f), new Vector3(4f, -6f, 0f)));
        Spline wall = Loaded(Hill("Wall", new Vector3(4f, -8f, 0f), new Vector3(4f, 2f, 0f)));
        var platform = Fresh.Inactive("Platform");
        var aligned = platform.AddComponent<SplineAligned>();
        Fresh.SetField(aligned, "spline", track);
        Spline ramp = Hill("Ramp", new Vector3(-1f, 0f, 0f), new Vector3(1f, 2f, 0f));
        ramp.transform.SetParent(platform.transform, false);
        Loaded(ramp);
        platform.SetActive(true);
        Fresh.Frames(1);
        var crossings = ramp.GetComponent<SplineIntersector>().intersections;
        Assert.DoesNotContain(crossings.Values, c => c.other.Spline == wall);

        aligned.Spline = other;
        // Parameter 1 is Other's end at x 4, where the wall stands.
        aligned.Parameter = 1f;
        Fresh.Frames(1);
        // ShapingDone on the spline the platform now rides updates the ramp's crossings, which
        // then include the wall.
        other.GetComponent<SplineEvents>().ShapingDone();
        Assert.Contains(crossings.Values, c => c.other.Spline == wall);
    }
}
