/*
 * Checks that a BallDrawer builds a filled circle mesh on its first frame, then eases a squash
 * factor back to 1 by 0.1 per frame.
 */
using System;
using UnityEngine;
using Xunit;

public class BallDrawerTests
{
    [Fact]
    public void DrawsFanAndEasesSquashBack()
    {
        Host.Reset();
        var ball = new GameObject("Ball").AddComponent<BallDrawer>();
        Host.RunFrame();
        var mesh = ball.GetComponent<MeshFilter>().mesh;
        Assert.Equal(360, mesh.triangles.Length);
        Assert.Equal(new[] { 0, 2, 1 }, mesh.triangles[..3]);
        // 120 fan triangles around centre vertex 0, each (0, i+1, i), the last wrapping round to
        // (0, 1, 120).
        Assert.Equal(new[] { 0, 1, 120 }, mesh.triangles[357..]);
        Assert.Equal(0, mesh.vertices[1].x, 1e-5);
        Assert.Equal(0.6, mesh.vertices[1].y, 1e-5);
        for (int i = 1; i <= 120; i++)
        {
            Vector3 v = mesh.vertices[i];
            Assert.Equal(0.6, Math.Sqrt(v.x * v.x + v.y * v.y), 1e-5);
        }
        ball.yabianxishu = 1.5f;
        foreach (var k in new[] { 1.4f, 1.3f, 1.2f, 1.1f })
        {
            Host.RunFrame();
            Assert.Equal(k, ball.yabianxishu, 1e-5);
        }
        // Rim vertices sit 3 degrees apart from vertex 1 at the top, so vertex 31 is a quarter
        // turn round; at factor 1.1, x grows by 1.1 (-0.66) and y shrinks by 0.9 (0.54).
        Assert.Equal(-1.1 * 0.6, mesh.vertices[31].x, 1e-5);
        Assert.Equal(0.9 * 0.6, mesh.vertices[1].y, 1e-5);
        Host.RunFrame();
        Assert.Equal(1f, ball.yabianxishu);
    }
}
