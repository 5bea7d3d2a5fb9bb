/*
 * Checks single game rules on components built with Make, without loading a course: medal
 * thresholds, place ordering, wheel friction, damage and shields, save parsing, name cleaning,
 * respawn slot indexes, server names and number parsing. Tests that change static GameManager
 * fields put them back in finally blocks.
 */
using System;
using UnityEngine;
using Xunit;

public class RulesTests : WorldTest
{
	[Fact]
	public void UpdateRatingGivesMedalsForFirstPlaceByTheChosenRacesThresholds()
	{
		var race = Make<RaceManager>();
		GameManager.raceChoice = RaceType.Race2;
		GameManager.isQualifier = true;
		// For the second qualifier, first place with 15001 is gold, 15000 silver and 10000 bronze,
		// while second place gives Unlocked even with 99999.
		Assert.Equal(Rating.Gold, race.UpdateRating(1, 100, 15001));
		Assert.Equal(Rating.Silver, race.UpdateRating(1, 100, 15000));
		Assert.Equal(Rating.Bronze, race.UpdateRating(1, 100, 10000));
		Assert.Equal(Rating.Unlocked, race.UpdateRating(2, 100, 99999));

		int saved = GameManager.race3ChampionshipGold;
		try
		{
			// With the third race's championship gold set to 20000, 16000 is only silver in the
			// championship but gold in the qualifier.
			GameManager.race3ChampionshipGold = 20000;
			GameManager.raceChoice = RaceType.Race3;
			GameManager.isQualifier = false;
			Assert.Equal(Rating.Silver, race.UpdateRating(1, 100, 16000));
			GameManager.isQualifier = true;
			Assert.Equal(Rating.Gold, race.UpdateRating(1, 100, 16000));
		}
		finally { GameManager.race3ChampionshipGold = saved; }
	}

	[Fact]
	public void SortCarsListPutsTheFurthestCarFirst()
	{
		var race = Make<RaceManager>();
		var cars = new[] { Make<Car>("a"), Make<Car>("b"), Make<Car>("c") };
		cars[0].lapPosition = 5;
		cars[1].lapPosition = 30;
		cars[2].lapPosition = 10;
		// Cloned so sorting race.cars leaves the local array untouched for the lookups below.
		race.cars = (Car[])cars.Clone();
		race.SortCarsList();
		// Sorted by lap position from the highest, b at 30 is first, c at 10 second and a at 5
		// third, and a car outside the list gets "0th".
		Assert.Equal("First", race.GetPlaceStringOfCar(cars[1]));
		Assert.Equal("Second", race.GetPlaceStringOfCar(cars[2]));
		Assert.Equal("Third", race.GetPlaceStringOfCar(cars[0]));
		Assert.Equal("0th", race.GetPlaceStringOfCar(Make<Car>("outsider")));
	}

	[Fact]
	public void WheelFrictionMovesIntoSlippingAsSlipGrows()
	{
		var gripping = new WheelFriction();
		var sliding = new WheelFriction();
		for (int i = 0; i < 500; i++)
		{
			// Five hundred calls with 0.02 each let the state settle, at a small slip of 0.05 and
			// a large one of 6.
			gripping.Compute(1, 0.05f, 0.02f);
			sliding.Compute(1, 6, 0.02f);
		}
		Assert.True(gripping.slipping < 0.2f);
		// A gripping wheel uses its normal friction and a sliding one its slip friction, each
		// within 0.5.
		Assert.Equal(gripping.friction, gripping.usedFriction, 0.5f);
		Assert.True(sliding.slipping > 1);
		Assert.Equal(sliding.slipFriction, sliding.usedFriction, 0.5f);
	}

	[Fact]
	public void ApplyDamageLetsAShieldTakeOneHitAndStopsHealthAtZero()
	{
		var car = Make<Car>();
		car.shielded = true;
		// The shield takes the first 3-point hit whole and leaves health at 4; later hits take it
		// to 1 and then stop at 0, which marks the car dead.
		car.ApplyDamage(3);
		Assert.False(car.shielded);
		Assert.Equal(4, car.health);
		car.ApplyDamage(3);
		Assert.Equal(1, car.health);
		Assert.False(car.dead);
		car.ApplyDamage(3);
		Assert.Equal(0, car.health);
		Assert.True(car.dead);
	}

