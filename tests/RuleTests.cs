/*
 * Checks the small rules the tour is built from, each on its own: gaze timing on one target, the
 * opening blackout fade, ground walking and teleporting, ground height lookup, spring smoothing,
 * curve interpolation and its derivative, and sky blending by time of day. Most tests drive a
 * Viewer with script commands and read positions, states and materials back. The spring and curve
 * tests call the math directly, with no Viewer.
 */
using System;
using Curvaceous;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the tour rests on: gaze, fades, walking, springs, curves and light.
/// </summary>
public class RuleTests {
  [Fact]
  public void GazeTargetCompletesOnceAfterItsGazeTimeOnlyWhileEnabled() {
    using (Viewer viewer = new Viewer()) {
      GazeTarget target = new GameObject("target").AddComponent<GazeTarget>();
      target.transform.position = new Vector3(0f, 1.6f, 10f);
      int completed = 0;
      target.OnGazeCompleted += () => ++completed;
      // The target starts disabled, so two seconds of direct gaze must leave its state untouched.
      viewer.Run("look 0 0", "wait 2");
      Assert.Equal(GazeState.None, target.GazeState);
      target.EnableTarget();
      // 0.9 s falls short of the gaze time and 1.1 s passes it, so the threshold lies near one
      // second.
      viewer.Run("wait 0.9");
      Assert.Equal(GazeState.Entered, target.GazeState);
      viewer.Run("wait 0.2");
      Assert.Equal(GazeState.Completed, target.GazeState);
      // Staying on the target for two more seconds must not raise the event a second time.
      viewer.Run("wait 2");
      Assert.Equal(1, completed);
      // Turning 20 degrees away drops the state straight back to None.
      viewer.Run("look 20 0", "wait 0.1");
      Assert.Equal(GazeState.None, target.GazeState);
      viewer.Run("look 0 0", "wait 0.5");
      // Disabling after half a gaze clears the state, and that partial gaze never completes later.
      target.DisableTarget();
      viewer.Run("wait 2");
      Assert.Equal(GazeState.None, target.GazeState);
      Assert.Equal(1, completed);
    }
  }

  [Fact]
  public void BlackoutFadesFromBlackOverTheFadeTime() {
    using (Viewer viewer = new Viewer()) {
      viewer.Run("wait 0.02");
      // The screen is almost fully black just after start, about halfway at 0.52 s and fully clear
      // by 1.02 s, so the fade takes roughly one second.
      Assert.True(viewer.Scene.Machine.BlackoutAlpha > 0.95f);
      viewer.Run("wait 0.5");
      Assert.InRange(viewer.Scene.Machine.BlackoutAlpha, 0.4f, 0.6f);
      viewer.Run("wait 0.5");
      Assert.Equal(0f, viewer.Scene.Machine.BlackoutAlpha);
      // The blackout material itself must end fully transparent, not just the reported alpha.
      Assert.Equal(new Color(0f, 0f, 0f, 0f), viewer.Get<MeshRenderer>("blackout").material.color);
    }
  }

  [Fact]
  public void GroundWalkSpeedsUpStopsAtItsTargetAndATeleportStopsIt() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.WaitFor("menuState");
      SceneStateMachine machine = viewer.Scene.Machine;
      machine.SetPlayerTarget(new Vector3(0f, 0f, 2f));
      viewer.Run("wait 0.5");
      // Speed sampled at 0.5 s and at 1 s must rise, which shows acceleration rather than a
      // constant pace.
      float early = machine.playerMovement.Speed;
      viewer.Run("wait 0.5");
      Assert.True(machine.playerMovement.Speed > early);
      // Mid-walk, the player is strictly between the start and the 2 m target.
      Assert.InRange(viewer.Position("player").z, 0.1f, 1.9f);
      viewer.Run("wait 2");
      Viewer.Near(new Vector3(0f, 0f, 2f), viewer.Position("player"));
      Assert.Equal(0f, machine.playerMovement.Speed);

