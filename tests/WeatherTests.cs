/*
 * Checks how WeatherManager changes the time of day. It covers blends, including two asked back to
 * back or after an immediate change; immediate changes, as a reload makes them; and rain,
 * lightning and flashes. Start shortens the blend to 2 s. RunUntil advances the game one second at
 * a time, for at most 60 seconds. Tests record the log's length before acting and search only the
 * text after it, so earlier lines cannot satisfy a check.
 */
using Flutter.Enums;
using Flutter.Managers;
using Flutter.Objects;
using Flutter.Play;
using UnityEngine;
using Xunit;

namespace Flutter.Tests
{
    public class WeatherTests
    {
        /// <summary>
        /// Looked up on each read, so it always finds the running scene's manager.
        /// </summary>
        private static WeatherManager Weather => Object.FindObjectOfType<WeatherManager>();

        // The scene's blends take 30 s; the rules don't depend on it.
        private static Session Start()
        {
            var session = new Session().StartMainScene();
            // Set after the scene has started so that it replaces the scene's 30 s value.
            Weather.LightTransitionTime = 2f;
            return session;
        }

        private static void RunUntil(Session s, System.Func<bool> done)
        {
            // Gives up silently after 60 game seconds; the assertion that follows is what reports
            // the failure.
            for (int second = 0; second < 60 && !done(); second++)
                s.Run("wait 1");
        }

        private static void AssertColor(Color expected, Color actual)
        {
            // Compares red, green and blue within 0.001 and ignores alpha.
            Assert.True(Mathf.Abs(expected.r - actual.r) < 1e-3f && Mathf.Abs(expected.g - actual.g) < 1e-3f && Mathf.Abs(expected.b - actual.b) < 1e-3f,
                "expected " + expected + ", was " + actual);
        }

        [Fact]
        public void DayFoursStormQuestBlendsSkySunMusicRainAndButterfliesToTheStorm()
        {
            // Day 2 with the book put away: the debug sign changes the day to 4, whose daytime quest brings the storm.
            using (var s = Session.StartOnDay(2))
            {
                // The App button puts the book away; the day-4 debug sign is then aimed at and
                // clicked.
                s.Run("app", "wait 2", "key D", "aim ChangeCurrentDay4", "click");
                RunUntil(s, () => s.Log.Contains("Activating Quest Quest:Day4Daytime"));
                // While the storm blend runs, StormDay is the target but not yet the current time.
                Assert.Equal(TimeOfDay.StormDay, Weather.TransitioningTimeOfDay);
                Assert.NotEqual(TimeOfDay.StormDay, Weather.CurrentTimeOfDay);

                RunUntil(s, () => s.Log.Contains("Completing Quest:Day4Daytime"));
                // Fails here if the quest did not complete within RunUntil's 60 seconds.
                Assert.Contains("Completing Quest:Day4Daytime", s.Log);
                Assert.Contains("Updating butterfly behaviors from CloudyNight to StormDay", s.Log);
                Assert.Contains("Elias: RunActionPreset Cloudy Night to Stormy Day", s.Log);
                Assert.Contains("FMOD: start event:/AMB/AMB_rain_day", s.Log);
                var sky = RenderSettings.skybox;
                Assert.Equal("StormDay", sky.GetTexture("_Skybox1").name);
                // Compared to three decimal places.
                Assert.Equal(Weather.StormSettings.SkyBoxExposure, sky.GetFloat("_Exposure"), 3);
                AssertColor(Weather.StormSettings.DirectionalLightColor, Weather.SunLight.color);
                AssertColor(Weather.StormSettings.SkyColor, RenderSettings.ambientSkyColor);
                Assert.True(Game.Find("Rain_particles").activeSelf);
                Assert.False(Game.Find("WeatherManager/Fireflies").activeSelf);
                Assert.False(Game.Find("WeatherManager/Rays").activeSelf);
            }
        }

        [Fact]
        public void TimesAskedTogetherBlendOneAfterTheOtherWithOneMusicChange()
        {
            using (var s = Start())
            {
                var from = s.Log.Length;
                Weather.ChangeTimeOfDay(TimeOfDay.Dusk);
                Weather.ChangeTimeOfDay(TimeOfDay.Night);
                // The second request replaces the first as the target.
                Assert.Equal(TimeOfDay.Night, Weather.TransitioningTimeOfDay);

                s.Run("wait 1");
                // Music makes a single change, straight to the night preset, and never plays the
                // dusk one.
                Assert.Contains("RunActionPreset Night from Silence", s.Log.Substring(from));
                Assert.DoesNotContain("RunActionPreset Day to Dusk", s.Log.Substring(from));

                RunUntil(s, () => Weather.CurrentTimeOfDay == TimeOfDay.Night);
                var log = s.Log.Substring(from);
                var dusk = log.IndexOf("Updating butterfly behaviors from Day to Dusk");
                // Butterfly behaviour still steps through dusk before night, in that order in the
                // log.
                Assert.True(dusk >= 0 && log.IndexOf("Updating butterfly behaviors from Dusk to Night") > dusk);
                Assert.Equal(TimeOfDay.Night, Weather.CurrentTimeOfDay);
                Assert.Equal("Night", RenderSettings.skybox.GetTexture("_Skybox1").name);
                Assert.Equal(1f, Object.FindObjectOfType<PlayerRoot>().GetComponentInChildren<Light>().intensity, 1);
            }
        }

