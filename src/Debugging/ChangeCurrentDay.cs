/*
 * Debug clickable that jumps the game to the day set in the inspector. It rolls quest state back,
 * rolls the journal back through JournalManager, saves world data and reloads the game scene, in
 * that order.
 */
using System;
using Flutter.Data;
using Flutter.Managers;
using Flutter.Enums;
using Flutter.Interaction;
using Zenject;


public class ChangeCurrentDay : ClickableObject
{
    #region Inspector Variables

    /// <summary>
    /// Limits the inspector value to days 1 to 5.
    /// </summary>
    [UnityEngine.Range(1, 5)]
    public int Day = 1;
    private QuestManager _questManager;
    private WorldData _worldData;
    [Inject] private SceneChanger _sceneChanger;
    private JournalManager _journalManager;

    #endregion


    public override UIPointerType PointerType { get { return UIPointerType.Interact; } }

    [Inject]
    public void Initialise(QuestManager questManager, WorldData worldData, JournalManager journalManager)
    {
        _questManager = questManager;
        _worldData = worldData;
        _journalManager = journalManager;
    }

    #region Override Methods

    /// <summary>
    /// Called when this object is clicked
    /// </summary>
    public override void OnTargetClick()
    {
        _questManager.ResetToDay(Day);
        _journalManager.PostDeserializeRollbackDay(Day);
        // Saved before the scene loads, so the rolled-back state is on disk by then.
        _worldData.SaveState();
        _sceneChanger.LoadGameScene();
    }

    #endregion
}
