/*
 * Checks the procedural meshes and related helpers: SplineRenderNode ribbons with end caps, mitred
 * joints and UV tiling, halo nodes, SimplePlane quads, TextureMover scrolling and position tweens.
 * It also checks the batching path, where RootController hands a root to RenderProxy and
 * SuperOptimizer merges meshes by material into pooled CombinerPoolProxy children. Plane builds
 * flat 2 by 2 pieces tagged BatchItem, and LastMesh reads the mesh just built.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RenderTests : GameTest
{
    [Fact]
    public void SplineBuildsRibbonCapsAndContinuesUvFromStart()
    {
        Vector3[] shape = { new Vector3(0, 0, 0), new Vector3(0, 0, 4) };
        // Width 2 gives a half-width of 1, so the ribbon edges lie at x = 1 and x = -1 around the
        // centre line.
        var node = new SplineRenderNode(shape, Mat("furrow"), 2f, 0f);
        node.SetUVStart(3f);
        node.SetShape(shape);

        Mesh mesh = LastMesh();
        Assert.Equal(new[] { new Vector3(1, 0, 4), new Vector3(1, 0, 0), new Vector3(0, 0, 0),
                             new Vector3(0, 0, 4), new Vector3(-1, 0, 0), new Vector3(-1, 0, 4),
                             // start cap, half a width behind the first point
                             new Vector3(1, 0, 0), new Vector3(1, 0, -1), new Vector3(0, 0, -1),
                             new Vector3(0, 0, 0), new Vector3(-1, 0, -1), new Vector3(-1, 0, 0) },
             mesh.vertices.Take(12));
        // The end cap likewise reaches half a width past the last point, to z 5.
        Assert.Equal(new Vector3(0, 0, 5), mesh.vertices[15]);
        // 4 units at width 2 is one whole U tile, after the given start of 3.
        Assert.Equal(new[] { new Vector2(4, 0), new Vector2(3, 0), new Vector2(3, 0.25f), new Vector2(4, 0.25f),
                             new Vector2(3, 0.5f), new Vector2(4, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0, 0.5f) },
                     mesh.uv.Take(8));
        // uvCurrentStart is left at 4 for the next shape to continue from. The 36 indices make 12
        // triangles: four for the strip and four for each cap.
        Assert.Equal((4f, 36), (node.uvCurrentStart, mesh.triangles.Length));
    }

    [Fact]
    public void SplineJointIsMitredOnGentleTurnsOnlyAndSharpCornerKeepsSquareEnds()
    {
        new SplineRenderNode(new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 4), new Vector3(4, 0, 8) },
                             Mat("furrow"), 2f, 0f);
        Vector3[] gentle = LastMesh().vertices;
        float tan = Mathf.Sqrt(2) - 1; // a 45 degree turn moves each edge by tan(22.5) at the corner
        // The right-edge vertex at the joint is pulled back by tan and the left one pushed forward
        // by tan, and the next segment reuses the same positions at indices 7 and 10.
        Assert.True(gentle[5] == new Vector3(-1, 0, 4 + tan) && gentle[10] == gentle[5]);
        Assert.True(gentle[0] == new Vector3(1, 0, 4 - tan) && gentle[7] == gentle[0]);

        // Turning from +z toward (1, 0, -1) is a 135-degree turn, too sharp for a mitre, so the
        // joint keeps square ends at z 4.
        new SplineRenderNode(new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 4), new Vector3(2, 0, 2) },
                             Mat("furrow"), 2f, 0f);
        Vector3[] sharp = LastMesh().vertices;
        Assert.True(sharp[5] == new Vector3(-1, 0, 4) && sharp[0] == new Vector3(1, 0, 4));
    }

    [Fact]
    public void SplineCapsSwitchOffAndOnAndNegativeTileFactorFitsWholeTiles()
    {
        Vector3[] shape = { new Vector3(0, 0, 0), new Vector3(0, 0, 6.8f) };
        var node = new SplineRenderNode(shape, Mat("furrow"), 2f, 0f, -1f);
        Mesh mesh = LastMesh();
        // 1.7 tiles long: stretched to exactly 2.
        Assert.Equal(2f, mesh.uv[3].x, 4);

        // Without caps only the 6-vertex strip and its 12 indices remain; switching the caps back
        // on and rebuilding restores 18 and 36.
        node.SwitchGags(false);
        node.SetShape(shape);
        Assert.Equal((6, 12), (mesh.vertexCount, mesh.triangles.Length));

        node.SwitchGags(true);
        node.SetShape(shape);
        Assert.Equal((18, 36), (mesh.vertexCount, mesh.triangles.Length));
    }

    [Fact]
    public void HaloNodesFollowPositionDirectionSizeAndShape()
    {
        var halo = new RectangularRenderNode(new Vector3(5, 2, 5));
        halo.SetDirection(Vector3.right);
        halo.SetSize(2f);
        MeshFilter filter = Object.FindObjectOfType<MeshFilter>();
        // Height is carried by the transform at y 2, while the vertices hold world x and z with y
        // 0.
        Assert.Equal(2f, filter.transform.position.y);
        // Size 2 makes a 2 by 2 square centred on x 5, z 5.
        Assert.Equal(new[] { new Vector3(4, 0, 6), new Vector3(6, 0, 6), new Vector3(6, 0, 4), new Vector3(4, 0, 4) },
             filter.sharedMesh.vertices);
        halo.SetPosition(new Vector3(7, 2, 5));
        // Moving the halo to x 7 shifts vertex 0 from x 4 to x 6.
        Assert.Equal(new Vector3(6, 0, 6), filter.sharedMesh.vertices[0]);
        // Size 0 removes the halo's mesh object entirely.
        halo.SetSize(0f);
        Assert.Null(Object.FindObjectOfType<MeshFilter>());

        Vector3 origin = new Vector3(0, 0, 0);
        var beamHalo = new BeamHaloRenderNode(new[] { origin, origin }, 80f);
        beamHalo.SetShape(new[] { origin, new Vector3(100, 0, 0) });
        // For a beam halo of width 80 over a 100-unit shape, vertex 4 lies 40 to the side, half
        // the width.
        Assert.Equal(new Vector3(0, 0, 40), LastMesh().vertices[4]);
        beamHalo.SetVisible(false);
        Assert.Null(Object.FindObjectOfType<MeshFilter>());
    }

    [Fact]
    public void SimplePlaneBuildsCentredQuadWithShiftedUvs()
    {
        var root = new GameObject("floor");
        // The root stays inactive so that XSize and leftShift are set before the plane is built on
        // activation.
        root.SetActive(false);
        SimplePlane plane = Plane(root, Mat("floor"), Vector3.zero).GetComponent<SimplePlane>();
        plane.XSize = 4;
        plane.textureShifts.leftShift = 0.1f;
        root.SetActive(true);

        Mesh mesh = plane.GetComponent<MeshFilter>().sharedMesh;
        // XSize 4 and YSize 2 give a quad from x -2 to 2 and z -1 to 1; leftShift moves the left
        // column's u to -0.1.
        Assert.Equal(new[] { new Vector3(-2, 0, -1), new Vector3(-2, 0, 1), new Vector3(2, 0, 1), new Vector3(2, 0, -1) },
             mesh.vertices);
        Assert.Equal(new[] { new Vector2(-0.1f, 0), new Vector2(-0.1f, 1), new Vector2(1, 1), new Vector2(1, 0) }, mesh.uv);
        // Two triangles share the diagonal from vertex 0 to vertex 2.
        Assert.Equal(new[] { 0, 1, 2, 0, 2, 3 }, mesh.triangles);
    }

    [Fact]
    public void TextureMoverScrollsFromStartOffsetAndStopsAfterMaxCycles()
    {
        var go = new GameObject("line");
        go.SetActive(false);
        var renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = Mat("line");
        renderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0.25f, 0));
        var mover = go.AddComponent<TextureMover>();
        mover.objects = new[] { go };
        mover.speed = 2f;
        mover.maxcycles = 1;
        go.SetActive(true);

        mover.Move();
        EngineHost.RunFor(0.2f);
        Assert.True(mover.isActive);
        // From the start offset of (0.25, 0), speed 2 moves v by 0.4 in 0.2 s.
        Near(new Vector2(0.25f, 0.4f), renderer.material.GetTextureOffset("_MainTex"));
        EngineHost.RunFor(1f);
        Assert.False(mover.isActive);
        // After one cycle the mover stops with v at exactly 1.
        Assert.Equal(new Vector2(0.25f, 1f), renderer.material.GetTextureOffset("_MainTex"));
    }

    [Fact]
    public void TweensMoveToTargetOverDurationAndCallReceiverOnce()
    {
        var receiver = new GameObject("receiver").AddComponent<Arrivals>();
        var go = new GameObject("piece");
        go.transform.localPosition = new Vector3(1, 0, 0);

        TweenPosition tween = AdvancedTweener.Begin(go, 1f, new Vector3(5, 0, 0), receiver.gameObject, "OnArrived");
        EngineHost.RunFor(0.5f);
        // Moving from x 1 to x 5 over 1 s puts the piece at x 3 at half time.
        Near(new Vector3(3, 0, 0), go.transform.localPosition);
        Assert.Equal(0, receiver.count);
        EngineHost.RunFor(1f);
        Assert.Equal(new Vector3(5, 0, 0), go.transform.localPosition);
        // The receiver gets OnArrived once, by name, and the tween disables itself.
        Assert.Equal(1, receiver.count);
        Assert.False(tween.enabled);

        var other = new GameObject("other");
        other.SetActive(false);
        var advanced = other.AddComponent<AdvancedTweener>();
        advanced.from = new Vector3(0, 2, 0);
        advanced.to = new Vector3(0, 6, 0);
        advanced.duration = 2f;
        other.SetActive(true);
        EngineHost.RunFor(1f);
        // Set up while inactive, the tweener runs from y 2 to y 6 over 2 s, so after 1 s it is at
        // y 4.
        Near(new Vector3(0, 4, 0), other.transform.localPosition);
    }

    [Fact]
    public void RootControllerBatchesPerMaterialOnlyAfterTheTextureRunEnds()
    {
        SuperOptimizer optimizer = new GameObject("optimizer").AddComponent<SuperOptimizer>();
        Material glass = Mat("glass");
        var root = new GameObject("crystal");
        root.SetActive(false);
        GameObject a = Plane(root, glass, new Vector3(10, 0, 0));
        GameObject b = Plane(root, glass, new Vector3(20, 0, 0));
        GameObject c = Plane(root, Mat("line"), new Vector3(30, 0, 0));
        var mover = root.AddComponent<TextureMover>();
        mover.objects = new[] { c };
        mover.maxcycles = 1;
        mover.playOnAwake = true;
        root.AddComponent<RootController>().SetUp(true);
        root.SetActive(true);

        // While the TextureMover's single cycle runs nothing is batched and all pieces stay shown.
        EngineHost.RunFor(0.5f);
        Assert.Null(root.GetComponent<RenderProxy>());
        Assert.True(a.activeSelf && b.activeSelf && c.activeSelf);
        // After the cycle a RenderProxy appears, the mover and RootController are removed, and the
        // pieces are hidden behind merged meshes.
        EngineHost.RunFor(1f);
        Assert.NotNull(root.GetComponent<RenderProxy>());
        Assert.Null(root.GetComponent<TextureMover>());
        Assert.Null(root.GetComponent<RootController>());
        Assert.False(a.activeSelf || b.activeSelf || c.activeSelf);

        CombinerPoolProxy[] combiners = optimizer.GetComponentsInChildren<CombinerPoolProxy>();
        // There are two combiners because the pieces use two materials, glass and line.
        Assert.Equal(2, combiners.Length);
        Mesh merged = combiners.Single(m => m.GetComponent<Renderer>().sharedMaterial == glass).Filter.sharedMesh;
        // The two glass planes, 2 wide around x 10 and x 20, merge into 8 vertices spanning x 9 to
        // x 21.
        Assert.Equal(8, merged.vertexCount);
        Assert.True(merged.vertices[0] == new Vector3(9, 0, -1) && merged.vertices[6] == new Vector3(21, 0, 1));
    }

    [Fact]
    public void MeshesRemovedFromBatcherAreShownAgainAndPushBackReusesPooledCombiners()
    {
        SuperOptimizer optimizer = new GameObject("optimizer").AddComponent<SuperOptimizer>();
        var root = new GameObject("door");
        root.SetActive(false);
        GameObject a = Plane(root, Mat("glass"), new Vector3(10, 0, 0));
        GameObject b = Plane(root, Mat("wood"), new Vector3(20, 0, 0));
        root.SetActive(true);
        RenderProxy proxy = root.AddComponent<RenderProxy>();
        // Adding a RenderProxy to an active root batches its pieces within one frame.
        EngineHost.Frame();
        Assert.False(a.activeSelf || b.activeSelf);
        Assert.Equal(2, optimizer.GetComponentsInChildren<CombinerPoolProxy>().Length);
        Mesh merged = optimizer.GetComponentInChildren<CombinerPoolProxy>().Filter.sharedMesh;

        // Removing the root from the batcher shows its pieces again, destroys the merged mesh and
        // leaves no combiners.
        proxy.RemoveFromBatcher();
        EngineHost.Frame();
        Assert.True(a.activeSelf && b.activeSelf);
        Assert.True(merged == null);
        Assert.False(optimizer.containsItem(a));
        Assert.Empty(optimizer.GetComponentsInChildren<CombinerPoolProxy>());

        proxy.PushToBatcher();
        EngineHost.Frame();
        Assert.False(a.activeSelf || b.activeSelf);
        // Pushing the root back batches it again, and the optimizer ends with exactly two
        // children.
        Assert.Equal((2, 2), (optimizer.GetComponentsInChildren<CombinerPoolProxy>().Length, optimizer.transform.childCount));
    }

    /// <summary>
    /// Counts the OnArrived messages the tween sends.
    /// </summary>
    class Arrivals : MonoBehaviour
    {
        public int count;

        void OnArrived()
        {
            count++;
        }
    }

    static Material Mat(string name)
    {
        // Each call makes a new material, so materials only group together when one instance is
        // shared, as with glass in the batch test.
        return new Material(Shader.Find("Diffuse")) { name = name };
    }

    // A 2 x 2 level piece lying flat, tagged for batching; its parent must be inactive until set up.
    static GameObject Plane(GameObject parent, Material material, Vector3 position)
    {
        GameObject go = Build.Child(parent.transform, material.name);
        go.tag = "BatchItem";
        go.transform.position = position;
        var plane = go.AddComponent<SimplePlane>();
        plane.XSize = 2;
        plane.YSize = 2;
        plane.Orientation = SimplePlane.Finding.ZX;
        plane.textureShifts = new SimplePlane.Shifts();
        go.GetComponent<MeshRenderer>().sharedMaterial = material;
        return go;
    }

    static Mesh LastMesh()
    {
        // Takes the last entry FindObjectsOfType returns; the spline and halo checks treat that
        // entry as the newest filter.
        return Object.FindObjectsOfType(typeof(MeshFilter)).Cast<MeshFilter>().Last().sharedMesh;
    }

    internal static void Near(Vector3 expected, Vector3 actual)
    {
        // Passes when the vectors are within 0.001 of each other, and reports the actual vector on
        // failure.
        Assert.True((expected - actual).magnitude < 1e-3f, actual.ToString());
    }
}