        // What a reload does: each time quest already done sets its time at once.
        [Theory]
        [InlineData(TimeOfDay.Dusk, "Dusk", true, "Dusk from Silence", "AMB_jungle_dusk")]
        [InlineData(TimeOfDay.CloudyNight, "StormDay", false, "Dusk to Cloudy Night", "amb_day_wind_deep")]
        [InlineData(TimeOfDay.StormNight, "StormDay", false, "Stormy Day to Stormy Night", "AMB_rain_night")]
        public void ImmediateChangeSetsSkySunParticlesAndSound(TimeOfDay time, string cubemap, bool fireflies, string preset, string ambience)
        {
            using (var s = new Session().StartMainScene())
            {
                var from = s.Log.Length;
                Weather.ChangeTimeOfDay(time, true);
                s.Run("wait 0.1");

                // Picks the settings for the row's time: CloudyNight takes CloudyNightSettings,
                // and StormNight falls through to StormNightSettings.
                var settings = time == TimeOfDay.Dusk ? Weather.DuskSettings : time == TimeOfDay.Night ? Weather.NightSettings
                    : time == TimeOfDay.CloudyNight ? Weather.CloudyNightSettings : Weather.StormNightSettings;
                Assert.Equal(time, Weather.CurrentTimeOfDay);
                Assert.Equal(cubemap, RenderSettings.skybox.GetTexture("_Skybox1").name);
                // Exposure and fog distance are compared exactly, with no tolerance.
                Assert.Equal(settings.SkyBoxExposure, RenderSettings.skybox.GetFloat("_Exposure"));
                AssertColor(settings.DirectionalLightColor, Weather.SunLight.color);
                Assert.Equal(settings.FogEndDistance, RenderSettings.fogEndDistance);
                Assert.Equal(fireflies, Game.Find("WeatherManager/Fireflies").activeSelf);
                var log = s.Log.Substring(from);
                // The scene starts in the day, so every row logs a change from Day.
                Assert.Contains("Updating butterfly behaviors from Day to " + time, log);
                Assert.Contains("Elias: RunActionPreset " + preset, log);
                Assert.Contains("FMOD: start event:/AMB/" + ambience, log);
            }
        }

        // Strengths 1-3 set the rain's rate; any other strength (a slip) leaves the rate as it was.
        [Fact]
        public void RainStrengthSetsTheRateAndLightningFollowsItsFlag()
        {
            using (new Session().StartMainScene())
            {
                var rain = Game.Find("Rain_particles");
                var lightning = Game.Find("WeatherManager/Lightning");
                // Rows run in order. The strength-7 row expects 150 only because the row before it
                // set strength 2.
                foreach (var (strength, flash, rate) in new[] { (1, false, 25f), (3, true, 300f), (2, true, 150f), (7, false, 150f) })
                {
                    Weather.StartRainEffect(true, strength, flash);
                    Assert.True(rain.activeSelf);
                    Assert.Equal(rate, rain.GetComponent<ParticleSystem>().emission.rateOverTime.constant);
                    Assert.Equal(flash, lightning.activeSelf);
                }
                // Stopping the rain turns off both the rain and the lightning.
                Weather.StartRainEffect(false);
                Assert.False(rain.activeSelf);
                Assert.False(lightning.activeSelf);
            }
        }

        [Fact]
        public void LightningFlashesOnlyOutsideATransitionAndFadesBack()
        {
            using (var s = Start())
            {
                var flash = Color.white * 2f;
                Weather.ChangeTimeOfDay(TimeOfDay.StormDay);
                s.Run("wait 1");
                // Mid-blend, the flash is ignored and the sun's colour is left to the blend.
                Weather.PlayLightningFlash(0.1f, 1f);
                Assert.NotEqual(flash, Weather.SunLight.color);

                RunUntil(s, () => Weather.CurrentTimeOfDay == TimeOfDay.StormDay);
                Weather.PlayLightningFlash(0.1f, 1f);
                // Once the storm is current, the flash sets the sun to twice white at once.
                Assert.Equal(flash, Weather.SunLight.color);
                s.Run("wait 2");
                // Two seconds later, the sun is back to the storm colour, and the thunder sound
                // has been logged.
                AssertColor(Weather.StormSettings.DirectionalLightColor, Weather.SunLight.color);
                Assert.Contains("ThunderClapLoudPlaceholder", s.Log);
            }
        }

        // A reload's immediate change in the middle of a blend leaves the next blend free to run.
        [Fact]
        public void ABlendAfterAnImmediateChangeMidBlendStillRuns()
        {
            using (var s = Start())
            {
                Weather.ChangeTimeOfDay(TimeOfDay.Dusk);
                s.Run("wait 0.5");
                // The immediate change to night comes half a second into the dusk blend; the day
                // blend asked for next must still finish.
                Weather.ChangeTimeOfDay(TimeOfDay.Night, true);
                Weather.ChangeTimeOfDay(TimeOfDay.Day);
                RunUntil(s, () => Weather.CurrentTimeOfDay == TimeOfDay.Day);
                Assert.Equal(TimeOfDay.Day, Weather.CurrentTimeOfDay);
            }
        }
    }
}
