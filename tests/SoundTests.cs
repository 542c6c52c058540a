/*
 * Drives MainScene, started directly rather than from the entry screen, and checks the sound lines
 * the game writes to the Session's captured log. One test forces two objects' materials and drags
 * one onto the other to check the collision event. The other changes the time of day, at once and
 * then blended, and then leaves the scene to check the ambience events and the Elias music preset.
 */
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.Play;
using UnityEngine;
using Xunit;
using Zenject;
using static Flutter.Tests.Session;

namespace Flutter.Tests
{
    /// <summary>The FMOD events of the player's actions and of things hitting each other, music and ambience, analytics.</summary>
    public class SoundTests
    {
        /// <summary>
        /// Rock on wood expects a named World Sounds event; wood on metal expects none at all.
        /// </summary>
        [Theory]
        [InlineData(ObjectMaterial.Rock, ObjectMaterial.Wood, "RockHitWood")]
        [InlineData(ObjectMaterial.Wood, ObjectMaterial.Metal, null)]
        public void ADraggedThingHittingAnotherPlaysTheSoundOfTheirMaterials(ObjectMaterial dragged, ObjectMaterial hit, string sound)
        {
            using (var s = new Session())
            {
                s.Game.Start("MainScene");
                var rock = Game.Find("FireRockSmall").GetComponent<SoundCollisionObject>();
                var branch = Game.Find("FireBranch").GetComponent<SoundCollisionObject>();
                // The objects' own materials are overwritten so that each row picks the pair.
                rock.ObjectMaterial = dragged;
                branch.ObjectMaterial = hit;

                // Well above the ground, the rock is dragged slowly down onto the branch and stays against it.
                branch.transform.position += Vector3.up;
                // The rock starts 0.3 units above the branch, which has just been raised one unit.
                rock.transform.position = branch.transform.position + Vector3.up * 0.3f;
                var drag = rock.GetComponent<Flutter.Interaction.DragableObject>();
                drag.OnTargetDragStart(Quaternion.identity, rock.transform.position);
                drag.MoveToPosition(branch.transform.position, Quaternion.Euler(0f, 30f, 0f), 3f, false);
                s.Run("wait 0.5");
                // With no expected sound, no World Sounds event may start at all.
                if (sound == null)
                    Assert.DoesNotContain("World Sounds", s.Log);
                else
                    Assert.Contains("FMOD: start event:/SFX/World Sounds/" + sound, s.Log);
            }
        }

        [Fact]
        public void MusicAndAmbienceFollowTheTimeOfDayAndStopWithTheScene()
        {
            using (var s = new Session())
            {
                s.Game.Start("MainScene");
                s.Run("wait 1");
                var weather = Resolve<WeatherManager>();
                // An immediate change to day starts the day ambience.
                weather.ChangeTimeOfDay(TimeOfDay.Day, true);
                s.Run("wait 0.1");
                Assert.Contains("FMOD: start event:/AMB/AMB_jungle_day", s.Log);
                // A blended change to dusk switches the music preset, starts the dusk ambience and
                // stops the waterfall.
                weather.ChangeTimeOfDay(TimeOfDay.Dusk);
                s.Run("wait 0.1");
                Assert.Contains("Elias: RunActionPreset Day to Dusk", s.Log);
                Assert.Contains("FMOD: start event:/AMB/AMB_jungle_dusk", s.Log);
                Assert.Contains("FMOD: stop event:/AMB/AMB_waterfall", s.Log);
                // Leaving for the entry scene stops the dusk ambience still playing.
                Resolve<SceneChanger>().LoadEntryScene();
                s.Run("wait 0.1");
                Assert.Contains("FMOD: stop event:/AMB/AMB_jungle_dusk", s.Log);
            }
        }
    }
}
