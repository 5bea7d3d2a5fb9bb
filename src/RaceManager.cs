/*
 * Runs one race scene from setup to the finish. Start waits for a main camera and finds the single
 * StartWaypoint. It walks the waypoint chain to give each waypoint a cumulative distance and sum
 * raceLength, picks the player's and opponents' characters, and spawns the cars locked at the
 * start line. RunRace then plays an optional camera intro and countdown before releasing the cars.
 * While racing, a per-frame coroutine refreshes every car's lapPosition and re-sorts cars so array
 * order is race order, which the place queries and HUD indicators read. PlayerCrossedFinishLine
 * ends the race, grades the result against per-track GameManager thresholds, records ratings and
 * unlocks, saves, and loads the Titles scene. With inGame false the same flow runs as a background
 * race behind the title menus.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class RaceManager : MonoBehaviour
{	
	/// <summary>
	/// Overwritten in Start in every case, either from GameManager.characterChoice or from the
	/// title-screen lineup, so the Inspector value does not survive into play.
	/// </summary>
	public CharacterType playerType = CharacterType.Pucca;
	public CharacterType enemyType0 = CharacterType.None, enemyType1 = CharacterType.None, enemyType2 = CharacterType.None, enemyType3 = CharacterType.None;
	
	[HideInInspector]
	public CarCamera carCamera;
	
	/// <summary>
	/// Searched by FetchCharacterDataFromCharacterType, so every CharacterType that Start can
	/// choose needs an entry here, or CreateCars gets null back.
	/// </summary>
	public CharacterData[] characterDatas;
	/// <summary>
	/// Lateral gap in world units between neighbouring cars on the start line, used by CreateCars
	/// to centre the grid on the start waypoint.
	/// </summary>
	public float startLineSpacing = 2.0f;
	
	public Car templateCar;
	/// <summary>
	/// Filled by CreateCars and then re-sorted in place, first by x position at spawn and during
	/// the race by lapPosition with the leader at index 0.
	/// </summary>
	public Car[] cars;
	
	public Waypoint[] waypoints;
	public Waypoint startWaypoint;
	public Waypoint endWaypoint;
	
	public float racePositionRefreshInterval = 0.2f;
	
	/// <summary>
	/// Set true by RunRace only after the countdown, and false again at the finish; while true,
	/// Update accumulates raceTime.
	/// </summary>
	public bool running = false;
	public bool raceOver = false;
	/// <summary>
	/// Sum of the segment lengths walked in Start; it stays zero until that walk finishes and is
	/// the divisor when lapPosition is mapped onto the indicator bar.
	/// </summary>
	[HideInInspector]public float raceLength = 0.0f;
	
	/// <summary>
	/// Value the HUD shows, which trails the car's real bonus so the counter animates.
	/// </summary>
	int displayedBonus = 0;
	
	private float raceTime = 0.0f;
	
	[HideInInspector]public Car playerCar;
	
	public GUITexture blackBars;
	
	public GameObject fireworks;
	public GameObject vantagesContainer;
	
	public GUITexture indicatorPrefab;
	public Texture2D puccaIndicatorTexture, garuIndicatorTexture, abyoIndicatorTexture, tobeIndicatorTexture;
	
	public Rangef indicatorPositionRange = new Rangef(-135.0f, 120.0f);
	
	public GUIText timeText, bonusText;
	
	public GUITexture powerupIndicator, powerupIndicatorHolder;
	public Texture2D attackPowerupTexture, defendPowerupTexture, boostPowerupTexture;
	
	public GUITexture healthMiddleGraphic, healthCapGraphic;
	
	public GUITexture healthIndicatorIcon;
	
	public bool showIntro = false;
	public float respawnSpacing = 7.0f;
	
	public GameObject countdownPrefab;
	
	public bool inGame = true;
	
	/// <summary>
	/// Clears the static reference so a later Instance() call searches the scene again.
	/// </summary>
	public void OnApplicationQuit()
	{
		_instance = null;
	}
	
	/// <summary>
	/// Smoothed health fraction that drives the bar; it starts at full so the bar begins full.
	/// </summary>
	float usedHealth = 1.0f;
	
	string ratingString = string.Empty;
	bool didUnlockNextTrack = false;
	
	/// <summary>
	/// Medal thresholds; UpdateRating replaces these defaults with the GameManager values for
	/// Race1, Race2 or Race3 when the player finishes first.
	/// </summary>
	int silverScore = 10000, goldScore = 15000;
	
	/// <summary>
	/// Reads the car the camera follows, not playerCar directly, and does nothing if the camera has
	/// no target or the target has no Car component.
	/// </summary>
	public void UpdateHUD()
	{		
		Transform t = carCamera.target;
		
		if(t)
		{
			Car myCar = (Car)t.GetComponent(typeof(Car));
		
			if(myCar)
			{
				timeText.text = Utility.GetTimeString(raceTime);
				
				// Large gaps ease toward the real bonus so the counter rolls up. Once a frame's step
				// would be under a point it snaps, because int truncation of the lerp would stall
				// short of the target.
				if(Mathf.Abs(myCar.bonus - displayedBonus) * Time.deltaTime * 5.0f > 1)
					displayedBonus = (int)Mathf.Lerp(displayedBonus, myCar.bonus, Time.deltaTime * 5.0f);
				else
					displayedBonus = myCar.bonus;
				
				// Example: with a gap of 1000 and deltaTime 0.02 the step factor is 0.1, so the
				// shown value rises by 100; with a gap of 5 the test gives 0.5, so it snaps
				// straight to the real bonus.
				bonusText.text = displayedBonus.ToString("N0");
				
				bool show = true;
				// PowerupType.None hides both the icon and its holder; the three other cases show
				// the icon with its texture. The holder is only written when its state actually
				// changes.
				switch(myCar.heldPowerup)
				{
				case PowerupType.None:
					powerupIndicator.enabled = false;
					show = false;
					break;
				
				case PowerupType.Attack:
					powerupIndicator.enabled = true;
					powerupIndicator.texture = attackPowerupTexture;
					break;
					
				case PowerupType.Defend:
					powerupIndicator.enabled = true;
					powerupIndicator.texture = defendPowerupTexture;
					break;
				
				case PowerupType.Boost:
					powerupIndicator.enabled = true;
					powerupIndicator.texture = boostPowerupTexture;
					break;
				}
				
				if(powerupIndicatorHolder.enabled != show)
					powerupIndicatorHolder.enabled = show;
				
				// Adding 0.0f makes the division float even if both fields are integers; Clamp01
				// keeps the result in 0 to 1 when health goes below zero or above its maximum.
				float healthPercent = Mathf.Clamp01(myCar.health / (myCar.maxHealth + 0.0f));	
				// Eases toward the real fraction at a rate of three per second, so the bar slides
				// rather than jumps when damage lands.
				usedHealth = Mathf.Lerp(usedHealth, healthPercent, Time.deltaTime * 3.0f);		
				
				// The middle strip is 117 px at full health and the cap moves from x 54 to 171,
				// which is 54 + 117, so the cap stays on the strip's right end. At half health the
				// width is 58.5 and the cap sits at 112.5.
				float middleWidth = 117 * usedHealth;
				Rect middlePixelInset = healthMiddleGraphic.pixelInset;
				middlePixelInset.width = middleWidth;
				healthMiddleGraphic.pixelInset = middlePixelInset;
				
				float capPositionX = Mathf.Lerp(54, 171, usedHealth);
				Rect capPixelInset = healthCapGraphic.pixelInset;
				capPixelInset.x = capPositionX;
				healthCapGraphic.pixelInset = capPixelInset;
				
				// The icon choice uses the raw healthPercent, not the smoothed value. Above 0.9
				// gives the normal icon, above 0.4 the medium icon, and anything else the low
				// icon.
				if(healthPercent > 0.9f)
					healthIndicatorIcon.texture = myCar.myCharacter.characterData.healthNormalIcon;
				else if(healthPercent > 0.4f)
					healthIndicatorIcon.texture = myCar.myCharacter.characterData.healthMediumIcon;
				else
					healthIndicatorIcon.texture = myCar.myCharacter.characterData.healthLowIcon;
			}
		}
	}
	
	public void Awake()
	{
		_instance = this;
	}
	
	/// <summary>
	/// Drives the race clock and HUD each frame. In the title background race it only shows the
	/// race camera while the titles are on their main window.
	/// </summary>
	public void Update()
	{
		if(running)
			raceTime += Time.deltaTime;
		
		if(inGame)
			UpdateHUD();
		else
			carCamera.camera.enabled = TitlesManager.Instance().currentWindow == "titleWindow";
		
		// Editor-only shortcuts: 1 finishes the race at once, 2 runs time ten times faster and 3
		// restores normal speed. They are ignored while time is paused by HelpButtonPressed.
		if(Application.isEditor && running && Time.timeScale > 0.001f)
		{
			if(Input.GetKeyDown("1"))
				StartCoroutine(PlayerCrossedFinishLine());
			
			if(Input.GetKeyDown("2"))
				Time.timeScale = 10.0f;
			if(Input.GetKeyDown("3"))
				Time.timeScale = 1.0f;
		}
	}
	
	/// <summary>
	/// Turns a place number into a word for the finish message. Places past four fall to the
	/// default, so 5 gives "5th", and a car missing from cars gives place 0, which shows as "0th".
	/// </summary>
	public string GetPlaceStringOfCar(Car car)
	{
		int i = GetPlaceOfCar(car);
		
		switch(i)
		{
		case 1:
			return "First";
		case 2:
			return "Second";
		case 3:
			return "Third";
		case 4:
			return "Fourth";
		default:
			return i + "th";
		}
	}
	
	/// <summary>
	/// Place is array index plus one, so it is only meaningful after SortCarsList; a car not in
	/// cars gets 0.
	/// </summary>
	public int GetPlaceOfCar(Car car)
	{
		return IndexOfCar(car) + 1;
	}
	
	public int GetPlaceOfPlayerCar()
	{
		return IndexOfCar(playerCar) + 1;
	}
	
	/// <summary>
	/// Refreshes and re-sorts positions on every frame despite its name, and never ends; Start
	/// launches it once the cars exist.
	/// </summary>
	public IEnumerator ComputeLapPositionsOnTimer()
	{
		while(true)
		{
			ComputeLapPositions();
			SortCarsList();
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// A car with no lastRealWaypoint yet makes GetLapPosition return exactly -1, and that case
	/// keeps the car's previous lapPosition.
	/// </summary>
	public void ComputeLapPositions()
	{
		foreach(Car c in cars)
		{
			float computedLapPosition = GetLapPosition(c);
			
			if(computedLapPosition != (-1.0f))
				c.lapPosition = computedLapPosition;
		}
	}
	
	/// <summary>
	/// Measures distance along the track as the last passed waypoint's totalDistance plus progress
	/// on its segment. Progress is the segment length minus the straight-line distance from the car
	/// to the next waypoint. Example: totalDistance 50, segment 10 and a car 4 from the next point
	/// give 56. The car must have a CarAI component.
	/// </summary>
	public float GetLapPosition(Car car)
	{
		var carAI = (CarAI)car.GetComponent(typeof(CarAI));
	
		//find the waypoint
		float lowestWaypointValue = (-1.0f);
		Waypoint t = carAI.lastRealWaypoint;
		
		if(t)
			lowestWaypointValue = t.totalDistance;
		
		float lineLength = 0.0f, distRemaining = 0.0f;

		if(carAI.lastRealWaypoint != null && carAI.lastRealWaypoint.next != null)
		{
			lineLength = Vector3.Distance(carAI.lastRealWaypoint.transform.position, carAI.lastRealWaypoint.next.transform.position);
			distRemaining = Vector3.Distance(carAI.lastRealWaypoint.next.transform.position, carAI.transform.position);
		}
		
		return lowestWaypointValue + (lineLength - distRemaining);
	}
	
	/// <summary>
	/// Creates one progress marker per car; this needs cars from CreateCars and a raceLength
	/// already computed by Start.
	/// </summary>
	public void MakeIndicators()
	{
		foreach(Car c in cars)
		{
			//Make indicator
			GUITexture indicator = (GUITexture)GameObject.Instantiate(indicatorPrefab);
			// Viewport x of 0.5 anchors each marker at the horizontal centre of the screen, so
			// pixelInset.x becomes an offset from the centre.
			indicator.transform.position = new Vector3(0.5f, 0.0f, 0.0f);
			c.indicator = indicator;
			
			Rect indicatorRect = indicator.pixelInset;
			// Maps lapPosition / raceLength (0 to 1) onto indicatorPositionRange, here -135 to 120
			// px about the screen's centre. raceLength must be set by Start before this runs.
			indicatorRect.x = Mathf.Lerp(indicatorPositionRange.min, indicatorPositionRange.max, c.lapPosition / raceLength);
			indicator.guiTexture.pixelInset = indicatorRect;
			
			//Figure out which character type this is
			var myCharacter = (Character)c.GetComponent(typeof(Character));
			
			// A character type without a case here keeps whatever texture the prefab carries.
			switch(myCharacter.characterType)
			{
			
			case CharacterType.Pucca:
				indicator.texture = puccaIndicatorTexture;
				break;
			
			case CharacterType.Garu:
				indicator.texture = garuIndicatorTexture;
				break;
			
			case CharacterType.Abyo:
				indicator.texture = abyoIndicatorTexture;
				break;
			
			case CharacterType.Tobe:
				indicator.texture = tobeIndicatorTexture;
				break;
			
			}			
		}
	}
	
	/// <summary>
	/// The followed car is read once when this coroutine starts, so a later change of camera target
	/// is not picked up by the loop.
	/// </summary>
	public IEnumerator UpdateIndicatorsLoop()
	{
		Transform cameraTarget = carCamera.target;
		Color automatic = new Color(0.5f, 0.5f, 0.5f, 0.5f), automaticMore = new Color(0.5f, 0.5f, 0.5f, 0.5f), automaticLess = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		Car cameraTargetCar = null;
		
		if(cameraTarget != null)
			cameraTargetCar = (Car)cameraTarget.GetComponent(typeof(Car));
		
		while(true)
		{
			foreach(Car c in cars)
			{
				//Move indicator smoothly
				Rect indicatorRect = c.indicator.pixelInset;
				// Eases each marker at a rate of six per second toward the same
				// lapPosition-to-pixel mapping that MakeIndicators uses.
				indicatorRect.x = Mathf.Lerp(c.indicator.pixelInset.x, Mathf.Lerp(indicatorPositionRange.min, indicatorPositionRange.max, c.lapPosition / raceLength), Time.deltaTime * 6.0f);
				c.indicator.pixelInset = indicatorRect;
				
				//Prevent z fighting
				if(cameraTarget == c.transform)
				{
					// The followed car's marker gets z 1 and every other marker z 0, so the
					// followed marker sorts apart from overlapping ones.
					var pos = c.indicator.transform.localPosition;
					pos.z = 1.0f;
					c.indicator.transform.localPosition = pos;
				}
				else
				{
					var pos = c.indicator.transform.localPosition;
					pos.z = 0.0f;
					c.indicator.transform.localPosition = pos;
				}
				
				//Update indicator brightness
				if(cameraTargetCar)
				{
					// Compares total progress as laps times raceLength plus lapPosition. Example:
					// with raceLength 1000, one lap plus 200 gives 1200, which is ahead of zero
					// laps plus 900 giving 900.
					if((cameraTargetCar.laps * raceLength + cameraTargetCar.lapPosition) > (c.laps * raceLength + c.lapPosition))
						c.indicator.color = automaticMore;
					else
						c.indicator.color = automaticLess;
				}
				else
				{
					c.indicator.color = automatic;
				}
			}
			
			yield return 0;
		}
	}
	
	/// <summary>
	/// Draws each waypoint's segment in the editor, redder further along the list. A waypoint with
	/// no next gets a one-unit vertical stub instead.
	/// </summary>
	public void OnDrawGizmosSelected()
	{
		if(waypoints.Length < 1)
			return;
		
		for(int i = 0; i < waypoints.Length; ++i)
		{
			Gizmos.color = new Color((i + 0.0f) / waypoints.Length, 0.0f, 0.0f, 1.0f);
			
			Vector3 nextPos = waypoints[i].transform.position + Vector3.up;
			
			if(waypoints[i].next)
				nextPos = waypoints[i].next.transform.position;
			
			Gizmos.DrawLine(waypoints[i].transform.position, nextPos);
		}
	}
	
	/// <summary>
	/// Only counts laps; lapPosition and the sort order are left to the periodic refresh.
	/// </summary>
	public void DidLap(Car car)
	{
		car.laps += 1;
	}
	
	/// <summary>
	/// Only first place earns a medal; any other place returns Unlocked with the "Now try for a
	/// medal!" text. The comparisons are strict, so points exactly equal to goldScore grade as
	/// silver. A race outside Race1 to Race3 keeps whatever thresholds were set last.
	/// </summary>
	public Rating UpdateRating(int place, float time, int points)
	{
		ratingString = "Now try for a medal!";
		Rating rating = Rating.Unlocked;
		didUnlockNextTrack = false;
		
		if(place == 1)
		{
			var race = GameManager.raceChoice;
			
			if(race == RaceType.Race1)
			{
				if(GameManager.isQualifier)
				{
					silverScore = GameManager.race1QualifierSilver;
					goldScore = GameManager.race1QualifierGold;
				}
				else
				{
					silverScore = GameManager.race1ChampionshipSilver;
					goldScore = GameManager.race1ChampionshipGold;
				}
			}
			else if(race == RaceType.Race2)
			{
				if(GameManager.isQualifier)
				{
					silverScore = GameManager.race2QualifierSilver;
					goldScore = GameManager.race2QualifierGold;
				}
				else
				{
					silverScore = GameManager.race2ChampionshipSilver;
					goldScore = GameManager.race2ChampionshipGold;
				}
			}
			else if(race == RaceType.Race3)
			{
				if(GameManager.isQualifier)
				{
					silverScore = GameManager.race3QualifierSilver;
					goldScore = GameManager.race3QualifierGold;
				}
				else
				{
					silverScore = GameManager.race3ChampionshipSilver;
					goldScore = GameManager.race3ChampionshipGold;
				}
			}
			
			didUnlockNextTrack = true;
			
			if(points > goldScore)
			{
				ratingString = "Gold Medal!";
				rating = Rating.Gold;
			}
			else if(points > silverScore)
			{
				ratingString = "Silver Medal!";
				rating = Rating.Silver;
			}
			else
			{
				ratingString = "Bronze Medal";
				rating = Rating.Bronze;
			}
		}
			
		return rating;
	}
	
	public int lastScore;
	
	/// <summary>
	/// Ends the race, shows the result messages one after another, records progress and returns to
	/// the Titles scene. It is also the path taken when a title-screen background race finishes.
	/// </summary>
	public IEnumerator PlayerCrossedFinishLine()
	{
		// Sorts once more so the finishing place reflects the final positions rather than the last
		// periodic refresh.
		SortCarsList();
		
		// In the background race it waits until the titles return to their main window, or waits
		// two seconds if they are already there. The coroutine keeps running after the scene load
		// is requested, so the flags and input locks below still apply before it exits.
		if(!inGame)
		{
			bool waited = false;
			
			while(TitlesManager.Instance().currentWindow != "titleWindow")
			{
				waited = true;
				yield return null;
			}
			
			if(!waited)
				yield return new WaitForSeconds(2.0f);
			
			Application.LoadLevel("Titles");
		}
		
		if(inGame)
		{
			raceFinishedCrumb.Play();
			Jukebox.Instance().Play("Ending", true);
		}
		
		raceOver = true;
		running = false;
		
		// Locks every car, not just the player's, so the AI cars stop responding too once the race
		// is over.
		foreach(Car c in cars)
			c.inputLocked = true;
		
		if(!inGame)
			yield break;
		
		var tempText = GameManager.Instance().genericTextSwooper;
		
		int myPlace = GetPlaceOfCar(playerCar);
		string myPlaceString = GetPlaceStringOfCar(playerCar);
		int point = playerCar.bonus;
		lastScore = point;
		
		float time = raceTime;
		GUIText currentText = null;
		
		// In a qualifier the race place is replaced by a time test. Finishing strictly under the
		// track's qualifying time counts as first; any other time counts as second and earns no
		// medal.
		if(GameManager.isQualifier)
		{
			// 2nd place is a failing location for a qualifier race
			myPlace = 2;
			
			// Figure out which race this is
			RaceType myRace = GameManager.raceChoice;
			
			// Adjust qualification time if needed
			if(myRace == RaceType.Race1)
				if(time < GameManager.race1QualifyingTime)
					myPlace = 1;
			
			if(myRace == RaceType.Race2)
				if(time < GameManager.race2QualifyingTime)
					myPlace = 1;
			
			if(myRace == RaceType.Race3)
				if(time < GameManager.race3QualifyingTime)
					myPlace = 1;
			
			if(myPlace == 1)
			{
				currentText = (GUIText)GameObject.Instantiate(tempText);
				currentText.text = "Congratulations!";
				
				yield return new WaitForSeconds(2.0f);
				
				currentText = (GUIText)GameObject.Instantiate(tempText);
				currentText.text = "You've qualified\nfor the championship!";
				
				yield return new WaitForSeconds(2.0f);
			}
		}
		else
		{
			currentText = (GUIText)GameObject.Instantiate(tempText);
			currentText.text = myPlaceString + " Place!";
			
			yield return new WaitForSeconds(2.0f);
		}
		
		// Uses the place as possibly overridden above, so a qualifier passed on time is graded for
		// a medal on points.
		var rating = UpdateRating(myPlace, time, point);
		
		string unlockText = "Next Race Unlocked!";
		
		// Stored ratings only ever rise, which relies on the Rating enum's order. Each win unlocks
		// the next step: a qualifier opens that track's championship, and a championship opens the
		// next track's qualifier.
		if(myPlace == 1)
		{
			currentText = (GUIText)GameObject.Instantiate(tempText);
			currentText.text = ratingString;
			
			yield return new WaitForSeconds(2.0f);
			
			var race = GameManager.raceChoice;
			
			if(race == RaceType.Race1)
			{
				if(GameManager.isQualifier)
				{
					if(GameManager.race1QualifierRating < rating)
						GameManager.race1QualifierRating = rating;
					
					if(GameManager.race1ChampionshipRating == Rating.Locked)
					{
						GameManager.race1ChampionshipRating = Rating.Unlocked;
						
						currentText = (GUIText)GameObject.Instantiate(tempText);
						currentText.text = unlockText;
						
						yield return new WaitForSeconds(2.0f);
					}
				}
				else
				{
					if(GameManager.race1ChampionshipRating < rating)
						GameManager.race1ChampionshipRating = rating;
					
					if(GameManager.race2QualifierRating == Rating.Locked)
					{
						GameManager.race2QualifierRating = Rating.Unlocked;
						
						currentText = (GUIText)GameObject.Instantiate(tempText);
						currentText.text = unlockText;
						
						yield return new WaitForSeconds(2.0f);
					}
				}
			}
			
			else if(race == RaceType.Race2)
			{
				if(GameManager.isQualifier)
				{
					if(GameManager.race2QualifierRating < rating)
						GameManager.race2QualifierRating = rating;
					
					if(GameManager.race2ChampionshipRating == Rating.Locked)
					{
						GameManager.race2ChampionshipRating = Rating.Unlocked;
						
						currentText = (GUIText)GameObject.Instantiate(tempText);
						currentText.text = unlockText;
						
						yield return new WaitForSeconds(2.0f);
					}
				}
				else
				{
					if(GameManager.race2ChampionshipRating < rating)
						GameManager.race2ChampionshipRating = rating;
					
					if(GameManager.race3QualifierRating == Rating.Locked)
					{
						GameManager.race3QualifierRating = Rating.Unlocked;
						
						currentText = (GUIText)GameObject.Instantiate(tempText);
						currentText.text = unlockText;
						
						yield return new WaitForSeconds(2.0f);
					}
				}
			}
			
			else if(race == RaceType.Race3)
			{
				if(GameManager.isQualifier)
				{	
					if(GameManager.race3QualifierRating < rating)
						GameManager.race3QualifierRating = rating;
					
					if(GameManager.race3ChampionshipRating == Rating.Locked)
					{
						GameManager.race3ChampionshipRating = Rating.Unlocked;
						
						currentText = (GUIText)GameObject.Instantiate(tempText);
						currentText.text = unlockText;
						
						yield return new WaitForSeconds(2.0f);
					}
				}
				else
				{
					if(GameManager.race3ChampionshipRating < rating)
						GameManager.race3ChampionshipRating = rating;
					
					// Winning any medal in the last championship plays the ending: fireworks,
					// camera vantage shots and messages, then it holds until a mouse click or key
					// press.
					if(rating == Rating.Gold || rating == Rating.Silver || rating == Rating.Bronze)
					{
						Debugx.Log("You win!");
						fireworks.SendMessage("Toggle", true);
						fireworks.SendMessage("SendBurst");
						carCamera.SetFollowOn(false);
						carCamera.StartCoroutine(carCamera.PerformVantages(vantagesContainer));
						currentText = (GUIText)GameObject.Instantiate(tempText);
						currentText.text = "Congratulations!";
						
						yield return new WaitForSeconds(2.0f);
						
						currentText = (GUIText)GameObject.Instantiate(tempText);
						currentText.text = "You've won the game!";
						
						yield return new WaitForSeconds(5.0f);
						
						currentText = (GUIText)GameObject.Instantiate(tempText);
						currentText.text = "(Click to Continue)";
						
						yield return new WaitForSeconds(1.0f);
						
						while(!Input.GetMouseButtonDown(0) && !Input.anyKeyDown)
							yield return 0;
					}
				}
			}
		}
		
		else
		{
			currentText = (GUIText)GameObject.Instantiate(tempText);
			currentText.text = ratingString;
			
			yield return new WaitForSeconds(2.0f);
		}
		
		// Progress is saved before score submission and the scene change, so the unlocks above
		// persist even if those steps are left early.
		PrefsManager.Instance().Save();
		
		if(myPlace == 1)
		{
			// Starts the submit-score screen on its own object and polls its on flag until it
			// closes.
			SubmitScoreManager.Instance().StartCoroutine(SubmitScoreManager.Instance().Activate());
			
			while(SubmitScoreManager.Instance().on)
				yield return 0;
			
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			yield return new WaitForSeconds(1.0f);
		}
		
		// Runs the screen wipe and waits for its trigger flag before loading the Titles scene.
		Wipe.Instance().StartCoroutine(Wipe.Instance().Create());
		
		while(!Wipe.Instance().trigger)
			yield return 0;
		
		Application.LoadLevel("Titles");
	}
	
	/// <summary>
	/// Sets the race-over flags, then only waits five seconds before ending.
	/// </summary>
	public IEnumerator RaceOver(Car car)
	{
		running = false;
		raceOver = true;
		
		yield return new WaitForSeconds(5.0f);
	}
	
	// Bubble sort
	public void SortCarsList()
	{
		// Orders cars by lapPosition, highest first, and swaps only on a strict less-than, so tied
		// cars keep their current order. Laps are not part of this key.
		int n = cars.Length;
		Car tempCar = null;
		
		float current = 0.0f, previous = 0.0f;
		
		for(int i = (n - 1); i >= 0; i--)
		{
			for(int j = 1; j <= i; j++)
			{
				current = cars[j - 1].lapPosition;
				previous = cars[j].lapPosition;
				
				if(current < previous)
				{
					tempCar = cars[j - 1];
					cars[j - 1] = cars[j];
					cars[j] = tempCar;
				}
			}
		}
	}
	
	// Bubble sort
	public void SortCarsListByXPosition()
	{
		// Orders cars by world x, highest first, so after spawning the array order matches the
		// cars' positions across the start line.
		int n = cars.Length;
		Car tempCar = null;
		
		float current = 0.0f, previous = 0.0f;
		
		for(int i = (n - 1); i >= 0; i--)
		{
			for(int j = 1; j <= i; j++)
			{
				current = cars[j - 1].transform.position.x;
				previous = cars[j].transform.position.x;
				
				if(current < previous)
				{
					tempCar = cars[j - 1];
					cars[j - 1] = cars[j];
					cars[j] = tempCar;
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search by reference; returns -1 when the car is not in the array.
	/// </summary>
	public int IndexOfCar(Car car)
	{
		for(int i = 0; i < cars.Length; ++i)
		{
			if(cars[i] == car)
				return i;
		}
		
		return -1;
	}
	
	
	public AudioCrumb raceFinishedCrumb;
	
	/// <summary>
	/// Stops a second help press from starting another pause while one is already showing.
	/// </summary>
	bool pausing = false;
	
	/// <summary>
	/// Setup runs as a coroutine because it has to wait until a main camera exists before it can
	/// fetch the CarCamera.
	/// </summary>
	public IEnumerator Start()
	{
		SoundFX.on = inGame;
		
		while(!Camera.main)
			yield return 0;
		
		carCamera = (CarCamera)Camera.main.GetComponent(typeof(CarCamera));
		
		var startWaypoints = GameObject.FindGameObjectsWithTag("StartWaypoint");
		
		// Exactly one object tagged StartWaypoint must exist; any other count logs an error and
		// disables this component, so nothing further is set up.
		if(startWaypoints.Length > 1)
		{
			Debug.LogError("Multiple StartWaypoint defined.  Only one allowed.");
			this.enabled = false;
			yield break;
		}
		else if(startWaypoints.Length < 1)
		{
			Debug.LogError("StartWaypoint waypoint not defined");
			this.enabled = false;
			yield break;
		}
		
		startWaypoint = (Waypoint)startWaypoints[0].GetComponent(typeof(Waypoint));
		
		if(startWaypoint == null)
		{
			Debug.LogError("StartWaypoint waypoint doesn't have Waypoint component.");
			this.enabled = false;
			yield break;
		}
		
		// An EndWaypoint tag is optional; without it the end is the last waypoint reached by
		// following next links from the start.
		var endGO = GameObject.FindWithTag("EndWaypoint");
		
		if(endGO)
			endWaypoint = (Waypoint)endGO.GetComponent(typeof(Waypoint));
		
		if(!endWaypoint)
		{
			var lastWaypoint = startWaypoint;
			
			while(lastWaypoint.next != null)
				lastWaypoint = lastWaypoint.next;
			
			endWaypoint = lastWaypoint;
		}
		
		if(inGame)
			Jukebox.Instance().Play("Theme (Instrumental)", true);
		
		ArrayList waypointList = new ArrayList();
		
		waypointList.Add(startWaypoint);
	
		// startWaypoint.next must exist. Each waypoint's totalDistance is the cumulative length up
		// to the start of its own segment, and raceLength ends as the full start-to-end length.
		float distanceBetweenWaypoints = Vector3.Distance(startWaypoint.transform.position, startWaypoint.next.transform.position);
		startWaypoint.distanceToNext = distanceBetweenWaypoints;
		startWaypoint.totalDistance = raceLength;
		raceLength += distanceBetweenWaypoints;
		
		Waypoint currentWaypoint = startWaypoint.next;
		Waypoint previousWaypoint = startWaypoint;
		
		if(currentWaypoint.next == null)
			Debug.LogError("Waypoint loop broken at linked waypoint.", currentWaypoint.gameObject);
		
		int safetyCap = 0;
		
		// Example: start A, then B, then end C, with AB 10 and BC 20. A gets 0 and raceLength
		// becomes 10; B gets 10 and raceLength becomes 30; the loop stops at C. So the end
		// waypoint is left out of the list, and its own outgoing segment is not counted in
		// raceLength.
		while(currentWaypoint != endWaypoint && safetyCap < 10000)
		{
			currentWaypoint.previous = previousWaypoint;
			
			if(currentWaypoint.next == null)
				Debug.LogError("Waypoint loop broken at linked waypoint.", currentWaypoint.gameObject);
			
			waypointList.Add(currentWaypoint);

			distanceBetweenWaypoints = Vector3.Distance(currentWaypoint.transform.position, currentWaypoint.next.transform.position);
			currentWaypoint.distanceToNext = distanceBetweenWaypoints;
			currentWaypoint.totalDistance = raceLength;
			raceLength += distanceBetweenWaypoints;
			
			previousWaypoint = currentWaypoint;
			currentWaypoint = currentWaypoint.next;
			
			safetyCap += 1;
		}
		
		// The 10000-step cap stops a chain that never reaches endWaypoint; hitting it only logs an
		// error, and the partial list and distances stay as they are.
		if(safetyCap >= 10000)
			Debug.LogError("Safety cap reached.  There is an infinite loop somewhere in the waypoints of the race.", this.gameObject);
		
		waypoints = (Waypoint[])waypointList.ToArray(typeof(Waypoint));
		
		var charList = new ArrayList();
		
		// The background race uses a fixed lineup on first launch or when no PrefsManager exists.
		// Otherwise Random.Range(0, 4) picks the player from 0 to 3, since the upper bound is
		// exclusive for integers.
		if(!inGame)
		{
			if(PrefsManager._instance == null || PrefsManager.Instance().firstTime)
			{
				playerType = CharacterType.Pucca;
				
				charList.Add(CharacterType.Garu);
				charList.Add(CharacterType.Abyo);
				charList.Add(CharacterType.Tobe);
			}
			else
			{
				int i = UnityEngine.Random.Range(0, 4);
				
				switch(i)
				{
				case 0:
					playerType = CharacterType.Pucca;
					
					charList.Add(CharacterType.Garu);
					charList.Add(CharacterType.Abyo);
					charList.Add(CharacterType.Tobe);
					break;
				
				case 1:
					playerType = CharacterType.Garu;
					
					charList.Add(CharacterType.Pucca);
					charList.Add(CharacterType.Abyo);
					charList.Add(CharacterType.Tobe);
					break;
				
				case 2:
					playerType = CharacterType.Abyo;
					
					charList.Add(CharacterType.Pucca);
					charList.Add(CharacterType.Garu);
					charList.Add(CharacterType.Tobe);
					break;
				
				case 3:
					playerType = CharacterType.Tobe;
					
					charList.Add(CharacterType.Pucca);
					charList.Add(CharacterType.Garu);
					charList.Add(CharacterType.Abyo);
					break;
				}
			}
		}
		else
		{
			// The chosen character defaults to Pucca when nothing was picked. Qualifiers add no
			// opponents, so the player races alone against the clock.
			playerType = GameManager.characterChoice;
			
			if(playerType == CharacterType.None)
				playerType = CharacterType.Pucca;
			
			if(!GameManager.isQualifier)
			{
				switch(playerType)
				{
				case CharacterType.Pucca:
					charList.Add(CharacterType.Garu);
					charList.Add(CharacterType.Abyo);
					charList.Add(CharacterType.Tobe);
					break;
					
				case CharacterType.Garu:
					charList.Add(CharacterType.Pucca);
					charList.Add(CharacterType.Abyo);
					charList.Add(CharacterType.Tobe);
					break;
				
				case CharacterType.Abyo:
					charList.Add(CharacterType.Pucca);
					charList.Add(CharacterType.Garu);
					charList.Add(CharacterType.Tobe);
					break;
					
				case CharacterType.Tobe:
					charList.Add(CharacterType.Pucca);
					charList.Add(CharacterType.Garu);
					charList.Add(CharacterType.Abyo);
					break;
				}
			}
		}
		
		// An empty list still gives an empty array, which makes CreateCars spawn the player car
		// only.
		CharacterType[] charListArray = (CharacterType[])charList.ToArray(typeof(CharacterType));
		
		CreateCars(playerType, charListArray);
		
		// In the background race the player car is spawned like the others but is not under player
		// control.
		if(!inGame)
			playerCar.playerControl = false;
		
		// One frame is yielded after the HUD markers are built and before the first position pass.
		if(inGame)
		{
			MakeIndicators();
			StartCoroutine(UpdateIndicatorsLoop());
		
			blackBars.enabled = false;
		
			yield return 0;
		}
		
		ComputeLapPositions();
		SortCarsList();
		
		StartCoroutine(ComputeLapPositionsOnTimer());
		StartCoroutine(RunRace());
		
		yield return 0;
	}
	
	/// <summary>
	/// Returns the first entry whose characterType matches; with no match it logs an error and
	/// returns null.
	/// </summary>
	public CharacterData FetchCharacterDataFromCharacterType(CharacterType cType)
	{		
		foreach(CharacterData c in characterDatas)
		{
			if(c.characterType == cType)
			{
				return c;
			}
		}
		
		Debug.LogError("Didn't find character data for CharacterType " + cType);
		return null;
	}
	
	/// <summary>
	/// Spawns one car per character across the start line, with the player in a random slot. Every
	/// car is left locked and kinematic until RunRace releases it.
	/// </summary>
	public void CreateCars(CharacterType player, CharacterType[] enemies)
	{		
		ArrayList carList = new ArrayList();
		
		int carLength = 1 + enemies.Length;
		
		int playerCarIndex = UnityEngine.Random.Range(0, carLength);
		
		Car tempCar = null;
		int e = 0;
		
		for(int i = 0; i < carLength; ++i)
		{
			//Find spawn position
			Vector3 t = new Vector3(Mathf.Floor(carLength / 2.0f) * (startLineSpacing * -1) + startLineSpacing * i, 0.0f, 0.0f);
			Vector3 spawnPosition = startWaypoint.transform.TransformDirection(t) + startWaypoint.spawnOffset * Vector3.up + startWaypoint.transform.position;
			
			//Create
			CharacterData cData = null;
			Character chAdd = null;
			
			if(i == playerCarIndex)
			{
				playerCar = (Car)GameObject.Instantiate(templateCar, spawnPosition, Quaternion.LookRotation(startWaypoint.transform.forward));
				playerCar.playerControl = true;
				
				// The camera follows the player car as soon as it exists, which UpdateHUD and
				// UpdateIndicatorsLoop later read.
				carCamera.target = playerCar.transform;
				
				cData = FetchCharacterDataFromCharacterType(player);
				
				playerCar.gameObject.name = "Player - " + cData.characterPrefab.name;
				
				tempCar = playerCar;
				
				chAdd = (Character)tempCar.GetComponent(typeof(Character));
				chAdd.characterType = player;
				chAdd.characterData = cData;
			}
			else
			{
				tempCar = (Car)GameObject.Instantiate(templateCar, spawnPosition, Quaternion.LookRotation(startWaypoint.transform.forward));
				tempCar.playerControl = false;
				
				// Opponents are taken from enemies in order as non-player slots come up, so e is
				// incremented here and read back as e - 1 for the character type.
				cData = FetchCharacterDataFromCharacterType(enemies[e++ % enemies.Length]);
				
				chAdd = (Character)tempCar.GetComponent(typeof(Character));
				chAdd.characterType = enemies[(e - 1) % enemies.Length];
				chAdd.characterData = cData;
				
				tempCar.gameObject.name = "Enemy - " + cData.characterPrefab.name;
			}
			
			//Create character
			Transform characterChild = (Transform)GameObject.Instantiate(cData.characterPrefab,  spawnPosition, Quaternion.LookRotation(startWaypoint.transform.forward));
			
			characterChild.parent = tempCar.transform;
			
			characterChild.localRotation = Quaternion.identity;
			
			characterChild.localScale = Vector3.one;
				
			characterChild.localPosition = cData.characterPrefab.localPosition;
			
			characterChild.gameObject.name = "Character";
				
			//Set car wagon material
			((Renderer)tempCar.transform.Find("Body_Root").GetComponent(typeof(Renderer))).material = cData.wagonMaterial;
			
			((Renderer)tempCar.transform.Find("Body_Root/Front Wheel/Front_Wheel/Front_Wheel_Mesh").GetComponent(typeof(Renderer))).material = cData.frontWheelMaterial;
			
			carList.Add(tempCar);
		}
		
		// Sorting by x makes the array's initial order follow the line; it is replaced by
		// lapPosition order once the race loop runs.
		cars = (Car[])carList.ToArray(typeof(Car));
		
		SortCarsListByXPosition();
		
		for(int i = 0; i < cars.Length; ++i)
		{
			cars[i].inputLocked = true;
			cars[i].rigidbody.isKinematic = true;
		}
	}
	
	/// <summary>
	/// Plays the optional intro, snaps the camera behind its target and starts the countdown. After
	/// 2.95 seconds it unlocks every car and sets running, then idles until raceOver is set.
	/// </summary>
	public IEnumerator RunRace()
	{
		running = false;
		
		if(showIntro)
		{
			yield return StartCoroutine(CameraIntro());
		}
		
		carCamera.SetFollowOn(true);
		
		carCamera.Snap();
		
		if(inGame)
		{
			Jukebox.Instance().FadeVolume(0.0f, 1.0f);
			
			GameObject.Instantiate(countdownPrefab);
		}
		
		yield return new WaitForSeconds(2.95f);
		
		if(inGame)
			Jukebox.Instance().Play("Game1", true, 0.0f);

		for(int i = 0; i < cars.Length; ++i)
		{
			cars[i].inputLocked = false;
			cars[i].rigidbody.isKinematic = false;
		}
		
		running = true;
		
		while(!raceOver)
			yield return 0;
		
		yield break;
	}
	
	/// <summary>
	/// Makes two camera sweeps along the grid: first from the first car in the array to the last,
	/// then back again. Any key or click ends the first sweep and skips the second, and during the
	/// second it just ends the sweep. Qualifiers shorten the first sweep to three seconds and skip
	/// the second entirely.
	/// </summary>
	public IEnumerator CameraIntro()
	{
		while(!Camera.main)
			yield return 0;
		
		Transform theCamera = Camera.main.transform;
		
		float time = 0.0f;
		
		float duration = 6.0f;
		
		Vector3 p1 = new Vector3(0, 0.5f, 2);
		
		// TransformDirection turns p1 into the car's frame, and multiplying by its length, about
		// 2.06, pushes the point further out. The result sits ahead of and above the car.
		Vector3 sp = cars[0].transform.TransformDirection(p1) * p1.magnitude + cars[0].transform.position;
		
		Vector3 ep = cars[cars.Length - 1].transform.TransformDirection(p1) * p1.magnitude + cars[cars.Length - 1].transform.position;

		Vector3 p2 = new Vector3(0, 1, 0);
		
		Vector3 sp2 = cars[0].transform.position + p2;
		
		Vector3 ep2 = cars[cars.Length - 1].transform.position + p2;
		
		if(GameManager.isQualifier)
			duration = 3.0f;
		
		while(time < duration)
		{
			time += Time.deltaTime;
			
			theCamera.position = Vector3x.Hermite(sp, ep, time / duration);
			
			theCamera.LookAt(Vector3.Lerp(sp2, ep2, time / duration));
			
			if(inGame && (Input.anyKeyDown || Input.GetMouseButtonDown(0)))
				yield break;
				
			yield return 0;
		}
		
		// The black bars frame only the second sweep; they are turned off again when that sweep
		// ends or is skipped by input.
		if(inGame && !GameManager.isQualifier)
			blackBars.enabled = true;
		
		p1 = new Vector3(0, 1, 1);
		
		sp = cars[cars.Length - 1].transform.TransformDirection(p1) * p1.magnitude + cars[cars.Length - 1].transform.position;
		
		ep = cars[0].transform.TransformDirection(p1) * p1.magnitude + cars[0].transform.position;

		p2 = new Vector3(0, 1.2f, 0);
		
		sp2 = cars[cars.Length - 1].transform.position + p2;
		
		ep2 = cars[0].transform.position + p2;
		
		time = 0.0f;
		duration = 5.0f;
		
		if(GameManager.isQualifier)
			duration = 0.0f;
		
		while(time < duration)
		{
			time += Time.deltaTime;
			
			theCamera.position = Vector3x.Hermite(sp, ep, time / duration);
			
			theCamera.LookAt(Vector3x.Hermite(sp2, ep2, time / duration));
			
			if(inGame)
				if(Input.anyKeyDown || Input.GetMouseButtonDown(0))
				{
					blackBars.enabled = false;
					break;
				}
			
			yield return 0;
		}
		
		if(inGame && !GameManager.isQualifier)
			blackBars.enabled = false;
			
		yield break;
	}
		
	/// <summary>
	/// Falls back to a scene search when Awake has not run yet or the reference was cleared; with
	/// no RaceManager present it logs an error and returns null.
	/// </summary>
	public static RaceManager Instance()
	{
		if(!_instance)
		{
			_instance = FindObjectOfType(typeof(RaceManager)) as RaceManager;
			
			if(!_instance)
			{
				Debug.LogError("There must be one RaceManager script in the scene.");
			}
		}
			
		return _instance;
	}
		
	public static RaceManager _instance;
	
	public void Main()
	{
	}
	
	/// <summary>
	/// Pauses the game by setting timeScale to 0 while the titles overlay is visible. Frame yields
	/// still advance at that time scale, so the wait loop keeps polling until the overlay closes
	/// and time is restored.
	/// </summary>
	public IEnumerator HelpButtonPressed()
	{
		if(!pausing)
		{
			pausing = true;
			
			TitlesManager.Instance().StartCoroutine(TitlesManager.Instance().Activate());
			
			Time.timeScale = 0.0f;
			
			while(TitlesManager.Instance().visible)
				yield return 0;
			
			pausing = false;
			
			Time.timeScale = 1.0f;
		}
	}
}
