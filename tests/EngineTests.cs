/*
 * Runs the engine's physics and animation over simulated frames. A ball dropped onto a large
 * circular court has to keep reporting bounces. An Animator given a controller built from plain
 * data has to enter the triggered state, fire its clip event once and blend back to Idle.
 */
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
        // The court is a circle of radius 50 centred at y = -50.5, so its top sits at y = -0.5.
        // That is 2.5 below the ball's start at y = 2.
        court.transform.position = new Vector3(0f, -50.5f, 0f);
        var ball = new GameObject("BallY", typeof(CircleCollider2D)).AddComponent<FullBounce>();
        // Bounciness 1 keeps each rebound as high as the fall, so three seconds of frames hold at
        // least two bounces.
        ball.GetComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D { bounciness = 1f };
        ball.transform.position = new Vector3(0f, 2f, 0f);
        int bounces = 0;
        ball.onBounceOnce += () => bounces++;
        Player.RunSeconds(3f);
        Object.DestroyImmediate(court);
        Object.DestroyImmediate(ball.gameObject);
        Assert.True(bounces >= 2);
        // The recorded bounce position must lie above the court's top at -0.5, so the ball has
        // rebounded from the surface rather than sunk into it.
        Assert.True(ball.BouncePosition > -0.5f);
    }

    /// <summary>
    /// The clip event reaches this method by its name, and the count shows how many times the event
    /// fired.
    /// </summary>
    class HitCounter : MonoBehaviour
    {
        public int hits;
        void AttackHit() { hits++; }
    }

    // A controller given as data: the trigger plays Attack, whose clip sends its event, and at the clip's end Attack goes
    // back to Idle through a transition (in transition, still Attack); the trigger is used up.
    [Fact]
    public void AnAnimatorControllerPlaysTheTriggeredStateSendsItsEventAndGoesBackThroughATransition()
    {
        var go = new GameObject("Unit");
        var counter = go.AddComponent<HitCounter>();
        var animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController
        {
            states = new[] { new RuntimeAnimatorController.State { name = "Idle" }, new RuntimeAnimatorController.State { name = "Attack", events = new[] { new RuntimeAnimatorController.ClipEvent { time = 0.5f, functionName = "AttackHit" } } } },
            transitions = new[] { new RuntimeAnimatorController.Transition { to = "Attack", parameter = "Attack" }, new RuntimeAnimatorController.Transition { from = "Attack", to = "Idle", exitTime = 1f, duration = 0.25f } },
        };
        animator.SetTrigger("Attack");
        Player.RunFrame();
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Attack") && !animator.IsInTransition(0));
        // Attack has exit time 1 and a 0.25 s blend, so at 1.1 s the blend to Idle is under way
        // and the current state still reads Attack. The event at 0.5 s has fired by then.
        Player.RunSeconds(1.1f);
        Assert.Equal(1, counter.hits);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Attack") && animator.IsInTransition(0));
        // One more second ends the blend in Idle, and the hit count stays at 1 because the trigger
        // was used up on the first entry.
        Player.RunSeconds(1f);
        Object.DestroyImmediate(go);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") && !animator.IsInTransition(0));
        Assert.Equal(1, counter.hits);
    }
}
