using System.Collections.Generic;
using UnityEngine;

namespace Flutter.Data {
[System.Serializable]
public class ButterflyData {
	//Info
	public string ID;
	public string JournalID;
	public string Name;
	public string LatinName;
	public string DiscoveryText;
	public string FactText;

	//Aesthetic/Colors
	public string ColorEyeHex;
	public string ColorBodyHex;
	public string ColorAntennaHex;
	public float ModelScale = 1f;
	public bool IsMoth;

	//Attraction
	public string Attractions;
	/// <summary>
	/// Built on first query from Attractions. AddAttractionType only adds here, not to the
	/// Attractions string.
	/// </summary>
	private IList<string> _attractionList;

	//Models
	public string WingShape;
	public string ModelTexture;

	//FlyingStats
	public float FlightPathSpeed = 1f;	// Speed that the butterfly travels.
	public float FlightPathAngleDelta = 20f;    // Max angle variation that the butterfly's target position is rotated between each flight.
	public float FlightPathMaxHeight = 20f; // Highest position possible when generating flight target position.
	public float FlightPathMinHeight = -5f; // Lowest position possible when generating flight target position.
	public float FlightPathFlapSpeed = 1f; // Speed of flapping animation effect.
	public float FlightPathGlideChance = 0.1f;    // Chance for butterfly to 'glide' instead of flap towards flight target.
	public float FlightPathGlideTime = 1f;  // Time it takes for a glide to be performed.
	public float FlightPathRecalculateTime = 1f;    // How long a randomly generated flight path is followed before the butterfly generates a new one.

	//RestingStats
	public float MaxRestTime = 30;  // The time the butterfly will spend resting before returning to a flight path.
	public float RestChance = 0.5f;
	public float RestingOpenChance = 0.5f;

	//IdleState
	public float IdleSpeed = 1f;
	public float IdleChanceRest = 0.1f;
	public float IdleChanceFidget = 0.1f;
	public float IdleChanceWink = 0.1f;
	public float IdleChanceFanning = 0.1f;
	public float IdleChanceFanningGentle = 0.1f;


	private Color _colorEye;
	/// <summary>
	/// Each colour is parsed once and cached, so changing the hex string after the first read has
	/// no effect.
	/// </summary>
	private bool _colorEyeLoaded;
	public Color ColorEye {
		get {
			if (!_colorEyeLoaded) {
				//If parsing goes wrong, flag as white.
				if (!ColorUtility.TryParseHtmlString(ColorEyeHex, out _colorEye))
					_colorEye = Color.white;
				_colorEyeLoaded = true;
			}

			return _colorEye;
		}
	}
	
	private Color _colorBody;
	private bool _colorBodyLoaded;
	public Color ColorBody {
		get {
			if (!_colorBodyLoaded) {
				//If parsing goes wrong, flag as white.
				if (!ColorUtility.TryParseHtmlString(ColorBodyHex, out _colorBody))
					_colorBody = Color.white;
				_colorBodyLoaded = true;
			}

			return _colorBody;
		}
	}
	
	private Color _colorAntenna;
	private bool _colorAntennaLoaded;
	public Color ColorAntenna {
		get {
			if (!_colorAntennaLoaded) {
				//If parsing goes wrong, flag as white.
				if (!ColorUtility.TryParseHtmlString(ColorAntennaHex, out _colorAntenna))
					_colorAntenna = Color.white;
				_colorAntennaLoaded = true;		
			}

			return _colorAntenna;
		}
	}

	/// <summary>
	/// The IsAttractedToObject call also builds the list when it is null, so it must run before
	/// Add. Duplicates are ignored.
	/// </summary>
	public void AddAttractionType(string attractionObjectType) {
		if (IsAttractedToObject(attractionObjectType))
			return;
		
		_attractionList.Add(attractionObjectType);
	}
	
	public bool IsAttractedToObject(string attractionObjectType) {
		if (_attractionList == null) {
			if (Attractions == null)
				Attractions = string.Empty;
			
			// The split does not trim entries: "Flower, Tree" yields "Flower" and " Tree". An
			// empty string yields one empty entry, so "" then matches.
			_attractionList = new List<string>(Attractions.Split(','));
		}
		
		return _attractionList.Contains(attractionObjectType);
	}

	/// <summary>
	/// Copies tuning stats and attractions only. Identity, text, colour and model fields keep their
	/// current values.
	/// </summary>
	public void UpdateValues(ButterflyData updateValues)
	{
		FlightPathSpeed = updateValues.FlightPathSpeed;
		FlightPathAngleDelta = updateValues.FlightPathAngleDelta;
		FlightPathMaxHeight = updateValues.FlightPathMaxHeight;
		FlightPathMinHeight = updateValues.FlightPathMinHeight;
		FlightPathFlapSpeed = updateValues.FlightPathFlapSpeed;
		FlightPathGlideChance = updateValues.FlightPathGlideChance;
		FlightPathGlideTime = updateValues.FlightPathGlideTime;
		FlightPathRecalculateTime = updateValues.FlightPathRecalculateTime;
		MaxRestTime = updateValues.MaxRestTime;
		RestChance = updateValues.RestChance;
		RestingOpenChance = updateValues.RestingOpenChance;
		IdleSpeed = updateValues.IdleSpeed;
		IdleChanceFidget = updateValues.IdleChanceFidget;
		IdleChanceWink = updateValues.IdleChanceWink;
		IdleChanceFanning = updateValues.IdleChanceFanning;
		IdleChanceFanningGentle = updateValues.IdleChanceFanningGentle;
		Attractions = updateValues.Attractions;
		// Cleared so the list rebuilds from the new Attractions string, which drops any types
		// added through AddAttractionType.
		_attractionList = null;

    }

    /// <summary>
    /// One shared static instance, so changes to it are seen by every user. Unset stats keep the
    /// field initialiser values.
    /// </summary>
    public static ButterflyData Defaults = new ButterflyData() { ID = "Default", JournalID = "Default", Name = "Default", LatinName = "Ipsum Lorem", DiscoveryText = "Default" };
}
}
