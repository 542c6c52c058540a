/*
 * Turns saved journal progress and lookup data into lists of JournalPageRenderingInfo. Each page
 * is a set of positioned images and text entries added through AddJournalPageItem. The public
 * entry points cover the settings page, diary entries, butterfly entries and credits. The diary
 * and credits entry points pick a private builder from the ID or section string, and each builder
 * appends finished pages in display order. Progress is read from the DiaryEntryState and
 * ButterflyDocumentationState flag enums and mapped to banner stage suffixes, placeholder text and
 * text colour. The butterfly builders read a cached GlobalSettings that only BuildButterflyPages
 * stores, so that call must come first; every other builder uses the settings passed to it.
 */
using UnityEngine;
using Flutter;
using Flutter.Enums;
using Flutter.Data;
using Flutter.Managers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Flutter.UI.Journal
{
    
    /// <summary>
    /// Holds no state except the cached settings. Every builder creates fresh page objects and a
    /// fresh list on each call, so results from separate calls share no page instances.
    /// </summary>
    public static class JournalFactory
    {
        // Global Variables
        private static GlobalSettings _settings;
        /// <summary>
        /// Colour for placeholder text on pages that are not yet unlocked, such as "???" titles and
        /// hint lines. The components are the byte values 165, 133 and 116 scaled into Unity's 0..1
        /// colour range, and it is fully opaque.
        /// </summary>
        private static readonly Color _newEntryColor = new Color((165.0f/255.0f), (133.0f/255.0f), (116.0f/255.0f), 1.0f);
        /// <summary>
        /// Mid grey at half alpha. It tints both the tick box and the description of a to-do task
        /// whose CanComplete is false.
        /// </summary>
        private static readonly Color _invalidTaskColor = new Color((0.5f), (0.5f), (0.5f), (0.5f));
        /// <summary>
        /// Reports whether BuildButterflyPages has run at least once, because that is the only
        /// place _settings is assigned. AddButterflyBehaviourPage's inspected branch reads
        /// _settings and needs it to be non-null.
        /// </summary>
        public static bool IsInitialized()
        {
            return _settings != null;
        }
        
        /// <summary>
        /// Builds the pages for the settings book
        /// </summary>
        /// <returns>The settings page.</returns>
        /// <param name="settings">Settings.</param>
        public static List<JournalPageRenderingInfo> BuildSettingsPage(GlobalSettings settings)
        {
            // Always returns a list holding exactly one page. The layout is fixed, and only the
            // ink colour comes from the settings argument.
            List<JournalPageRenderingInfo> journalPageData = new List<JournalPageRenderingInfo>();
            // Configure the Page itself
            JournalPageRenderingInfo settingsPage = new JournalPageRenderingInfo();
            settingsPage.ID = "Settings";

            // Add the UI for the Settings
            settingsPage.AddJournalPageItem(new Rect(0f, 562.6f, 810f, 206f), "FrontPage_Banner");
            // The title text uses the same y range as the banner added just before it, so the two
            // overlap on the page.
            settingsPage.AddJournalPageItem(new Rect(0, 580f, 545f, 175f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(130, 1f, TextAnchor.MiddleCenter, settings.JournalInkColor, "SETTINGS"));
            
            settingsPage.AddJournalPageItem(new Rect(0f, 320f, 780f, 500f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(98, 0.7f, TextAnchor.MiddleCenter, settings.JournalInkColor, "Click on the image below to reset the game"));
            
            // The reset illustration is the only item on this page that gets true in the fifth
            // argument. This matches the instruction text above it, which asks the player to click
            // the image.
            settingsPage.AddJournalPageItem(new Rect(0f, -150f, 491f, 575f), "ResetIllustration", ItemEntryState.DrawnInBook, null, true);
            settingsPage.AddJournalPageItem(new Rect(0f, -520f, 850f, 500f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(85, 0.7f, TextAnchor.MiddleCenter, settings.JournalInkColor, "Reseting your game will cause all progress to be lost"));
            
            journalPageData.Add(settingsPage);
            return journalPageData;
        }

        /// <summary>
        /// Returns null when either the saved diary state or its text data is missing. Returns an
        /// empty list when the ID matches none of the four diary kinds, so callers must handle both
        /// outcomes.
        /// </summary>
        public static List<JournalPageRenderingInfo> BuildDiaryPages(string diaryID, List<JournalToDoItemData> todoitems, GlobalSettings settings, DataManager dataManager, JournalManager journalManager, WorldData worldData)
        {
            List<JournalPageRenderingInfo> pagesToRender = new List<JournalPageRenderingInfo>();
            // The saved progress flags (EntryState) and, for end-of-day entries, the chosen
            // PhotoID come from this world data record.
            JournalDiaryData diaryData = worldData.MainJournalData.GetDiaryData(diaryID);
            if (diaryData == null)
            {
                Debug.LogError("No ID Found for Diary with ID" + diaryID);
                return null;
            }
            var entryState = diaryData.EntryState;
            // Substring throws for IDs shorter than five characters. The day is then read only
            // from the final character, which is the same as the last character of diaryID, so the
            // day is always a single digit from 0 to 9.
            var dayString = diaryID.Substring(5); // Remove DiaryWithoutNumber
            // int.Parse throws a FormatException when that character is not a digit. This parse
            // runs for every diary kind, before the index and end-of-day builders reach their own
            // TryParse check. Example: an ID ending in '2' gives day 2.
            var day = int.Parse(dayString[dayString.Length - 1] + string.Empty);
            var textData = dataManager.GetJournalDiaryTextData(diaryID);
            if (textData == null)
            {
                Debug.LogError("No Data found with DiaryTextID: " + diaryID);
                return null;
            }

            // Base Page
            var diaryPage = new JournalPageRenderingInfo();

            // Determine what kind of Diary this ID describes & fill in accordingly
            if (diaryID.CaseInsensitiveContains("Intro", StringComparison.CurrentCultureIgnoreCase))
            {
                // The branches are tested in order and the first substring match wins, so an ID
                // containing both "Intro" and "Index" builds intro pages. diaryPage is filled only
                // by the intro and index builders; the capybara and end-of-day builders create
                // their own pages.
                BuildDiaryIntroPages(diaryID, entryState, settings, pagesToRender, day, textData, diaryPage, dataManager);
            }
            else if (diaryID.CaseInsensitiveContains("Index", StringComparison.CurrentCultureIgnoreCase))
            {
                // Receives the to-do list and the journal manager, because this branch also draws
                // task tick boxes and butterfly progress.
                BuildButterflyIndexPages(diaryID, todoitems, settings, dataManager, journalManager, worldData, pagesToRender, textData, diaryPage);
            }
            else if (diaryID.CaseInsensitiveContains("Capybara", StringComparison.CurrentCultureIgnoreCase))
            {
                // The day parsed above is passed on here and to the intro builder only. The index
                // and end-of-day builders parse it again themselves.
                BuildCapybaraPages(diaryID, settings, pagesToRender, entryState, day, textData, dataManager);
            }
            else if (diaryID.CaseInsensitiveContains("EndOfDay", StringComparison.CurrentCultureIgnoreCase))
            {
                // Receives the full diary record rather than just its state, because the
                // end-of-day page also needs the saved PhotoID.
                BuildEndOfDayPages(diaryID, settings, pagesToRender, diaryData, entryState, textData, dataManager);
            }

            // If no branch matched, this is still the empty list created at the start of the
            // method.
            return pagesToRender;
        }

        /// <summary>
        /// Adds two pages for an intro entry. The first is a title page with the day banner, day
        /// illustration and main text. The second is a morning log page whose text and illustration
        /// both receive inExpectMode.
        /// </summary>
        private static void BuildDiaryIntroPages(string diaryID, DiaryEntryState entryState, GlobalSettings settings, List<JournalPageRenderingInfo> pagesToRender, int day, JournalDiaryTextData textData, JournalPageRenderingInfo diaryPage, DataManager dataManager)
        {
            // inExpectMode is true until the FirstPageEntered flag is set in entryState; no other
            // flag affects it.
            var inExpectMode = (entryState & DiaryEntryState.FirstPageEntered) != DiaryEntryState.FirstPageEntered;
            // Display Day Information
            diaryPage.ID = diaryID;

            diaryPage.AddJournalPageItem(new Rect(0f, 146.0f, 810f, 206f), "FrontPage_Banner");
            diaryPage.AddJournalPageItem(new Rect(0f, 160.0f, 800f, 206f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(150, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, textData.DayInfo));
            // The illustration name is built from the day, so day 2 gives Day2_Page1_Illustration.
            diaryPage.AddJournalPageItem(new Rect(0f, -76.0f, 412f, 204f), "Day" + day + "_Page1_Illustration");
            diaryPage.AddJournalPageItem(new Rect(0f, -256.0f, 800f, 500f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, textData.MainEntryText));
            // The order of the Add calls is the order of the pages in the returned list.
            pagesToRender.Add(diaryPage);

            var secondPage = new JournalPageRenderingInfo();
            secondPage.ID = diaryID;
            secondPage.AddJournalPageItem(new Rect(0f, 556f, 814, 266f), "DiaryLog_Day_Banner");
            secondPage.AddJournalPageItem(new Rect(109f, 598f, 545f, 175f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(98, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, "MORNING LOG"));
            // Only this text and the second-page illustration get inExpectMode as their last
            // argument. The first-page items get no such value.
            secondPage.AddJournalPageItem(new Rect(0, 200.0f, 850f, 500f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.UpperLeft, settings.JournalInkColor, textData.SecondaryEntryText, FontStyle.Normal, false, true), false, null, inExpectMode);
            // The position of this illustration comes from DataManager under the same name as the
            // image, not from a literal Rect.
            secondPage.AddJournalPageItem(dataManager.GetCustomImagePositionData(string.Format("Day{0}_Page2_Illustration", day)), string.Format("Day{0}_Page2_Illustration", day), ItemEntryState.DrawnInBook, null, false, null, inExpectMode);
            pagesToRender.Add(secondPage);
        }

        /// <summary>
        /// Adds two pages. The first is the to-do page, with daytime and nighttime tasks and their
        /// tick boxes. The second is the butterfly index page for the day's three species, whose
        /// art stages reflect how far each species has been documented.
        /// </summary>
        private static void BuildButterflyIndexPages(string diaryID, List<JournalToDoItemData> todoitems, GlobalSettings settings, DataManager dataManager, JournalManager journalManager, WorldData worldData, List<JournalPageRenderingInfo> pagesToRender, JournalDiaryTextData textData, JournalPageRenderingInfo diaryPage)
        {
            diaryPage.ID = diaryID;
            var day = 0;
            // Only the final character of diaryID is parsed as the day. If parsing fails, an error
            // is logged and nothing is added to pagesToRender.
            if (!int.TryParse(diaryID[diaryID.Length - 1] + string.Empty, out day))
            {
                Debug.LogError("DiaryID " + diaryID + " is not valid.");
                return;
            }
            // For day 3 this gives Day3BGIllustration. A stage suffix is appended when the
            // background is drawn on the index page.
            var dayBGIllustration = string.Format("Day{0}BGIllustration", day);
            diaryPage.AddJournalPageItem(new Rect(0f, 562.6f, 810f, 206f), "FrontPage_Banner");
            diaryPage.AddJournalPageItem(new Rect(0, 580f, 545f, 175f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(130, 1f, TextAnchor.MiddleCenter, settings.JournalInkColor, "TODO LIST"));

            // Display Todo list
            // Morning
            diaryPage.AddJournalPageItem(new Rect(346, 326f, 107, 109), "ToDo_DaytimeIcon");
            diaryPage.AddJournalPageItem(new Rect(89, 314f, 545f, 175f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(120, 1f, TextAnchor.MiddleCenter, settings.JournalInkColor, "DAYTIME"));
            diaryPage.AddJournalPageItem(new Rect(0f, 252f, 830f, 134f), "ToDoPage_Header2");

            // Tick boxes and task text start at these y values and move down 84 units (170 - 86)
            // for each task that is drawn.
            var firstPos = 195f;
            var firstTextPos = 190f;
            var dayData = dataManager.GetToDoItemTextForDay(day);

            for (var i = 0; i < dayData.Count; i++)
            {
                var data = dayData[i];
                var todoData = todoitems.FirstOrDefault(j => j.ID == dayData[i].ID);
                // The limit is checked by index, not by the number of tasks drawn. Only indices 0
                // to 3 are considered, and a task skipped for a missing ID still uses up one of
                // those four indices.
                if (i > 3)
                {
                    Debug.LogWarning("Currently there are too many tasks for day " + day + " assigned to the morning. Excess Tasks: " + (dayData.Count - 4));
                    break;
                }
                // A task with no matching to-do item is logged and skipped without moving the
                // positions, so the next task takes its slot. Worked: four matched tasks get
                // tick-box y values of 195, 111, 27 and -57, and text y values of 190, 106, 22 and
                // -62.
                if (todoData == null)
                {
                    Debug.Log("Mismatch ID " + (dayData[i].ID) + " not found in ToDoItemData");
                    continue;
                }
                // The ticked image is used when IsComplete is true. The tint is white when
                // CanComplete is true and the half-grey otherwise, and the text colour on the next
                // line follows the same rule.
                diaryPage.AddJournalPageItem(new Rect(385f, firstPos, 63f, 60f), todoData.IsComplete == true ? "ToDoPage_TickBox_Ticked" : "ToDoPage_TickBox", ItemEntryState.DrawnInBook, null, false, data.CanComplete ? Color.white : _invalidTaskColor);
                diaryPage.AddJournalPageItem(new Rect(-9.6f, firstTextPos, 675f, 105f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.UpperLeft, data.CanComplete ? settings.JournalInkColor : _invalidTaskColor, data.TaskDescription, FontStyle.Normal, true));
                // The step comes after both items are added, so a task's tick box and text share a
                // row.
                firstPos -= 170 - 86;
                firstTextPos -= 170 - 86;
            }

            // Do the same for nightime
            diaryPage.AddJournalPageItem(new Rect(346, -175f, 94f, 92f), "ToDo_NighttimeIcon");
            diaryPage.AddJournalPageItem(new Rect(40f, -186f, 545f, 175f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(120, 1f, TextAnchor.MiddleCenter, settings.JournalInkColor, "NIGHTTIME"));
            diaryPage.AddJournalPageItem(new Rect(0f, -233f, 830f, 134f), "ToDoPage_Header2");

            // The nighttime section repeats the daytime loop from its own starting values. Four
            // matched tasks land at tick-box y values of -294, -378, -462 and -546.
            firstPos = -294f;
            firstTextPos = -299f;
            // The extra false argument is the only difference from the daytime lookup above.
            var nightData = dataManager.GetToDoItemTextForDay(day, false);

            for (var i = 0; i < nightData.Count; i++)
            {
                var data = nightData[i];
                var todoData = todoitems.FirstOrDefault(j => j.ID == nightData[i].ID);
                if (i > 3)
                {
                    // The overflow here is logged as an error, whereas the daytime loop logs a
                    // warning. Both loops stop at the same four-index limit.
                    Debug.LogError("Currently there are too many tasks for day " + day + " assigned to the night. Excess Tasks: " + (nightData.Count - 4));
                    break;
                }
                if (todoData == null)
                {
                    Debug.Log("Mismatch ID " + (nightData[i].ID) + " not found in ToDoItemData");
                    continue;
                }
                diaryPage.AddJournalPageItem(new Rect(385f, firstPos, 63f, 60f), todoData.IsComplete == true ? "ToDoPage_TickBox_Ticked" : "ToDoPage_TickBox", ItemEntryState.DrawnInBook, null, false, data.CanComplete ? Color.white : _invalidTaskColor);
                diaryPage.AddJournalPageItem(new Rect(-9.6f, firstTextPos, 675f, 105f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.UpperLeft, data.CanComplete ? settings.JournalInkColor : _invalidTaskColor, data.TaskDescription, FontStyle.Normal, true));
                firstPos -= 170 - 86;
                firstTextPos -= 170 - 86;
            }
            pagesToRender.Add(diaryPage);

            // Do the actual Index Page with the given butterflies and rewards to unlock
            var butterflyPage = new JournalPageRenderingInfo();
            // The page ID joins the three species IDs with no separator. ButterfliesForEntry needs
            // at least three entries, or the indexing throws ArgumentOutOfRangeException.
            butterflyPage.ID = textData.ButterfliesForEntry[0] + textData.ButterfliesForEntry[1] + textData.ButterfliesForEntry[2];
            // Check if this Diary Index is completed
            bool unlockButterfly1 = journalManager.IsButterflyDocumented(textData.ButterfliesForEntry[0], ButterflyDocumentationState.Discovered);
            // Each species counts as unlocked once it has the Discovered state. The check is made
            // one by one for entries 0, 1 and 2.
            bool unlockButterfly2 = journalManager.IsButterflyDocumented(textData.ButterfliesForEntry[1], ButterflyDocumentationState.Discovered);
            bool unlockButterfly3 = journalManager.IsButterflyDocumented(textData.ButterfliesForEntry[2], ButterflyDocumentationState.Discovered);
            // A species counts as filled only when it has both the Photographed and Inspected
            // flags. AreAllButterfliesDocumented uses the same mask.
            var filledDocumentationState = ButterflyDocumentationState.Photographed | ButterflyDocumentationState.Inspected;
            var filledFully = AreAllButterfliesDocumented(journalManager, textData.ButterfliesForEntry);
            // Background stage: _Stage1 when none of the three species is discovered; _Stage2 when
            // at least one is discovered but not all three are filled; _Stage3 when at least one
            // is discovered and all three are filled. Example: two discovered and one filled gives
            // Day{n}BGIllustration_Stage2.
            butterflyPage.AddJournalPageItem(dataManager.GetCustomImagePositionData(dayBGIllustration), dayBGIllustration + (unlockButterfly1 || unlockButterfly2 || unlockButterfly3 ? filledFully ? "_Stage3":"_Stage2" : "_Stage1"));
            // The page's tick box is ticked only when all three species are filled, regardless of
            // the discovered flags.
            butterflyPage.AddJournalPageItem(new Rect(360f, 620f, 60f, 63f), filledFully ? "ToDoPage_TickBox_Ticked" : "ToDoPage_TickBox");
            butterflyPage.AddJournalPageItem(new Rect(-35f, 584f, 800f, 500f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, "Find, photograph, examine & document three new species!"));

            // Stage for each species image: _Stage1 if not discovered, _Stage2 if discovered but
            // not both photographed and inspected, _Stage3 if both. The unlock flag also goes in
            // the fifth argument, in the same position as the reset image on the settings page.
            butterflyPage.AddJournalPageItem(dataManager.GetCustomImagePositionData(textData.ButterfliesForEntry[0]), textData.ButterfliesForEntry[0] + (unlockButterfly1 ? journalManager.IsButterflyDocumented(textData.ButterfliesForEntry[0], filledDocumentationState) ? "_Stage3" : "_Stage2" : "_Stage1"), ItemEntryState.DrawnInBook, null, unlockButterfly1);
            butterflyPage.AddJournalPageItem(dataManager.GetCustomImagePositionData(textData.ButterfliesForEntry[1]), textData.ButterfliesForEntry[1] + (unlockButterfly2 ? journalManager.IsButterflyDocumented(textData.ButterfliesForEntry[1], filledDocumentationState) ? "_Stage3" : "_Stage2" : "_Stage1"), ItemEntryState.DrawnInBook,null, unlockButterfly2);
            butterflyPage.AddJournalPageItem(dataManager.GetCustomImagePositionData(textData.ButterfliesForEntry[2]), textData.ButterfliesForEntry[2] + (unlockButterfly3 ? journalManager.IsButterflyDocumented(textData.ButterfliesForEntry[2], filledDocumentationState) ? "_Stage3" : "_Stage2" : "_Stage1"), ItemEntryState.DrawnInBook, null, unlockButterfly3);

            pagesToRender.Add(butterflyPage);
       }


        /// <summary>
        /// Checks only the first three IDs in butterflies, each against the combined Photographed
        /// and Inspected mask. Returns true only when all three pass, and a list shorter than three
        /// throws.
        /// </summary>
        private static bool AreAllButterfliesDocumented(JournalManager journalManager, List<string> butterflies)
        {
            var documentationState = ButterflyDocumentationState.Photographed | ButterflyDocumentationState.Inspected;
            var unlockButterfly1 = journalManager.IsButterflyDocumented(butterflies[0], documentationState);
            var unlockButterfly2 = journalManager.IsButterflyDocumented(butterflies[1], documentationState);
            var unlockButterfly3 = journalManager.IsButterflyDocumented(butterflies[2], documentationState);
            return unlockButterfly1 && unlockButterfly2 && unlockButterfly3;
        }

        /// <summary>
        /// Builds the pages for Capybaras.
        /// </summary>
        /// <param name="diaryID">Diary I.</param>
        /// <param name="settings">Settings.</param>
        /// <param name="pagesToRender">Pages to render.</param>
        /// <param name="entryState">Diary Entry state.</param>
        /// <param name="day">Day.</param>
        /// <param name="textData">Text data.</param>
        /// <param name="dataManager">Data manager.</param>
        private static void BuildCapybaraPages(string diaryID, GlobalSettings settings, List<JournalPageRenderingInfo> pagesToRender, DiaryEntryState entryState, int day, JournalDiaryTextData textData, DataManager dataManager)
        {
            var firstPage = new JournalPageRenderingInfo();
            firstPage.ID = diaryID;
            // The two flags are read independently from the same entryState bits. The first page
            // switches between two layouts on FirstPageDiscovered alone.
            var firstPageDiscovered = (entryState & DiaryEntryState.FirstPageDiscovered) == DiaryEntryState.FirstPageDiscovered;
            var firstPageEntered = (entryState & DiaryEntryState.FirstPageEntered) == DiaryEntryState.FirstPageEntered;
            // The banner moves from stage 1 to stage 2 on discovery, just as the title text
            // switches from "???" to the real heading.
            firstPage.AddJournalPageItem(new Rect(0f, 565f, 818f, 228f), firstPageDiscovered ? "CapybaraBanner_Stage2" : "CapybaraBanner_Stage1");
            firstPage.AddJournalPageItem(new Rect(10f, 577f, 800f, 175f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(95, (0.7f), TextAnchor.MiddleCenter, firstPageDiscovered ? settings.JournalInkColor : _newEntryColor, firstPageDiscovered ? "ANIMAL FRIENDSHIP" : "???"));
            if (firstPageDiscovered)
            {
                // The last argument parses as (!firstPageEntered) == firstPageDiscovered. Inside
                // this branch firstPageDiscovered is true, so it reduces to !firstPageEntered,
                // which stays true until the page has been entered.
                firstPage.AddJournalPageItem(new Rect(0f, 10f, 850f, 900f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(82, (0.7f), TextAnchor.UpperLeft, settings.JournalInkColor, textData.MainEntryText, FontStyle.Normal, false, true), false, null, !firstPageEntered == firstPageDiscovered);
            }
            else
            {
                // Before discovery the first page shows only this hint in the placeholder colour.
                firstPage.AddJournalPageItem(new Rect(0f, 0f, 652.5f, 250f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, _newEntryColor, "LOOK FOR ANIMAL FRIENDS TO FILL IN THESE PAGES"));
            }
            pagesToRender.Add(firstPage);

            // The second page is always added, even when empty, so a capybara entry always yields
            // exactly two pages.
            var secondPage = new JournalPageRenderingInfo() { ID = diaryID };
            if (firstPageDiscovered) 
            {
                // Day 4 gives Capybara_Day4_Illustration. The same string is the key for looking
                // up its position.
                var illustrationID = "Capybara_Day" + day + "_Illustration";
                // Uses the same last-argument expression as the first page's text, so the text and
                // the illustration share one state.
                secondPage.AddJournalPageItem(dataManager.GetCustomImagePositionData(illustrationID), illustrationID, ItemEntryState.DrawnInBook, null, false, null, !firstPageEntered == firstPageDiscovered);
            }
           
            pagesToRender.Add(secondPage);
        }

        /// <summary>
        /// Builds the pages for the End of Day Reflections
        /// </summary>
        /// <param name="textData">Text data.</param>
        /// <param name="dataManager">Data manager.</param>
        /// <param name="diaryID">Diary I.</param>
        /// <param name="settings">Settings.</param>
        /// <param name="pagesToRender">Pages to render.</param>
        /// <param name="diaryData">Diary data.</param>
        /// <param name="entryState">Diary Entry state.</param>
        private static void BuildEndOfDayPages(string diaryID, GlobalSettings settings, List<JournalPageRenderingInfo> pagesToRender, JournalDiaryData diaryData, DiaryEntryState entryState, JournalDiaryTextData textData, DataManager dataManager)
        {
            // This parse is repeated here because the day is needed for the photo illustration
            // name. A non-digit final character logs an error and returns before any page is
            // added.
            var day = 0;
            if (!int.TryParse(diaryID[diaryID.Length - 1] + string.Empty, out day))
            {
                Debug.LogError("DiaryID " + diaryID + " is not valid.");
                return;
            }
            // First Page
            var firstPage = new JournalPageRenderingInfo();
            var firstPageDiscovered = (entryState & DiaryEntryState.FirstPageDiscovered) == DiaryEntryState.FirstPageDiscovered;
            var firstPageEntered = (entryState & DiaryEntryState.FirstPageEntered) == DiaryEntryState.FirstPageEntered;
            firstPage.ID = diaryID;
            // The night banner stage follows FirstPageDiscovered, as the title does on the next
            // line.
            firstPage.AddJournalPageItem(new Rect(0f, 566f, 867f, 273f), firstPageDiscovered ? "DiaryLog_Night_Banner_Stage2" : "DiaryLog_Night_Banner_Stage1");
            firstPage.AddJournalPageItem(new Rect(-110f, 577f, 780f, 175f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (1f), TextAnchor.UpperLeft, firstPageDiscovered ? settings.JournalInkColor : _newEntryColor, firstPageDiscovered ? "NIGHT LOG" : "???"));
            // The text is null until the first page is discovered. The last argument is
            // (!firstPageEntered) == firstPageDiscovered: discovered and not entered gives true,
            // discovered and entered gives false.
            firstPage.AddJournalPageItem(new Rect(0f, -60f, 800f, 1000f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.UpperLeft, settings.JournalInkColor, firstPageDiscovered ? textData.MainEntryText : null, FontStyle.Normal, false, true), false, null, !firstPageEntered == firstPageDiscovered);
            pagesToRender.Add(firstPage);

            // Second Page
            var secondPage = new JournalPageRenderingInfo();
            secondPage.ID = diaryID;
            var secondPageDiscovered = (entryState & DiaryEntryState.SecondPageDiscovered) == DiaryEntryState.SecondPageDiscovered;
            var secondPageEntered = (entryState & DiaryEntryState.SecondPageEntered) == DiaryEntryState.SecondPageEntered;
            // PhotoEntered alone decides whether the chosen photo is shown and which colour the
            // title uses. The second banner's stage and the title wording follow
            // FirstPageDiscovered instead.
            var photoEntered = (entryState & DiaryEntryState.PhotoEntered) == DiaryEntryState.PhotoEntered;
            secondPage.AddJournalPageItem(new Rect(0f, 550f, 750f, 303f), firstPageDiscovered ? "FavePhotoBanner_Stage2" : "FavePhotoBanner_Stage1");
            secondPage.AddJournalPageItem(new Rect(0f, 583f, 621.3f, 300f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, photoEntered ? settings.JournalInkColor : _newEntryColor, firstPageDiscovered ? "FAVOURITE PHOTO OF THE DAY!" : "???"));

            if (photoEntered)
            {
                var illustrationID = "FavePhoto_Illustration_Day" + day;
                // diaryData.PhotoID names the picture saved for this day. The frame illustration
                // is added after it, at its data-driven position.
                secondPage.AddJournalPageItem(new Rect(0f, -124f, 724f, 723f), diaryData.PhotoID);
                secondPage.AddJournalPageItem(dataManager.GetCustomImagePositionData(illustrationID), illustrationID);
            }
            else
            {
                // Without a photo, a camera hint sketch is shown, with firstPageDiscovered as its
                // last argument.
                secondPage.AddJournalPageItem(new Rect(0f, -84.4f, 724f, 723f), "Index_HintSketch_Camera", ItemEntryState.DrawnInBook, null, false, null, firstPageDiscovered);
            }

            pagesToRender.Add(secondPage);
        }


        /// <summary>
        /// Stores settings into _settings before the null check, so the cache is updated even when
        /// data is null. Otherwise this always returns two pages: the photo page, then the
        /// behaviour page.
        /// </summary>
        public static List<JournalPageRenderingInfo> BuildButterflyPages(JournalButterflyData data, ResourceManager resourceManager, CameraData cameraData, DataManager dataManager, GlobalSettings settings)
        {
            _settings = settings;
            if (data == null)
            {
                Debug.LogError("Null JournalButterflyPage data passed to be built in Factory");
                return null;
            }
            // The journal entry holds only the ID and documentation flags; the name, Latin name
            // and text come from this ButterflyData.
            var butterflyData = dataManager.GetButterflyByJournalID(data.JournalButterflyID);
            var pagesToRender = new List<JournalPageRenderingInfo>();
            pagesToRender.Add(SetupButterflyPage(butterflyData, data));
            pagesToRender.Add(AddButterflyBehaviourPage(butterflyData, data, dataManager));
            return pagesToRender;
        }

        private static JournalPageRenderingInfo SetupButterflyPage(ButterflyData butterflyData, JournalButterflyData journalData)
        {
            // This check only logs an error. Execution continues, so the property reads below
            // still run on the same arguments.
            if (butterflyData == null || journalData == null)
            {
                Debug.Log("Butterfly or JournalData not valid for butterfly page information");
            }

            var pageitem = new JournalPageRenderingInfo();
            pageitem.ID = journalData.JournalButterflyID;
            // Both flags are tested bit by bit against DocumentationState, so other set flags do
            // not affect them.
            var discovered = (journalData.DocumentationState & ButterflyDocumentationState.Discovered) == ButterflyDocumentationState.Discovered;
            var photographed = (journalData.DocumentationState & ButterflyDocumentationState.Photographed) == ButterflyDocumentationState.Photographed;

            pageitem.AddJournalPageItem(new Rect(0f, 534.3f, 833f, 294f), discovered ? "Detail_Photo_Banner_Stage2" : "Detail_Photo_Banner_Stage1");
            pageitem.AddJournalPageItem(new Rect(0f, 608.6f, 780f, 175f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (1f), TextAnchor.MiddleCenter, discovered ? _settings.JournalInkColor : _newEntryColor, discovered ? butterflyData.Name : "???"));
            // The photo slot shows the saved image once the butterfly is photographed, and the
            // camera hint otherwise. The last argument is true only when the butterfly is
            // photographed and PhotoRecorded is not yet set.
            pageitem.AddJournalPageItem(new Rect(0f, 100f, 724f, 723f), photographed ? journalData.ImageID : "Index_HintSketch_Camera", ItemEntryState.DrawnInBook, null, false, null, photographed && (journalData.DocumentationState & ButterflyDocumentationState.PhotoRecorded) != ButterflyDocumentationState.PhotoRecorded);

            // Page difference is based on whether the client has documented the butterfly on the camera
            if (!photographed)
            {
                // Until a photo exists, this hint takes the place of the Latin name. The Latin
                // name is then shown wrapped in single quotes.
                pageitem.AddJournalPageItem(new Rect(0, 242.7f, 618, 878), null, ItemEntryState.DrawnInBook, new CustomTextEntry(_settings.JournalTextSize, (0.7f), TextAnchor.MiddleCenter, _newEntryColor, "USE THE CAMERA TO TAKE A PHOTO OF THE BUTTERFLY"));
            }
            else
            {
                pageitem.AddJournalPageItem(new Rect(0f, 501.17f, 850f, 175f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(_settings.JournalTextSize, (0.7f), TextAnchor.MiddleCenter, _settings.JournalInkColor, "'" + butterflyData.LatinName + "'"));
            }
            if (discovered)
            {
                // Inside this branch discovered is already true, so the last argument depends only
                // on whether FactRecorded is still unset.
                pageitem.AddJournalPageItem(new Rect(0f, -507.17f, 850f, 460f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(_settings.JournalTextSize, (0.7f), TextAnchor.UpperLeft, _settings.JournalInkColor, butterflyData.DiscoveryText, FontStyle.Normal, true, true), false, null, discovered && (journalData.DocumentationState & ButterflyDocumentationState.FactRecorded) != ButterflyDocumentationState.FactRecorded);
            }

            return pageitem;
        }

        /// <summary>
        /// Adds a Second Page that contains all the information about the interactions the client has experienced with the 
        /// butterfly. Passes back to the parent the second page created.
        /// </summary>
        /// <returns>The butterfly behaviour page.</returns>
        /// <param name="butterflyData">Data.</param>
        /// <param name="journalData">Journal specific data for the butterfly.</param>
        /// <param name="dataManager">Data manager.</param>
        public static JournalPageRenderingInfo AddButterflyBehaviourPage(ButterflyData butterflyData, JournalButterflyData journalData, DataManager dataManager)
        {
            var pageitem = new JournalPageRenderingInfo();
            // The ID here comes from butterflyData.JournalID, while the photo page uses
            // journalData.JournalButterflyID.
            pageitem.ID = butterflyData.JournalID;
            // Only the Inspected flag decides which of the two layouts below is built.
            var inspected = (journalData.DocumentationState & ButterflyDocumentationState.Inspected) == ButterflyDocumentationState.Inspected;
            pageitem.AddJournalPageItem(new Rect(0f, 592f, 800f, 150f), inspected ? "Detail_Fact_Banner_Stage2" : "Detail_Fact_Banner_Stage1");
            // Before inspection the page shows placeholders and a perch hint sketch. These use
            // _newEntryColor and not _settings, so only the inspected branch needs
            // BuildButterflyPages to have run first.
            if (!inspected)
            {
                pageitem.AddJournalPageItem(new Rect(-81f, 589.04f, 800f, 150f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.6f), TextAnchor.UpperLeft, _newEntryColor, "???"));
                // Inside this branch inspected is false, so the conditional always yields the hint
                // text.
                pageitem.AddJournalPageItem(new Rect(0f, 144.7f, 620f, 724f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, _newEntryColor, inspected ? null : "USE THE BUTTERFLY PERCH TO GET A CLOSER LOOK AT THE BUTTERFLY"));
                pageitem.AddJournalPageItem(new Rect(0f, -360f, 800f, 600f), "Index_HintSketch_Perch", ItemEntryState.DrawnInBook, null);
            }
            else
            {
                pageitem.AddJournalPageItem(new Rect(0, 589.04f, 800f, 150f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.UpperCenter, _settings.JournalInkColor, "OBSERVATION"));
                // The last argument is true while InspectRecorded is unset. The illustration below
                // uses the same condition, so the text and illustration share one state.
                pageitem.AddJournalPageItem(new Rect(0, 207f, 800f, 640f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.UpperLeft, _settings.JournalInkColor, butterflyData.FactText, FontStyle.Normal, true), false, null, inspected && (journalData.DocumentationState & ButterflyDocumentationState.InspectRecorded) != ButterflyDocumentationState.InspectRecorded);
                // A JournalID of X gives X_Illustration, which is used both as the position key
                // and as the image name.
                pageitem.AddJournalPageItem(dataManager.GetCustomImagePositionData(butterflyData.JournalID + "_Illustration"), string.Format("{0}_Illustration", butterflyData.JournalID), ItemEntryState.DrawnInBook, null, false, null, inspected && (journalData.DocumentationState & ButterflyDocumentationState.InspectRecorded) != ButterflyDocumentationState.InspectRecorded);
            }

            return pageitem;
        }


        /// <summary>
        /// Builds credit pages for the given section of the credit data
        /// </summary>
        /// <returns>The credit pages.</returns>
        /// <param name="section">The section of credits to build</param>
        public static List<JournalPageRenderingInfo> BuildCreditPages(string section, DataManager dataManager, GlobalSettings settings)
        {
            // Reassigned by whichever builder matches the section. The empty list it starts as is
            // returned when no section name matches.
            List<JournalPageRenderingInfo> creditsData = new List<JournalPageRenderingInfo>();
            if (string.IsNullOrEmpty(section))
            {
                Debug.LogError("No section specified to build credit pages");
                return null;
            }
            var sectionCreditData = dataManager.GetCreditsBySection(section);
            // An empty section name or an empty credit list returns null, while a name that
            // matches no branch returns the empty list.
            if (sectionCreditData.Count <= 0)
            {
                Debug.LogErrorFormat("No Credits Found for Section - {0}", section);
                return null;
            }
            // Section names are compared with ==, which is exact and case-sensitive.
            if (section == "Runaway")
            {
                creditsData = BuildRunawayCreditPages(sectionCreditData, settings);
            }
            else if (section == "Audio")
            {
                creditsData = BuildAudioDesignCreditPages(sectionCreditData, settings);
            }
            else if (section == "Google")
            {
                creditsData = BuildGoogleCreditPages(sectionCreditData, settings);
            }

            return creditsData;
        }

        /// <summary>
        /// Builds exactly two pages. The title page holds entries 0 and 1, and a second page holds
        /// every remaining entry with no further page breaks. At least two entries are needed.
        /// </summary>
        private static List<JournalPageRenderingInfo> BuildRunawayCreditPages(List<CreditData> sectionCreditData, GlobalSettings settings)
        {
            List<JournalPageRenderingInfo> creditsData = new List<JournalPageRenderingInfo>();
            var i = 0;

            // First Page
            var firstPage = new JournalPageRenderingInfo();
            firstPage.ID = "CreditsRunaway";
            firstPage.AddJournalPageItem(new Rect(0f, 560.0f, 810f, 206f), "FrontPage_Banner");
            firstPage.AddJournalPageItem(new Rect(0f, 572f, 800f, 206f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(150, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, "CREDITS"));
            firstPage.AddJournalPageItem(new Rect(0f, 375f, 476f, 129f), "RunawayLogo");
            firstPage.AddJournalPageItem(new Rect(0f, 280f, 800f, 206f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, "\"games inspired by nature\""));

            // Entry 0 shows its role in capitals but only its first name.
            firstPage.AddJournalPageItem(new Rect(0f, 110f, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Role.ToUpper()));
            firstPage.AddJournalPageItem(new Rect(0f, 60f, 499f, 21f), "ToDoPage_Header2");
            firstPage.AddJournalPageItem(new Rect(0f, 0f, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Names[0]));
            i++;
            firstPage.AddJournalPageItem(new Rect(0f, -110f, 800f, 500f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Role.ToUpper()));
            firstPage.AddJournalPageItem(new Rect(0f, -170f, 499f, 21f), "ToDoPage_Header2");
            // Entry 1's names are placed at y -220, -300, -380 and so on, 80 apart.
            var firstPos = -220f;
            for (var j = 0; j < sectionCreditData[i].Names.Length; j++)
            {
                firstPage.AddJournalPageItem(new Rect(0f, firstPos + (j * -80f), 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Names[j]));
            }
            creditsData.Add(firstPage);
            i++;

            // Remaining Pages
            var nextPage = new JournalPageRenderingInfo();
            nextPage.ID = "CreditsRunaway";
            // Running y cursor for the second page. Each entry puts its role at the cursor, a
            // divider 60 below, the first name 50 below that, and each further name 80 lower, then
            // leaves a 150 gap. Worked: an entry with two names starting at 560 uses 560, 500, 450
            // and 370, and the next role lands at 220.
            var creditPos = 560f;
            for (; i < sectionCreditData.Count; i++)
            {
                nextPage.AddJournalPageItem(new Rect(0f, creditPos, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Role.ToUpper()));
                creditPos -= 60f;
                nextPage.AddJournalPageItem(new Rect(0f, creditPos, 499f, 21f), "ToDoPage_Header2");
                creditPos -= 50f;
                for (var j = 0; j < sectionCreditData[i].Names.Length; j++)
                {
                    creditPos += (j == 0 ? 0f : -80f);
                    nextPage.AddJournalPageItem(new Rect(0f, creditPos, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Names[j]));
                }
                creditPos -= 150f;
            }
            // Added even when there were only two entries, in which case the page is empty.
            creditsData.Add(nextPage);

            return creditsData;
        }

        /// <summary>
        /// Fixed layout that needs at least five entries. Entries 0 to 2 go on the first page, and
        /// entries 3 and 4 go on the second page with logos between them.
        /// </summary>
        private static List<JournalPageRenderingInfo> BuildAudioDesignCreditPages(List<CreditData> sectionCreditData, GlobalSettings settings)
        {
            List<JournalPageRenderingInfo> creditsData = new List<JournalPageRenderingInfo>();
            var i = 0;

            // First Page
            var firstPage = new JournalPageRenderingInfo();
            firstPage.ID = "CreditsAudio";
            firstPage.AddJournalPageItem(new Rect(0f, 540f, 791f, 276f), "Banner_Leopoldians");
            firstPage.AddJournalPageItem(new Rect(0f, 608f, 800f, 206f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(98, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, "AUDIO DESIGN BY"));
            firstPage.AddJournalPageItem(new Rect(0f, 400f, 589f, 72f), "Veltatec_Logo");
            // The first page starts its cursor at y 200 and uses the same role, divider, names and
            // gap steps as the other credit builders.
            var firstPos = 200f;
            for (; i < 3; i++)
            {
                firstPage.AddJournalPageItem(new Rect(0f, firstPos, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Role.ToUpper()));
                firstPos -= 60f;
                firstPage.AddJournalPageItem(new Rect(0f, firstPos, 499f, 21f), "ToDoPage_Header2");
                firstPos -= 50f;
                for (var j = 0; j < sectionCreditData[i].Names.Length; j++)
                {
                    firstPos += (j == 0 ? 0f : -80f);
                    firstPage.AddJournalPageItem(new Rect(0f, firstPos, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Names[j]));
                }
                firstPos -= 150f;
            }

            creditsData.Add(firstPage);

            // Second Page
            var secondPage = new JournalPageRenderingInfo();
            secondPage.ID = "CreditsAudio";
            // The second page restarts the cursor at 630 for entry 3, which i points at once the
            // loop above has finished.
            firstPos = 630f;
            secondPage.AddJournalPageItem(new Rect(0f, firstPos, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Role.ToUpper()));
            firstPos -= 60f;
            secondPage.AddJournalPageItem(new Rect(0f, firstPos, 499f, 21f), "ToDoPage_Header2");
            firstPos -= 50f;
            for (var j = 0; j < sectionCreditData[i].Names.Length; j++)
            {
                firstPos += (j == 0 ? 0f : -80f);
                secondPage.AddJournalPageItem(new Rect(0f, firstPos, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Names[j]));
            }
            // The logo sits 250 below the last name of entry 3. Entry 4's names then start 300
            // below the logo and are drawn without a role or divider. Worked: entry 3 with one
            // name puts its name at 520, the logo at 270 and entry 4's first name at -30.
            firstPos -= 250f;
            secondPage.AddJournalPageItem(new Rect(0f, firstPos, 375f, 99f), "FMOD-Logo");
            firstPos -= 300f;
            i++;
            for (var j = 0; j < sectionCreditData[i].Names.Length; j++)
            {
                firstPos += (j == 0 ? 0f : -80f);
                secondPage.AddJournalPageItem(new Rect(0f, firstPos, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Names[j]));
            }
            // This final logo uses a fixed position rather than the cursor.
            secondPage.AddJournalPageItem(new Rect(0f, -425f, 450f, 300f), "EliasLogo");
            creditsData.Add(secondPage);

            return creditsData;
        }

        /// <summary>
        /// The first page takes entries 0 to 3. The second page takes every later entry and then
        /// adds fixed closing items.
        /// </summary>
        private static List<JournalPageRenderingInfo> BuildGoogleCreditPages(List<CreditData> sectionCreditData, GlobalSettings settings)
        {
            List<JournalPageRenderingInfo> creditsData = new List<JournalPageRenderingInfo>();
            var i = 0;

            // First Page
            var firstPage = new JournalPageRenderingInfo();
            firstPage.ID = "CreditsGoogle";
            firstPage.AddJournalPageItem(new Rect(0f, 540f, 791f, 276f), "Banner_Leopoldians");
            firstPage.AddJournalPageItem(new Rect(0f, 608f, 800f, 206f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(98, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, "DAYDREAM STUDIOS"));
            var firstPos = 400f;
            for (; i < 4; i++)
            {
                // Entry 2 gets a role box twice as tall and a 100 drop instead of 60 before its
                // divider. Worked: entry 0 with one name puts its role at 400, the divider at 340,
                // the name at 290, and the next role at 140.
                firstPage.AddJournalPageItem(new Rect(0f, firstPos, 800f, i == 2 ? 240f : 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Role.ToUpper()));
                firstPos -= i == 2 ? 100f : 60f;
                firstPage.AddJournalPageItem(new Rect(0f, firstPos, 499f, 21f), "ToDoPage_Header2");
                firstPos -= 50f;
                for (var j = 0; j < sectionCreditData[i].Names.Length; j++)
                {
                    firstPos += (j == 0 ? 0f : -80f);
                    firstPage.AddJournalPageItem(new Rect(0f, firstPos, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Names[j]));
                }
                // Entry 1 is followed by a 200 gap instead of the usual 150.
                firstPos -= i == 1 ? 200f : 150f;
            }
            creditsData.Add(firstPage);

            // Second Page
            var secondPage = new JournalPageRenderingInfo();
            secondPage.ID = "CreditsGoogle";
            firstPos = 600f;
            for (; i < sectionCreditData.Count; i++)
            {
                secondPage.AddJournalPageItem(new Rect(0f, firstPos, 800f, 120f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Role.ToUpper()));
                firstPos -= 60f;
                secondPage.AddJournalPageItem(new Rect(0f, firstPos, 499f, 21f), "ToDoPage_Header2");
                firstPos -= 50f;
                for (var j = 0; j < sectionCreditData[i].Names.Length; j++)
                {
                    // The second page spaces names 100 apart in 300-high boxes, instead of the 80
                    // apart in 120-high boxes used on the first page.
                    firstPos += (j == 0 ? 0f : -100f);
                    secondPage.AddJournalPageItem(new Rect(0f, firstPos, 800f, 300f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, sectionCreditData[i].Names[j]));
                }
                firstPos -= 150f;
            }
            // The closing text, divider and logo use fixed y values, independent of the cursor
            // left by the loop above.
            secondPage.AddJournalPageItem(new Rect(0f, 60f, 800f, 300f), null, ItemEntryState.DrawnInBook, new CustomTextEntry(80, (0.7f), TextAnchor.MiddleCenter, settings.JournalInkColor, "And the whole Daydream Team at Google."));
            secondPage.AddJournalPageItem(new Rect(0f, -50f, 499f, 21f), "ToDoPage_Header2");
            secondPage.AddJournalPageItem(new Rect(0f, -380f, 500f, 273f), "UnityLogo");
            creditsData.Add(secondPage);
            return creditsData;
        }
    }
}