	[Fact]
	public void ASavedGameLoadsBackAndACorruptOneGivesTheDefaults()
	{
		var prefs = Make<PrefsManager>();
		prefs.NewSave();
		GameManager.race1QualifierRating = Rating.Gold;
		GameManager.race2ChampionshipRating = Rating.Silver;
		GameManager.race3QualifierRating = Rating.Unlocked;
		try
		{
			prefs.Save();
			var reader = Make<PrefsManager>();
			// Reads back the string Save just wrote and expects the same ratings as ints, with
			// sound on.
			reader.TryToLoadSave(PlayerPrefs.GetString("puccasave"));
			Assert.False(reader.firstTime);
			Assert.Equal((int)Rating.Gold, reader.save.race1QualifierRating);
			Assert.Equal((int)Rating.Silver, reader.save.race2ChampionshipRating);
			Assert.Equal((int)Rating.Unlocked, reader.save.race3QualifierRating);
			Assert.True(reader.save.sound);

			// "maybe" is not a bool, so the whole load falls back to the defaults and firstTime is
			// set again.
			reader.TryToLoadSave("Save;music=True;sound=maybe");
			Assert.True(reader.firstTime);
			Assert.Equal(1, reader.save.race1QualifierRating);
			Assert.Equal(0, reader.save.race2ChampionshipRating);
		}
		finally
		{
			GameManager.race1QualifierRating = Rating.Unlocked;
			GameManager.race2ChampionshipRating = Rating.Locked;
			GameManager.race3QualifierRating = Rating.Locked;
		}
	}

	[Fact]
	public void CleanNameKeepsOnlyLettersAndDigits()
	{
		var submit = Make<SubmitScoreManager>();
		// Spaces and punctuation are dropped, and input made only of symbols gives an empty
		// string.
		Assert.Equal("BobSmith42", submit.CleanName("Bob Smith!42"));
		Assert.Equal("", submit.CleanName("!?* -"));
	}

	[Fact]
	public void RespawnOffsetIndexesAreUniqueUntilReleased()
	{
		var waypoint = Make<Waypoint>();
		// Indexes come out in order from 0, a released index is handed out again first, and then
		// counting goes on from 3.
		Assert.Equal(0, waypoint.AquireRespawnOffsetIndex());
		Assert.Equal(1, waypoint.AquireRespawnOffsetIndex());
		Assert.Equal(2, waypoint.AquireRespawnOffsetIndex());
		waypoint.ReleaseRespawnOffsetIndex(1);
		Assert.Equal(1, waypoint.AquireRespawnOffsetIndex());
		Assert.Equal(3, waypoint.AquireRespawnOffsetIndex());
	}

	[Fact]
	public void ServerNameFollowsRaceAndMode()
	{
		GameManager.raceChoice = RaceType.Race2;
		GameManager.isQualifier = false;
		// Each race and mode gets its own server name, and RaceType.None gives the smsr1 one.
		Assert.Equal("obsavia_pucca_smsr4", GameManager.ServerNameForSelectedRace());
		GameManager.raceChoice = RaceType.Race3;
		GameManager.isQualifier = true;
		Assert.Equal("obsavia_pucca_smsr5", GameManager.ServerNameForSelectedRace());
		GameManager.raceChoice = RaceType.None;
		Assert.Equal("obsavia_pucca_smsr1", GameManager.ServerNameForSelectedRace());
	}

	[Fact]
	public void FetchBeginningNumberReadsTheLeadingDigits()
	{
		var prefs = Make<PrefsManager>();
		Assert.Equal(42, prefs.FetchBeginningNumber("42abc"));
		// Input without leading digits throws FormatException instead of returning 0.
		Assert.Throws<FormatException>(() => prefs.FetchBeginningNumber("abc"));
	}
}