      // A teleport during a walk toward z 10 cancels the walk: the player stays at the new spot
      // and the remaining distance is zero.
      machine.SetPlayerTarget(new Vector3(0f, 0f, 10f));
      viewer.Run("wait 1");
      machine.SetPlayerPosition(new Vector3(5f, 0f, 0f));
      viewer.Run("wait 1");
      Viewer.Near(new Vector3(5f, 0f, 0f), viewer.Position("player"));
      Assert.Equal(0f, machine.playerMovement.Distance);
    }
  }

  [Fact]
  public void GroundHeightIsFoundOnlyOverTheGround() {
    using (Viewer viewer = new Viewer()) {
      RaycastHit hit;
      // The point (30, -40) lies on the ground at height zero, while x 500 is off the ground and
      // returns false.
      Assert.True(Ground.GetHeightAtPoint(30f, -40f, out hit));
      Viewer.Near(new Vector3(30f, 0f, -40f), hit.point);
      Assert.False(Ground.GetHeightAtPoint(500f, 0f, out hit));
    }
  }

  [Fact]
  public void SpringSmoothSettlesOnItsTargetWithoutOvershoot() {
    float value = 0f;
    float velocity = 0f;
    float highest = 0f;
    // 120 steps of 1/60 s cover two seconds, ten times the 0.2 smoothing time. The value must end
    // within 0.001 of 2, never exceed 2 at any step, and be nearly at rest.
    for (int i = 0; i < 120; ++i) {
      value = Smoothing.SpringSmooth(value, 2f, ref velocity, 0.2f, 1f / 60f);
      highest = Math.Max(highest, value);
    }
    Assert.InRange(value, 1.999f, 2f);
    Assert.True(highest <= 2f);
    Assert.InRange(velocity, 0f, 0.01f);
  }

  [Fact]
  public void CurveRunsThroughItsPointsFromFirstToLastAlongItsDerivative() {
    AbstractCurve curve = new GameObject("curve").AddComponent<CatmullRomCurve>();
    Vector3[] points = { new Vector3(0f, 0f, 0f), new Vector3(1f, 2f, 3f), new Vector3(4f, 4f, 4f), new Vector3(10f, 0f, -2f) };
    // With four points, parameter 1/3 lands on the second point, so the points are spaced evenly
    // in parameter, and values past 1 stay at the last point.
    curve.setPoints(points);
    Viewer.Near(points[0], curve.Interpolate(0f));
    Viewer.Near(points[1], curve.Interpolate(1f / 3f));
    Viewer.Near(points[3], curve.Interpolate(1f));
    Viewer.Near(points[3], curve.Interpolate(1.5f));
    foreach (float t in new[] { 0.1f, 0.5f, 0.9f }) {
      // A central difference with step 0.001 approximates the slope, and Differentiate must match
      // it within 5% of its length.
      Vector3 slope = (curve.Interpolate(t + 0.001f) - curve.Interpolate(t - 0.001f)) / 0.002f;
      Assert.True(Vector3.Distance(slope, curve.Differentiate(t)) < 0.05f * slope.magnitude);
    }
  }

  [Fact]
  public void TimeOfDayBlendsTheSceneSettingsOnTheSky() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.Choose("aurora");
      Material sky = viewer.Get<MeshRenderer>("sky").material;
      viewer.Scene.Machine.SetTimeOfDay(0f);
      // Colors are compared as strings so the rounding in Color.ToString absorbs float noise. Time
      // 0.5 gives the exact midpoint of the colors at 0 and 2, e.g. (0.2 + 0.02) / 2 = 0.11 and
      // (0.4 + 0.1) / 2 = 0.25.
      Assert.Equal(new Color(0.2f, 0.2f, 0.4f).ToString(), sky.color.ToString());
      viewer.Scene.Machine.SetTimeOfDay(0.5f);
      Assert.Equal(new Color(0.11f, 0.11f, 0.25f).ToString(), sky.color.ToString());
      viewer.Scene.Machine.SetTimeOfDay(2f);
      Assert.Equal(new Color(0.02f, 0.02f, 0.1f).ToString(), sky.color.ToString());
    }
  }
}
