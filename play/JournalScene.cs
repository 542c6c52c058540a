using Flutter.Managers;
using Flutter.Objects.Custom;
using Flutter.UI;
using Flutter.UI.Journal;
using UnityEngine;

namespace Flutter.Play
{
    /// <summary>
    /// MainScene's journal: the book model with its animator, pages, instructions, bookmarks, photo pocket and reset
    /// screen. It waits in the camp until the player is given it; raised, its holder goes under the player. Everything in
    /// it is on the "BookRaycast" layer, the only one the pointer sees while the journal is the tool.
    /// </summary>
    public static class JournalScene
    {
        // Journal UI is laid out in pixels (JournalPageRenderer, BookInstructions, JournalPhoto positions); 5000 px a metre.
        private const float PixelScale = 0.0002f;

        public static void Build(MainInstaller installer)
        {
            // JournalModel.RaiseUpBook moves the model's parent under the player.
            var holder = Kit.Obj("Journal", null, 0.6f, 0.8f, -2.2f);
            var book = BuildModel(holder);

            installer.BookModelInstance = book;
            installer.DiaryBookmarkManagerInstance = BuildDiaryBookmarks(book.gameObject);
            installer.CapybaraBookmarkInstance = BuildCapybaraBookmark(book.gameObject);
            installer.JournalLoadSettingsPageInstance = BuildCoverButtons(book.gameObject);
            installer.JournalPhotoSelectionUIInstance = BuildPhotoPocket(book.gameObject);
            installer.JournalResetGameScreen = BuildResetGame(book.gameObject);
            BuildPages(book.gameObject);
            BuildInstructions(book.gameObject);

            Parts.SetLayer(holder, Parts.BookRaycastLayer);
        }

