/*
 * Runs the tour end to end as a viewer would, scripting head turns, gazes, waits and button
 * presses through Viewer. Each test then checks the states entered, the logged output, which
 * objects are active, and the animations. A Viewer built with no argument starts a first run that
 * plays the guided tour. One built with true goes from splash straight to the menu, as a first run
 * does after Restart. States lists every state entered in order, and Output is searched for the
 * leave and return requests.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// What the tour does, each part run from the start as a viewer would.
/// </summary>
public class TourTests {
  [Fact]
  public void FirstRunPlaysEverySceneInOrderThenAsksToLeaveAndIsRememberedNextTime() {
    using (Viewer viewer = new Viewer()) {
      viewer.WaitFor("tutorialState");
      // Gazing at the tutorial target ends the tutorial, and turning round to yaw 180 lets the
      // tour go on, as the scene tests below do once a scene begins.
      viewer.Run("lookat tutorialTarget");
      viewer.WaitFor("birdState");
      viewer.Run("look 180 0");
      foreach (string state in new[] { "fishingState", "beachState", "flowerState", "auroraState", "menuState" }) {
        viewer.WaitFor(state);
      }
      // Every scene is preceded by its text state, and the complete states sit between the aurora
      // and the menu.
      Assert.Equal(new[] {
        "splashState", "tutorialTextState", "tutorialState", "birdTextState", "birdState", "fishingTextState", "fishingState",
        "beachTextState", "beachState", "flowerTextState", "flowerState", "auroraTextState", "auroraState",
        "completeTextState", "completeState", "menuState"
      }, viewer.States);
      // Exactly one return request is logged over the whole tour, not one per scene.
      Assert.Single(Regex.Matches(viewer.Output, "the app asked to return"));
      Assert.True(viewer.Active("menu"));

      // Restart keeps the record that the tour was seen, so the second start goes from splash to
      // the menu.
      viewer.Restart();
      viewer.WaitFor("menuState");
      Assert.Equal(new[] { "splashState", "menuState" }, viewer.States);
    }
  }

  [Fact]
  public void ReturningViewerGoesFromSplashToMenuAndLooksDownToHome() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.WaitFor("menuState");
      Assert.Equal(new[] { "splashState", "menuState" }, viewer.States);
      // Looking down shows the home control but not skip for a returning viewer, and looking level
      // again hides the look-down menu.
      viewer.Run("lookat lookDownHome", "wait 0.2");
      Assert.True(viewer.Active("lookDownHome"));
      Assert.False(viewer.Active("lookDownSkip"));
      viewer.Run("look 0 0", "wait 0.2");
      Assert.False(viewer.Active("lookDownMenu"));
    }
  }

  [Fact]
  public void MenuChoicePlaysItsSceneAndPlayAllRunsTheTourFromTheBirds() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.Choose("beach");
      Assert.Equal(new[] { "splashState", "menuState", "beachTextState", "beachState" }, viewer.States);
      viewer.Run("lookat lookDownHome");
      viewer.WaitFor("menuState");
      // Choosing a single scene leaves PlayAll false; the play-all choice sets it and starts with
      // the birds.
      Assert.False(viewer.Scene.Machine.PlayAll);
      viewer.Run("lookat playAllChoice");
      viewer.WaitFor("birdState");
      Assert.True(viewer.Scene.Machine.PlayAll);
      viewer.Run("look 180 0");
      viewer.WaitFor("fishingState");
      // States[4..] skips splash, menu, beachTextState and beachState. What remains shows that
      // home returned to the menu and that play-all went on to fishing instead of back to the
      // menu.
      Assert.Equal(new[] { "menuState", "birdTextState", "birdState", "fishingTextState", "fishingState" }, viewer.States[4..]);
    }
  }

  [Fact]
  public void LookDownSkipEndsAFirstRunAndHomeReturnsToTheMenu() {
    using (Viewer viewer = new Viewer()) {
      viewer.WaitFor("tutorialState");
      viewer.Run("lookat tutorialTarget");
      viewer.WaitFor("birdState");
      // During a first run the look-down control offers skip, not home, and skipping jumps to the
      // menu with a return request.
      viewer.Run("lookat lookDownSkip", "wait 0.2");
      Assert.False(viewer.Active("lookDownHome"));
      viewer.WaitFor("menuState");
      Assert.Contains("the app asked to return", viewer.Output);

      viewer.Run("look 0 0");
      viewer.Choose("flower");
      viewer.Run("lookat lookDownHome", "wait 0.2");
      Assert.False(viewer.Active("lookDownSkip"));
      viewer.WaitFor("menuState");
      // The pattern matches both the leave and the return messages, so a single match proves that
      // home from a chosen scene logs neither.
      Assert.Single(Regex.Matches(viewer.Output, "the app asked"));
    }
  }

  [Fact]
  public void BackButtonAsksToLeaveVRAndTiltAsksToReturn() {
    using (Viewer viewer = new Viewer()) {
      viewer.WaitFor("tutorialTextState");
      // Back during a text card asks to leave VR and the tour then lands on the menu with no
      // return request; only the later tilt asks to return.
      viewer.Run("back");
      Assert.Contains("the app asked to leave VR", viewer.Output);
      viewer.WaitFor("menuState");
      Assert.DoesNotContain("the app asked to return", viewer.Output);
      viewer.Run("tilt");
      Assert.Contains("the app asked to return", viewer.Output);
    }
  }

  [Fact]
  public void BirdsLandTheFlockTakesTheViewerAlongAndTheSceneEndsAtTheMenu() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.Choose("bird");
      Bird birdOne = viewer.Get<Bird>("birdOne");
      Bird birdTwo = viewer.Get<Bird>("birdTwo");
      Vector3 whaleOneStart = viewer.Position("whale1");
      Vector3 whaleTwoStart = viewer.Position("whale2");
      // Facing the birds sets them flying, and five seconds later they have landed on their marked
      // points.
      viewer.Run("look 180 0", "wait 1");
      Assert.True(birdOne.InFlight);
      viewer.Run("wait 5");
      Assert.False(birdOne.InFlight);
      Viewer.Near(viewer.Position("birdOneLandPoint"), birdOne.transform.position);
      Viewer.Near(viewer.Position("birdTwoLandPoint"), birdTwo.transform.position);

      // Each landed bird takes off only when gazed at: birdOne flies while birdTwo stays until it
      // is looked at, and cliffBird1 stays put after cliffBird2 is gazed at.
      viewer.Run("wait 3", "lookat birdOne", "wait 2");
      Assert.True(birdOne.InFlight);
      Assert.False(birdTwo.InFlight);
      viewer.Run("lookat birdTwo", "wait 2");
      Assert.True(birdTwo.InFlight);
      viewer.Run("wait 1", "lookat cliffBird2", "wait 2");
      Assert.True(viewer.Get<Bird>("cliffBird2").InFlight);
      Assert.False(viewer.Get<Bird>("cliffBird1").InFlight);
      Vector3 flying = viewer.Position("player");
      // Within eight seconds the rest of the flock leaves and carries the player more than 10
      // forward and above height 5. Meanwhile the two whales move more than 15 in z, in opposite
      // directions.
      viewer.Run("look 0 0", "wait 8");
      Assert.True(viewer.Get<Bird>("cliffBird1").InFlight);
      Assert.True(viewer.Position("player").z > flying.z + 10f);
      Assert.True(viewer.Position("player").y > 5f);
      Assert.True(viewer.Position("whale1").z > whaleOneStart.z + 15f);
      Assert.True(viewer.Position("whale2").z < whaleTwoStart.z - 15f);
      viewer.WaitFor("menuState");
    }
  }

  [Fact]
  public void FishGrowsCuriousBitesIsHookedOrScaredAndTheWhaleScaresIt() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.Choose("fishing");
      FishAnimation fish = viewer.Get<FishAnimation>("fish1");
      Animation clips = viewer.Get<Animation>("fish1");
      // After seven seconds the fish is curious and still. Gazing at the bobble then makes it swim
      // off, and the bobble rests at height zero with no bite.
      viewer.Run("look 180 0", "wait 7");
      Assert.True(clips["curious"].enabled);
      Assert.False(fish.move);
      viewer.Run("lookat bobble", "wait 2");
      Assert.True(clips["swim"].enabled);
      Assert.True(fish.move);
      viewer.Run("look 180 0", "wait 3");
      Assert.Equal(0f, viewer.Position("bobble").y);

      viewer.Run("lookat lookDownHome");
      viewer.Choose("fishing");
      // The second run waits eleven seconds so the bobble is pulled under; gazing at it now hooks
      // the fish instead of scaring it.
      viewer.Run("look 180 0", "wait 11");
      Assert.True(viewer.Position("bobble").y < 0f);
      viewer.Run("lookat bobble", "wait 2");
      Assert.True(clips["caught"].enabled);
      viewer.Run("look 180 0", "wait 7");
      // Seven seconds after the catch the breaching whale appears with its sound, the fish swims
      // at speed 2, and the water plays at full volume.
      Assert.True(viewer.Active("breachingWhale"));
      Assert.True(viewer.Get<AudioSource>("whaleBreach").isPlaying);
      Assert.True(clips["swim"].enabled);
      Assert.Equal(2f, fish.movementSpeed);
      Assert.Equal(1f, viewer.Get<AudioSource>("water").volume);
    }
  }

  [Fact]
  public void BeachCardOpensAndHidesTheOthersAndTheFoxFidgetsUnlessCardOneIsLookedAt() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.Choose("beach");
      AnimationState lean = viewer.Get<Animation>("beachFox")["sitLeanRight"];
      viewer.Run("look 180 0", "wait 0.5");
      Assert.True(lean.enabled);
      // Holding gaze on the first item for twelve seconds lets the lean loop past five cycles, so
      // the fox does not fidget while card one is watched.
      viewer.Run("lookat infoItem1", "wait 12");
      Assert.True(lean.normalizedTime > 5f);
      Assert.True(viewer.Active("infoCard1"));
      // Opening the third card closes the first, and the lean restarts below two cycles.
      viewer.Run("lookat infoItem3", "wait 2");
      Assert.True(viewer.Active("infoCard3"));
      Assert.False(viewer.Active("infoCard1"));
      Assert.True(lean.normalizedTime < 2f);
    }
  }

  [Fact]
  public void EachTriggerPlantsAFlowerWhereTheGazeMeetsTheGround() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.Choose("flower");
      Vector3 spawn = viewer.Position("flowerStateSpawn");
      // With an eye height of 1.6 and a look 30 degrees down, the ground point lies 1.6 / tan 30 ≈
      // 2.77 ahead of the spawn.
      float reach = 1.6f * Mathf.Cos(30f / Mathf.Rad2Deg) / Mathf.Sin(30f / Mathf.Rad2Deg);
      viewer.Run("look 0 30", "wait 0.2");
      Viewer.Near(spawn + new Vector3(0f, 0f, reach), viewer.Position("flowerPreview"));
      // There are three triggers: ahead, to the right, and looking up at -30. The last hits no
      // ground, so only two flowers are planted and the preview stays on the last ground point.
      viewer.Run("trigger", "look 90 30", "wait 0.2", "trigger", "look 0 -30", "wait 0.2", "trigger");
      Assert.True(viewer.Get<AudioSource>("uiFlower").isPlaying);
      Viewer.Near(spawn + new Vector3(reach, 0f, 0f), viewer.Position("flowerPreview"));
      List<Vector3> planted = new List<Vector3>();
      // flower0 to flower9 are scanned in index order, and the test expects the active ones to
      // appear in planting order.
      for (int i = 0; i < 10; ++i) {
        if (viewer.Active("flower" + i)) {
          planted.Add(viewer.Position("flower" + i));
        }
      }
      Assert.Equal(2, planted.Count);
      Viewer.Near(spawn + new Vector3(0f, 0f, reach), planted[0]);
      Viewer.Near(spawn + new Vector3(reach, 0f, 0f), planted[1]);
    }
  }

  [Fact]
  public void AuroraFoxLeadsTheViewerOnGazeAndTheTonesFollowTheHead() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.Choose("aurora");
      Animation fox = viewer.Get<Animation>("auroraFox");
      Assert.True(fox["sit"].enabled);
      // The fox sits until the viewer faces it and trots after four seconds. Within fourteen more
      // seconds the fox and the player reach their first spots.
      viewer.Run("look 180 0", "wait 4");
      Assert.True(fox["trot"].enabled);
      viewer.Run("wait 14");
      Viewer.Near(viewer.Position("foxSpot1"), viewer.Position("auroraFox"));
      Viewer.Near(viewer.Position("playerSpot1"), viewer.Position("player"));
      // Without gaze the fox waits at the first spot. Gazing at it sends the fox and the player on
      // to their second spots, and by then the aurora is more than half visible.
      viewer.Run("wait 3");
      Viewer.Near(viewer.Position("foxSpot1"), viewer.Position("auroraFox"));
      viewer.Run("lookat auroraFox", "wait 18");
      Viewer.Near(viewer.Position("foxSpot2"), viewer.Position("auroraFox"));
      Viewer.Near(viewer.Position("playerSpot2"), viewer.Position("player"));
      Assert.True(viewer.Get<Aurora>("aurora1").Alpha > 0.5f);

      Sound3D near = viewer.Get<Sound3D>("tone1");
      // At yaw -60 the near tone plays and tone4 is silent; the volume with a still head is the
      // baseline.
      viewer.Run("look -60 -20", "wait 3");
      float still = near.Volume;
      Assert.True(still > 0f && viewer.Get<AudioSource>("tone1").isPlaying);
      Assert.False(viewer.Get<AudioSource>("tone4").isPlaying);
      // Yaw alternates between -70 and -50 every 0.1 s, since 4 * (i % 2) * 5 is 0 or 20. This
      // head movement must raise the volume by over 0.05, and pitching to 40 must drop it below
      // the baseline.
      for (int i = 0; i < 6; ++i) {
        viewer.Run("look " + (-70 + 4 * (i % 2) * 5) + " -20", "wait 0.1");
      }
      Assert.True(near.Volume > still + 0.05f);
      viewer.Run("look -60 40", "wait 2");
      Assert.True(near.Volume < still);
    }
  }

  [Fact]
  public void SceneFromTheMenuEndsWithAToastAndStaysUntilHome() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.Choose("flower");
      // A toast appears within twenty-six seconds of facing the scene and is gone ten seconds
      // later. A scene chosen from the menu stays in its state until home is used.
      viewer.Run("look 180 0", "wait 26");
      Assert.True(viewer.Active("toast"));
      viewer.Run("wait 10");
      Assert.False(viewer.Active("toast"));
      Assert.Equal("flowerState", viewer.Session.State);
      viewer.Run("lookat lookDownHome");
      viewer.WaitFor("menuState");
    }
  }

  [Fact]
  public void TextCardShowsItsPhotoOnThePhotoSphereUntilItLeaves() {
    using (Viewer viewer = new Viewer(true)) {
      viewer.WaitFor("menuState");
      // The photo sphere shows the fishing photo only while the text card is up; entering the
      // scene clears the texture and hides the text.
      viewer.Run("lookat fishingChoice");
      viewer.WaitFor("fishingTextState");
      Material sphere = viewer.Get<MeshRenderer>("photoSphere").material;
      Assert.Equal("fishingPhoto", sphere.mainTexture.name);
      Assert.True(viewer.Active("fishingText"));
      viewer.WaitFor("fishingState");
      Assert.Null(sphere.mainTexture);
      Assert.False(viewer.Active("fishingText"));
    }
  }
}
