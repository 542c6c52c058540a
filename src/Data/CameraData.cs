using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Flutter.Data {
public class SaveTexData
{
	public string FileLocation;
	public byte[] ByteData;
	public SaveTexData(string fileLocation, byte[] byteData)
	{
		FileLocation = fileLocation;
		ByteData = byteData;
	}
}

[System.Serializable]
public class CameraData
{
	public List<ImageData> SavedImages;
	private List<Sprite> _spriteImages;
	public List<string> _todaysPhotoNames = new List<string>();
	private List<Sprite> _todaysPhotos = new List<Sprite>();
	private BackgroundWorker _worker = new BackgroundWorker();

	public CameraData()
	{
		SavedImages = new List<ImageData>();
		_spriteImages = new List<Sprite>();
		_worker.DoWork += new DoWorkEventHandler(SaveImage);
	}

	/// <summary>
	/// Returns the path for local storage plus the file we want (name + .jpg extension because we want screenshots saved as .jpgs)
	/// </summary>
	/// <param name="ID"> It's the name that we give the screenshot</param>
	private string GetScreenShotDataPath( string ID)
	{
		// Creates the Photos folder on first use so the background write has a target.
		if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "Photos")))
		{
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Photos"));
		}
		return Path.Combine(Path.Combine(Application.persistentDataPath, "Photos/"), ID + ".jpg");
	}

	private string SavePath => Path.Combine(Application.persistentDataPath, "CameraData.json");

	public bool DataValid { get; private set; }

    public Sprite[] TodaysPhotos
    {
        get { return _todaysPhotos.ToArray(); }
    }

    /// <summary>
    /// Runs on the worker thread and only touches the file system.
    /// </summary>
    private void SaveImage(object sender, DoWorkEventArgs e)
    {
        var data = e.Argument as SaveTexData;
		File.WriteAllBytes(data.FileLocation, data.ByteData);
        e.Result = data.FileLocation;
    }

    /// <summary>
    /// Gets the first sprite associated with the ID whose name differs from the given full name
    /// </summary>
    /// <param name="fullName">The full filename</param>
    public Sprite GetPreviousCameraSpriteByFullName(string id, string fullName) {
		var associatedSprites = GetAssociatedSpritesByID(id);
		// Needs at least one saved image for id, because GetAssociatedSpritesByID returns null
		// when there is none.
		return associatedSprites.FirstOrDefault(i => i.name != fullName);
	}

	/// <summary>
	/// Deletes from both list and disk
	/// </summary>
	/// <param name="imageID">Takes the full image ID and deletes the photo with it</param>
	public void PhotoReplaced(string imageID) {
		// The entry must exist, since its file location is read before anything is removed.
		var associatedData = GetDataFromFullID(imageID);
		File.Delete(associatedData.FileLocation);
		SavedImages.Remove(associatedData);
		_spriteImages.Remove(_spriteImages.FirstOrDefault(i => i.name == imageID));
	}

	/// <summary>
	/// Get all the images associated with a photo ID
	/// </summary>
	/// <param name="ID">Takes a photoID - since this involves saving files to disk which we want associated</param>
	private ImageData[] GetImageDataByID(string ID)
	{
		return SavedImages.Where(i => i.PhotoID == ID).ToArray();
	}

	
	/// Loads all the ScreenShots associated with a particular photo ID from disk
	private Texture2D[] GetAssociatedImagesByID(string ID)
	{
		var associatedImageData = GetImageDataByID(ID);

		if (associatedImageData.Length == 0)
			return null;

		var returnList = new Texture2D[associatedImageData.Length];
		for (var i = 0; i < associatedImageData.Length; i++)
		{
			returnList[i] = new Texture2D(associatedImageData[i].Width, associatedImageData[i].Height);
            ImageConversion.LoadImage(returnList[i], File.ReadAllBytes(associatedImageData[i].FileLocation));
		}
		return returnList;
    }

	public ImageData GetDataFromFullID(string fullID) {
		return SavedImages.FirstOrDefault(i => i.FullID == fullID);
	}

	/// <summary>
	/// Gets a sprite stored in memory
	/// </summary>
	/// <param name="ID">ID of the instance of Screenshot</param>
	public Sprite[] GetAssociatedSpritesByID(string ID)
	{
		var associatedImageData = GetImageDataByID(ID);

		if (associatedImageData.Length == 0)
			return null;
		var returnList = new Sprite[associatedImageData.Length];

		for (var i = 0; i < associatedImageData.Length;i++) {
			returnList[i] = _spriteImages.FirstOrDefault(image => image.name == associatedImageData[i].FullID);
		}

		return returnList;
	}

	/// <summary>
	/// Checks to see if Sprite textures exists with name
	/// </summary>
	/// <param name="fullID">Full photo id</param>
	private bool SpriteExists(string fullID) {
		return _spriteImages.FirstOrDefault(i => i.name == fullID) != null;
	}

	/// <summary>
	/// Returns sprite based on the fullID
	/// </summary>
	/// <param name="fullID"></param>
	public Sprite GetSpriteByID(string fullID)
	{
		return _spriteImages.FirstOrDefault(i => i.name == fullID);
	}

	/// <summary>
	/// Main function for saving off a new image taken in game
	/// </summary>
	/// <param name="newPhotoID">PhotoID should match the id of the thing that was being photographed mostly</param>
	/// <param name="texData">Texture data of a screenshot</param>
    public Sprite SaveNewImage(string newPhotoID, Texture2D texData) {
		if (newPhotoID == string.Empty)
		{
			newPhotoID = "GeneralPhoto";
		}

		var existingImageData = GetImageDataByID(newPhotoID);
		ImageData imageData = new ImageData();
		// One more than the highest number for this ID, so numbers freed by deletion are not
		// reused. Existing numbers 1 and 3 give 4, and a FullID of SavedImage_GeneralPhoto4.
		imageData.PhotoNum = existingImageData.Length == 0 ? 1 : existingImageData.Max(i => i.PhotoNum) + 1;
		imageData.PhotoID = newPhotoID;
		imageData.FullID = "SavedImage_" + imageData.PhotoID + imageData.PhotoNum;
		imageData.FileLocation = GetScreenShotDataPath(imageData.FullID);		
		imageData.Height = texData.height;
		imageData.Width = texData.width;
		// A BackgroundWorker cannot start while busy, so a fresh one is made and the earlier save
		// finishes on the old one.
		if (_worker.IsBusy)
		{
			_worker = new BackgroundWorker();
			_worker.DoWork += new DoWorkEventHandler(SaveImage);
		}
		// JPEG encoding at quality 100 happens here on the calling thread. Only the write is
		// deferred, so the entry is listed before its file exists.
		_worker.RunWorkerAsync(new SaveTexData(imageData.FileLocation, texData.EncodeToJPG(100)));
		if (imageData != null)
		{
			SavedImages.Add(imageData);
            return AddSpriteData(texData, imageData.FullID);
        }
        return null;
	}

	private Sprite AddSpriteData(Texture2D textureData, string fullID)
	{
		if (!SpriteExists(fullID))
		{
			// Covers the whole texture with a centred pivot; the name is what every lookup matches
			// on.
			var tempSprite = Sprite.Create(textureData, new Rect(0, 0, textureData.width, textureData.height), new Vector2(0.5f, 0.5f));
			tempSprite.name = fullID;
			_spriteImages.Add(tempSprite);
			return tempSprite;
		}
		else
		{
			Debug.Log("Photo with full ID - " + fullID + " - already exists");
			return _spriteImages.FirstOrDefault(i => i.name == fullID);
		}
	}

	/// <summary>
	/// Drops the sprite from both sprite lists and from SavedImages; the JPEG on disk stays.
	/// </summary>
	private void RemoveSpriteData(string fullID)
	{
		var associatedSprite = GetSpriteByID(fullID);
		if (associatedSprite != null)
		{
			_spriteImages.Remove(associatedSprite);
			_todaysPhotos.Remove(associatedSprite);
			GameObject.Destroy(associatedSprite);
			DeleteSavedImage(fullID);
		}
	}

	/// <summary>
	/// deletes the reference in savedimages by Full ID
	/// </summary>
	/// <param name="fullID"></param>
	private void DeleteSavedImage(string fullID) {
		SavedImages.Remove(SavedImages.FirstOrDefault(i => i.FullID == fullID));
	}

	public void ResetPhotoList()
	{
		_todaysPhotoNames.Clear();
		_todaysPhotos.Clear();
	}

	public bool AddPhotoToTodaysPhotos(Sprite newSprite)
	{
		// Checking names keeps the day's list free of duplicates.
		if (_todaysPhotoNames.Contains(newSprite.name))
		{
			return false;
		}
		
		_todaysPhotoNames.Add(newSprite.name);
		_todaysPhotos.Add(newSprite);

		return true;
	}

	public bool RemovePhoto(string spriteName)
	{
		// Only photos on today's list can be removed this way.
		if (_todaysPhotoNames.Contains(spriteName))
		{
			_todaysPhotoNames.Remove(spriteName);
			RemoveSpriteData(spriteName);
			
			return true;
		}
		return false;
	}

	/// <summary>
	/// Call after loading from JSON. A missing file still yields a sprite over an unloaded texture,
	/// and today's names that match no sprite add null entries.
	/// </summary>
	public void PostDeserialise() {
        //Load IMage Data
        for (int i = 0; i < SavedImages.Count; i++) {
            var tempTex = new Texture2D(SavedImages[i].Width, SavedImages[i].Height);
            if (File.Exists(SavedImages[i].FileLocation))
                ImageConversion.LoadImage(tempTex, File.ReadAllBytes(SavedImages[i].FileLocation));
            AddSpriteData(tempTex, SavedImages[i].FullID);
        }
        for (int i = 0; i < _todaysPhotoNames.Count; i++)
        {
            _todaysPhotos.Add(GetSpriteByID(_todaysPhotoNames[i]));
        }
    }
}
}
