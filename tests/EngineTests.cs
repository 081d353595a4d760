using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class EngineTests
{
    [Fact]
    public void TennisBallReportsEachBounceOnTheCourt()
    {
        var court = new GameObject("Court", typeof(CircleCollider2D));
        court.GetComponent<CircleCollider2D>().radius = 50f;
        court.transform.position = new Vector3(0f, -50.5f, 0f);
        var ball = new GameObject("BallY", typeof(CircleCollider2D)).AddComponent<FullBounce>();
        ball.GetComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D { bounciness = 1f };
        ball.transform.position = new Vector3(0f, 2f, 0f);
        int bounces = 0;
        ball.onBounceOnce += () => bounces++;
        Player.RunSeconds(3f);
        Object.DestroyImmediate(court);
        Object.DestroyImmediate(ball.gameObject);
        Assert.True(bounces >= 2);
        Assert.True(ball.BouncePosition > -0.5f);
    }
}
