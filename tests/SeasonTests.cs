/*
 * Checks that the farm scene's terrain, snow, lamps and sun match SeasonController's season and
 * weather and the day/night state, then forces a season change and restores the original.
 */
using UnityEngine;
using Xunit;

// The farm's season, weather and daylight: the scene's terrain, rain, snow, sun and lamps follow SeasonController and
// the device's clock.
public class SeasonTests
{
    [Fact]
    public void TheFarmsTerrainWeatherSunAndLampsFollowTheSeasonAndTheTime()
    {
        TestWorld.LoadBundles("images");
        CareTests.Farm(212);
        var seasons = SeasonController.Instance;
        var was = seasons.season;
        var terrain = GameObject.Find("Terrain").GetComponent<Terrain>();
        // Each season's terrain data is named after the season.
        Assert.Equal(was.ToString(), terrain.terrainData.name);
        // Snow falls with an intensity above zero only in snowy weather.
        Assert.Equal(seasons.weather == Weathers.Snowy, GameObject.Find("Snow").GetComponent<DigitalRuby.RainMaker.RainScript>().RainIntensity > 0);
        bool night = DayNightCycle.IsNight();
        Assert.Equal(night, GameObject.Find("Lamps/Lamp1").GetComponent<Light>().enabled);
        // At night the lamps are on and the sun's intensity is 0, and by day the reverse holds.
        Assert.Equal(night, GameObject.Find("Sun").GetComponent<Light>().intensity == 0);
        try
        {
            // Switching to a different season, Spring from Winter and Winter from anything else,
            // swaps both the terrain and the facility texture map to the new season's names.
            seasons.ForceChangeSeason(was == Seasons.Winter ? Seasons.Spring : Seasons.Winter);
            Assert.Equal(seasons.season.ToString(), terrain.terrainData.name);
            Assert.Equal(seasons.season.ToString(), FacilityAppearanceManager.CurrentTextureMap.name);
        }
        finally
        {
            // The original season is restored even when an assertion fails.
            seasons.ForceChangeSeason(was);
        }
    }
}