        private static JournalModel BuildModel(GameObject holder)
        {
            var go = holder.Child("JournalModel");
            var size = new Vector3(0.3f, 0.22f, 0.05f);
            go.With<BoxCollider>(b => b.size = size);
            // The mesh collider the size of the book too (with no mesh it would be a metre cube reaching the controller).
            go.With<MeshCollider>(c => c.sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, size) });
            go.With<Animator>(BookAnimations);
            go.With<JournalAnimator>();
            go.Child("InspectionPoint", 0f, 0.05f, 0.1f);
            return go.With<JournalModel>(m =>
            {
                m.BookRaiseTimer = 2f;
                m.PageFlipTime = 0.25f;
                m.FadeTextDuration = 1f;
                m.TextTravelSpeed = 25f;
            });
        }

        // The states JournalAnimator waits on and the triggers it sets. Raising the book asks to open the case and the
        // journal in one frame: that pair goes to a case-opening state (in a sub-state machine, same short name) that
        // carries on to the open journal once the case is open. A trigger waits until a transition takes it, so CloseAll
        // (also set when the book is put away closed) is taken from any state.
        private static void BookAnimations(Animator animator)
        {
            const string OpeningBoth = "Base Layer.Opening.Journal Open Case";
            animator.SetStateTable("Journal Close",
                ("Journal Close", "OpenJournal", OpeningBoth),
                ("Journal Close Cover", "OpenJournal", OpeningBoth),
                (OpeningBoth, "OpenCase", OpeningBoth),
                (OpeningBoth, null, "Journal Open Cover"),
                ("Journal Close", "OpenCase", "Journal Open Case"),
                ("Journal Close Cover", "OpenCase", "Journal Open Case"),
                ("Journal Open Case", "OpenJournal", "Journal Open Cover"),
                ("Journal Open Case", "CloseCase", "Journal Close"),
                ("Journal Open Cover", "CloseJournal", "Journal Open Case"),
                ("Journal Open Cover", "CloseAll", "Journal Close Cover"),
                ("*", "CloseAll", "Journal Close"),
                ("Journal Open Cover", "PageFlipLeft1", "Journal Page 1 Turn Left"),
                ("Journal Open Cover", "PageFlipLeft2", "Journal Page 2 Turn Left"),
                ("Journal Open Cover", "PageFlipRight1", "Journal Page 1 Turn Right"),
                ("Journal Open Cover", "PageFlipRight2", "Journal Page 2 Turn Right"),
                ("Journal Page 1 Turn Left", null, "Journal Open Cover"),
                ("Journal Page 2 Turn Left", null, "Journal Open Cover"),
                ("Journal Page 1 Turn Right", null, "Journal Open Cover"),
                ("Journal Page 2 Turn Right", null, "Journal Open Cover"));
            // The case and cover waits test the last 2% of the clip: 2 s at 30 frames a second has a frame there.
            animator.SetStateLength("Journal Close", 2f);
            animator.SetStateLength("Journal Close Cover", 2f);
            animator.SetStateLength("Journal Open Case", 2f);
            animator.SetStateLength(OpeningBoth, 2f);
            animator.SetStateLength("Journal Open Cover", 1f);
            foreach (var flip in new[] { "Journal Page 1 Turn Left", "Journal Page 2 Turn Left", "Journal Page 1 Turn Right", "Journal Page 2 Turn Right" })
                animator.SetStateLength(flip, 0.5f);
        }

        // Two pages, each with its page number and one image and text that JournalPageRenderer clones for more.
        private static void BuildPages(GameObject book)
        {
            foreach (var (name, x) in new[] { ("LeftPage", 0.1f), ("RightPage", -0.1f) })
            {
                var page = Parts.Canvas(book, name, PixelScale, x, 0f, 0.03f);
                page.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                Parts.Text(page, "PageNumber", "", 0f, -500f);
                Parts.Image(page, "Image");
                Parts.Text(page, "Text");
                page.With<JournalPageRenderer>();
            }
        }

        private static void BuildInstructions(GameObject book)
        {
            var go = Parts.Canvas(book, "BookInstructions", PixelScale, 0f, -0.14f, 0.03f);
            go.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            Instruction(Parts.Ui<RectTransform>(go, "SwipePage", null, 147f).gameObject, "Swipe to turn the page");
            Instruction(Parts.Image(go, "Interact", -44f).gameObject, "Click to write in the journal");
            Instruction(Parts.Ui<RectTransform>(go, "Dismiss", null, -227f).gameObject, "Press the App button to put the journal away");
            go.With<BookInstructions>();
        }

        private static void Instruction(GameObject go, string text)
        {
            var icon = Parts.Image(go, "UIElement");
            Parts.Text(icon.gameObject, "Text", text, 0f, -80f);
        }

        // The day tabs, deep in the book's rig where JournalModel looks for them.
        private static DiaryBookmarkManager BuildDiaryBookmarks(GameObject book)
        {
            var joint = book;
            foreach (var name in new[] { "Journal_Master_Ctrl", "Journal_Master", "JournalCASECentral_JNT", "JournalTurn_RIGHT_JNT", "Journal_Central_JNT" })
                joint = joint.Child(name);
            var bookmarks = joint.Child("DiaryBookmarks", 0f, 0.12f, 0.03f);
            for (int day = 1; day <= 5; day++)
            {
                int d = day;
                var tab = Parts.Clickable<Bookmark>(bookmarks, "Day" + day, new Vector3(0.03f, 0.04f, 0.01f), b => b.DayNumber = d,
                    -0.02f - 0.035f * (day - 1), 0f, 0f);
                Parts.Text(tab.gameObject, "Text", "Day " + day).transform.localScale = Vector3.one * PixelScale;
                tab.gameObject.Child<ParticleSystem>("InBookParticle");
            }
            return bookmarks.With<DiaryBookmarkManager>();
        }

        private static CapybaraBookmark BuildCapybaraBookmark(GameObject book)
        {
            var tab = Parts.Clickable<CapybaraBookmark>(book, "CapybaraBookmark", new Vector3(0.04f, 0.03f, 0.01f), null, -0.21f, 0.05f, 0.03f);
            tab.gameObject.Child<ParticleSystem>("InBookParticle");
            return tab;
        }

        // The settings and credits buttons on the cover, and the ribbon that closes the open journal.
        private static JournalSettingsButton BuildCoverButtons(GameObject book)
        {
            var size = new Vector3(0.04f, 0.04f, 0.01f);
            Parts.Clickable<JournalCreditsButton>(book, "JournalCreditsButton", size, null, 0.14f, -0.08f, 0.035f);
            Parts.Clickable<PhotoBookmark>(book, "PhotoBookmark", new Vector3(0.02f, 0.06f, 0.01f), null, -0.2f, -0.1f, 0.03f);
            return Parts.Clickable<JournalSettingsButton>(book, "JournalSettingsButton", size, null, 0.08f, -0.08f, 0.035f);
        }

        // The photo pocket in the case: six photos (each with its delete button) that fan out, their highlights and
        // the page dots.
        private static JournalPhotoSelectionUI BuildPhotoPocket(GameObject book)
        {
            var go = Parts.Canvas(book, "JournalPhotoSelectionUI", PixelScale, 0f, 0f, 0.04f);
            go.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            go.With<BoxCollider>(b => b.size = new Vector3(1000f, 700f, 50f));
            Parts.Image(go, "Background");
            Parts.Text(go, "InstructionText", "", 0f, 900f);
            var highlights = go.Child("HighlightImages");
            for (int i = 0; i < 6; i++)
            {
                Parts.Image(highlights, "Highlight" + i);
                var photo = Parts.Image(go, "Photo" + i, (i - 2.5f) * 20f, 0f, -10f * i).gameObject;
                photo.With<BoxCollider>(b => b.size = new Vector3(600f, 600f, 10f));
                photo.With<JournalPhoto>();
                // The delete buttons start as the game leaves them (EnableDelete(false)): no unseen photo is deleted.
                var delete = Parts.Image(photo, "Delete", 250f, 250f, -5f);
                delete.enabled = false;
                delete.gameObject.With<BoxCollider>(b =>
                {
                    b.size = new Vector3(150f, 150f, 10f);
                    b.enabled = false;
                });
                delete.gameObject.With<DeleteJournalPhotoButton>();
            }
            var dots = go.Child("PageDots", 0f, -900f);
            for (int i = 0; i < 10; i++)
                Parts.Image(dots, "PageDot" + i, (i - 4.5f) * 60f);
            return go.With<JournalPhotoSelectionUI>();
        }

        // The overlay asking to start again; it hides itself once injected.
        private static ResetGame BuildResetGame(GameObject book)
        {
            var go = Parts.Canvas(book, "ResetGame", PixelScale, 0f, 0f, 0.05f);
            go.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            Parts.Image(go, "Background");
            return go.With<ResetGame>();
        }
    }
}
