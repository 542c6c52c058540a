/*
 * Sign that shows the world's current day, polling WorldData every half second from a coroutine
 * and rewriting the text only when the day changes.
 */
using System.Collections;
using Flutter.Data;
using Flutter.UI;
using Zenject;
using UnityEngine;

public class CurrentDaySign : MonoBehaviour
{
    #region Private Members

    private int _currentDay;
    private SignPost _signPost;
    private WorldData _worldData;

    #endregion

    #region Unity Methods

     [Inject]
     public void Initialise(WorldData worldData)
     {
        _signPost = GetComponent<SignPost>();
        _worldData = worldData;
        // Starting at -1 forces a text update on the first poll, since days start at 1.
        _currentDay = -1;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        StartCoroutine(UpdateSignText());
    }

    /// <summary>
    /// Update the sign coroutine.
    /// </summary>
    /// <returns>Wait time</returns>
    IEnumerator UpdateSignText()
    {
        while (true)
        {
            // The first update comes half a second after Start, not immediately.
            yield return new WaitForSeconds(0.5f);
            if (_currentDay != _worldData.CurrentDay)
            {
                _currentDay = _worldData.CurrentDay;
                _signPost.SetText("Current Day: " + _currentDay);                
            }
        }
    }

    #endregion
}
